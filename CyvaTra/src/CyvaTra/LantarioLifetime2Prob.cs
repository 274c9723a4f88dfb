/*
 * Spreadsheet entry point for a native calculation on an x range with parameters a and b. Evaluate
 * coerces each argument, then picks one of two calls to the imported core: with null bound
 * pointers when at most a Cumulative flag was given, or with the arrays held by
 * CDistrExtendedParams when further arguments follow. Failure is signalled by a zero return and
 * reported from a static buffer shared by every instance of the class.
 */
using DevExpress.Spreadsheet.Functions; using System.Collections.Generic; using System; namespace CyvaTra {
	public class LantarioLifetime2Prob : ICustomFunction { private readonly ParameterInfo[] functionParameters; [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)] public static extern byte LantarioLifetime2Prob_Core(out double rc, double[] x, int x_count, double a, double b, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null ); private string functionName = "LantarioLifetime2Prob"; public LantarioLifetime2Prob() {functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };} 	
		public string Name {get { return functionName;}}
		/// <summary>
		/// Six entries, so the spreadsheet accepts three to six arguments; only the first three are
		/// required.
		/// </summary>
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false;}}
		private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE]; public static int BaseParametersCount = 3;
		
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams args = null; 	
			double[] x; int x_count;
			// Returns the error text at once when x cannot be turned into a single-dimension
			// array, leaving later arguments unchecked.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";
			double a = 0; if  (!Utils.coerce_to_double(parameters[1], ref a )) return "Error: a is not valid";
			double b = 0; if  (!Utils.coerce_to_double(parameters[2], ref b )) return "Error: b is not valid";
			bool Cumulative = false;
			if (parameters.Count > BaseParametersCount) {
				// The fourth argument, index 3, feeds Cumulative; failure to read it as a boolean
				// stops evaluation with an error string.
				if  (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid"; 
				if (parameters.Count > BaseParametersCount+1) { args = new CDistrExtendedParams(parameters, BaseParametersCount, false);  if (!args.ReflectDistribBounds()) return args.Error; }
			}
			int[] Cumulative_list = {Cumulative ? 1 : 0};
			byte returnErr = 0; double result = 0; 
			if (args == null) {	returnErr = LantarioLifetime2Prob_Core(out result, x, x_count, a, b, Cumulative_list, null, null, null, null,error_buffer );}
			else 	  		  {	returnErr = LantarioLifetime2Prob_Core(out result, x, x_count, a, b, Cumulative_list, args.pBoundsMode, args.pMin, args.pMax, args.UseShiftValue ? args.pShift : null,error_buffer );  args = null;}
			// A nonzero return hands back result as a numeric cell value; zero reads the core's
			// message from error_buffer.
			if (returnErr == 0) return Utils.ReturnErrorStr(ref error_buffer); return result;
			
		}
		
		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}
		
}}
