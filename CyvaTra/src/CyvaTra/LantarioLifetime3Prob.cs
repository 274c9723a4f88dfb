/*
 * Spreadsheet function backed by a native routine that takes an x array and three parameters a, b
 * and c. Evaluate coerces these in order, then reads an optional Cumulative flag and, when more
 * arguments follow, bound and shift settings through CDistrExtendedParams. The core call returns
 * its value through an out double and a zero return code on failure, after which the message in
 * the class's static error buffer is returned.
 */
using DevExpress.Spreadsheet.Functions; using System.Collections.Generic; using System; namespace CyvaTra {
	/// <summary>
	/// Seven slots: x, the required a, b and c, then three optional ones.
	/// </summary>
	public class LantarioLifetime3Prob : ICustomFunction { private readonly ParameterInfo[] functionParameters; [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)] public static extern byte LantarioLifetime3Prob_Core(out double rc, double[] x, int x_count, double a, double b, double c, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null ); private string functionName = "LantarioLifetime3Prob"; public LantarioLifetime3Prob() {functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };} 	
		public string Name {get { return functionName;}}
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false;}}
		/// <summary>
		/// BaseParametersCount is 4 here because x plus a, b and c precede Cumulative, which
		/// therefore sits at index 4.
		/// </summary>
		private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE]; public static int BaseParametersCount = 4;
		
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams args = null; 	
			double[] x; int x_count;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";
			double a = 0; if  (!Utils.coerce_to_double(parameters[1], ref a )) return "Error: a is not valid";
			double b = 0; if  (!Utils.coerce_to_double(parameters[2], ref b )) return "Error: b is not valid";
			double c = 0; if  (!Utils.coerce_to_double(parameters[3], ref c )) return "Error: c is not valid";
			bool Cumulative = false;
			// Example: five arguments give Count 5 > 4, so Cumulative is read; Count 5 is not > 5,
			// so args stays null and the core gets null bounds. Seven arguments build args from
			// index 4.
			if (parameters.Count > BaseParametersCount) {
				if  (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid"; 
				if (parameters.Count > BaseParametersCount+1) { args = new CDistrExtendedParams(parameters, BaseParametersCount, false);  if (!args.ReflectDistribBounds()) return args.Error; }
			}
			int[] Cumulative_list = {Cumulative ? 1 : 0};
			byte returnErr = 0; double result = 0; 
			// Both calls pass the same a, b, c and flag; the extended one also sends bound mode,
			// min and max, and the shift array only when args.UseShiftValue is true.
			if (args == null) {	returnErr = LantarioLifetime3Prob_Core(out result, x, x_count, a, b, c, Cumulative_list, null, null, null, null,error_buffer );}
			else 	  		  {	returnErr = LantarioLifetime3Prob_Core(out result, x, x_count, a, b, c, Cumulative_list, args.pBoundsMode, args.pMin, args.pMax, args.UseShiftValue ? args.pShift : null,error_buffer );  args = null;}
			if (returnErr == 0) return Utils.ReturnErrorStr(ref error_buffer); return result;
			
		}
		
		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}
		
}}
