/*
 * Supplies a custom spreadsheet function with a cell range x, a single number theta, an optional
 * cumulative flag and optional bound and shift settings, computed by a native routine. Evaluate
 * validates x and theta in order and returns an error string at the first failure. A third
 * argument sets the flag, and a fourth causes the extended settings to be built. The native
 * routine is called with or without the bound arrays, a zero status yields an error from a static
 * buffer, and the zero-probability marker becomes Utils.szero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
	#region LantarioLogarithmicProb10 (LantarioLogarithmicProb10.cs): calculate probability of an estimate being less than x 

	public class LantarioLogarithmicProb10 : ICustomFunction
	{
		/// <summary>
		/// Native routine with the value returned in rc; Evaluate treats a zero return as failure
		/// and then reads the buffer it passed as error_bufer.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern Byte LantarioLogarithmicProb10_Core(
			out double rc, double[] x, int x_count, double theta, int[] pCumulative =  null
			, int[] pBoundsMode =  null, double[] pMin =  null, double[] pMax =  null, double[] pShiftValue =  null, byte[] error_bufer =  null) ;


		/// <summary>
		/// Shared by every instance and call because it is static; handed to each native call and
		/// read back only after one fails.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; // error string buffer, wil be initialized only once at the first use

		/// <summary>
		/// Counts x and theta, so parameters[2] is the cumulative flag and the extended settings
		/// start there.
		/// </summary>
		public static int BaseParametersCount = 2;

		private readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioLogarithmicProb10";
			
		public LantarioLogarithmicProb10()
		{
			// Order matches Evaluate: x reference, theta, then three optional numbers for the flag
			// and the extended settings. Empty cells are kept empty rather than zero.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
			};
		}

		public string Name { get { return functionName; } }

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

		ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

		/// <summary>
		/// Not volatile, so the cell is recalculated only when its inputs change.
		/// </summary>
		bool IFunction.Volatile { get { return false; } }

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{

			CDistrExtendedParams extendedParams = null;
			double[] x_array; int array_count; // x
			// x is flattened into an array with its count, and both go to the native call.
			if (!CDigitsArray.InitSingleDimArray(parameters [0], out x_array, out array_count))
			{
				return "Error: x is not valid";
			}

			double theta=0; // theta
			if (!Utils.coerce_to_double(parameters[1],ref theta)) { return "Error: theta is not valid"; }

			bool cumulative = false;
			// Example: 3 arguments satisfy 3 > 2, so parameters[2] sets cumulative, but not 3 > 3,
			// so no extended settings are built; 4 or 5 arguments build them.
			if (parameters.Count>LantarioLogarithmicProb10.BaseParametersCount) {
				if (!Utils.GetDefaultArgBool (parameters [LantarioLogarithmicProb10.BaseParametersCount], ref cumulative))
					return "Error: Cumulative is not valid";			
						

				if (parameters.Count>LantarioLogarithmicProb10.BaseParametersCount + 1) {
					// A failed ReflectDistribBounds returns its Error text.
					extendedParams = new CDistrExtendedParams (parameters, LantarioLogarithmicProb10.BaseParametersCount);
					if (!extendedParams.ReflectDistribBounds ())
						return extendedParams.Error;
				}
			}
			// 1 for true, 0 for false, as a one-element array.
			int[] pCumulative = new int[]{ cumulative?1:0 };	

			Byte res_ok = 0;
			double result = 0;
			if (extendedParams == null)
			{
				// The bound and shift arrays take their null defaults here.
				res_ok = LantarioLogarithmicProb10_Core(out result, x_array, array_count, theta
					, pCumulative
					, error_bufer: error_buffer);
			}
			else
			{
				// pShift is passed only when UseShiftValue is set; otherwise null.
				res_ok = LantarioLogarithmicProb10_Core(out result, x_array, array_count, theta
					, pCumulative
					, extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, (extendedParams.UseShiftValue ? extendedParams.pShift : null)
					, error_bufer: error_buffer);
				extendedParams = null;
			}
			if (res_ok == 0)
			{
				// Returns the message the failed call left in the shared buffer.
				return Utils.ReturnErrorStr(ref error_buffer);
			}

			// process "zero-probability"  -> return empty to show zero value in Excel (item by item)
			if ( result == Utils.EVALUATE_RET_ZERO_PROB)
				return Utils.szero;		

			// Values other than the marker, an ordinary zero included, are returned as numbers.
			return result;
		} // ParameterValue Evaluate(IList<ParameterValue> parameters, EvaluationContext context)

		/// <summary>
		/// The culture is not used, so the name never varies.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	} // class LantarioLogarithmicProb10

	#endregion // LantarioLogarithmicProb10 (LantarioLogarithmicProb10.cs)

}
