/*
 * Wraps a native probability routine as a spreadsheet function. Evaluate converts the x range to a
 * double array, coerces alpha and beta, optionally reads a Cumulative flag and extra bound or
 * shift arguments, then calls the imported core. The core writes its answer through an out
 * parameter and returns zero on failure, in which case the message it left in the shared static
 * error buffer is returned as text.
 */
using DevExpress.Spreadsheet.Functions; using System.Collections.Generic; using System; namespace CyvaTra {
	/// <summary>
	/// Six parameter slots: the x array, two required values and three optional ones;
	/// ConvertEmptyValueToZero false stops empty cells arriving as 0.
	/// </summary>
	public class LantarioKumaraswamyProb : ICustomFunction { private readonly ParameterInfo[] functionParameters; [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)] public static extern byte LantarioKumaraswamyProb_Core(out double rc, double[] x, int x_count, double alpha, double beta, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null ); private string functionName = "LantarioKumaraswamyProb"; public LantarioKumaraswamyProb() {functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };} 	
		public string Name {get { return functionName;}}
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false;}}
		/// <summary>
		/// Static, so all instances of this class and all their calls write into and read the same
		/// buffer. BaseParametersCount is how many arguments precede the optional Cumulative flag.
		/// </summary>
		private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE]; public static int BaseParametersCount = 3;
		
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams args = null; 	
			double[] x; int x_count;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";
			double alpha = 0; if  (!Utils.coerce_to_double(parameters[1], ref alpha )) return "Error: alpha is not valid";
			double beta = 0; if  (!Utils.coerce_to_double(parameters[2], ref beta )) return "Error: beta is not valid";
			bool Cumulative = false;
			// With four arguments only Cumulative is read and the core gets null bound pointers;
			// with five or six, args is built from the list starting at index 3 and must pass
			// ReflectDistribBounds first.
			if (parameters.Count > BaseParametersCount) {
				if  (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid"; 
				if (parameters.Count > BaseParametersCount+1) { args = new CDistrExtendedParams(parameters, BaseParametersCount, false);  if (!args.ReflectDistribBounds()) return args.Error; }
			}
			int[] Cumulative_list = {Cumulative ? 1 : 0};
			byte returnErr = 0; double result = 0; 
			if (args == null) {	returnErr = LantarioKumaraswamyProb_Core(out result, x, x_count, alpha, beta, Cumulative_list, null, null, null, null,error_buffer );}
			else 	  		  {	returnErr = LantarioKumaraswamyProb_Core(out result, x, x_count, alpha, beta, Cumulative_list, args.pBoundsMode, args.pMin, args.pMax, args.UseShiftValue ? args.pShift : null,error_buffer );  args = null;}
			if (returnErr == 0) return Utils.ReturnErrorStr(ref error_buffer); return result;
			
		}
		
		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}
		
}}
