/*
 * Exposes a native routine as a spreadsheet function taking an x range, mu, sigma and up to three
 * optional arguments. Evaluate validates and converts each input, stopping at the first invalid
 * one with an error string, then calls the imported core once for the whole x array. A zero return
 * code means the core failed and filled the class-wide static error buffer, whose message replaces
 * the result.
 */
using DevExpress.Spreadsheet.Functions; using System.Collections.Generic; using System; namespace CyvaTra {
	public class LantarioLaplaceProb : ICustomFunction { private readonly ParameterInfo[] functionParameters; [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode)] public static extern byte LantarioLaplaceProb_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null ); private string functionName = "LantarioLaplaceProb"; public LantarioLaplaceProb() {functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };} 	
		public string Name {get { return functionName;}}
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// Not volatile: the spreadsheet recalculates it only when its inputs change.
		/// </summary>
		bool IFunction.Volatile { get { return false;}}
		private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE]; public static int BaseParametersCount = 3;
		
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams args = null; 	
			// x_count travels with x to the core so it knows how many values InitSingleDimArray
			// produced.
			double[] x; int x_count;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";
			double mu = 0; if  (!Utils.coerce_to_double(parameters[1], ref mu )) return "Error: mu is not valid";
			double sigma = 0; if  (!Utils.coerce_to_double(parameters[2], ref sigma )) return "Error: sigma is not valid";
			bool Cumulative = false;
			if (parameters.Count > BaseParametersCount) {
				if  (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid"; 
				if (parameters.Count > BaseParametersCount+1) { args = new CDistrExtendedParams(parameters, BaseParametersCount, false);  if (!args.ReflectDistribBounds()) return args.Error; }
			}
			// The core takes the flag as a one-element int array: 1 when Cumulative is true, 0
			// when false or omitted.
			int[] Cumulative_list = {Cumulative ? 1 : 0};
			byte returnErr = 0; double result = 0; 
			// Without extended arguments the bound mode, min, max and shift pointers go as null;
			// otherwise the shift is passed only when UseShiftValue is set.
			if (args == null) {	returnErr = LantarioLaplaceProb_Core(out result, x, x_count, mu, sigma, Cumulative_list, null, null, null, null,error_buffer );}
			else 	  		  {	returnErr = LantarioLaplaceProb_Core(out result, x, x_count, mu, sigma, Cumulative_list, args.pBoundsMode, args.pMin, args.pMax, args.UseShiftValue ? args.pShift : null,error_buffer );  args = null;}
			// The buffer is read only on failure, so a success always returns result and never a
			// message.
			if (returnErr == 0) return Utils.ReturnErrorStr(ref error_buffer); return result;
			
		}
		
		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}
		
}}
