/*
 * Bridges a spreadsheet call to a native routine that takes an x array plus parameters c and a.
 * Input checks run in argument order, so the first bad value decides which error string comes
 * back. When the optional fourth argument is present it sets a Cumulative flag, and a fifth or
 * sixth adds bound and shift settings via CDistrExtendedParams. The native result arrives through
 * an out double; a zero byte return instead yields the message from the class's static error
 * buffer.
 */
using DevExpress.Spreadsheet.Functions; using System.Collections.Generic; using System; namespace CyvaTra {
	/// <summary>
	/// Imported from the native library with Unicode marshalling; the trailing arrays act as
	/// optional pointers and go as null when unused.
	/// </summary>
	public class LantarioLevyProb : ICustomFunction { private readonly ParameterInfo[] functionParameters; [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)] public static extern byte LantarioLevyProb_Core(out double rc, double[] x, int x_count, double c, double a, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null ); private string functionName = "LantarioLevyProb"; public LantarioLevyProb() {functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };} 	
		public string Name {get { return functionName;}}
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false;}}
		private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE]; public static int BaseParametersCount = 3;
		
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams args = null; 	
			double[] x; int x_count;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";
			double c = 0; if  (!Utils.coerce_to_double(parameters[1], ref c )) return "Error: c is not valid";
			double a = 0; if  (!Utils.coerce_to_double(parameters[2], ref a )) return "Error: a is not valid";
			bool Cumulative = false;
			if (parameters.Count > BaseParametersCount) {
				if  (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid"; 
				// Example: six arguments give Count 6 > 4, so args is created and
				// ReflectDistribBounds must succeed, else its Error text is returned before the
				// core runs.
				if (parameters.Count > BaseParametersCount+1) { args = new CDistrExtendedParams(parameters, BaseParametersCount, false);  if (!args.ReflectDistribBounds()) return args.Error; }
			}
			int[] Cumulative_list = {Cumulative ? 1 : 0};
			// returnErr starts at 0, the failure code, and result at 0 until the core overwrites
			// them.
			byte returnErr = 0; double result = 0; 
			if (args == null) {	returnErr = LantarioLevyProb_Core(out result, x, x_count, c, a, Cumulative_list, null, null, null, null,error_buffer );}
			else 	  		  {	returnErr = LantarioLevyProb_Core(out result, x, x_count, c, a, Cumulative_list, args.pBoundsMode, args.pMin, args.pMax, args.UseShiftValue ? args.pShift : null,error_buffer );  args = null;}
			if (returnErr == 0) return Utils.ReturnErrorStr(ref error_buffer); return result;
			
		}
		
		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}
		
}}
