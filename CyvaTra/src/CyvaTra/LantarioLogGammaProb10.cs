/*
 * Provides a custom spreadsheet function taking a cell range x, numbers alpha, beta and lambda, an
 * optional cumulative flag and optional bound and shift settings, and delegating the calculation
 * to a native routine. Evaluate validates x first, then each number, and returns an error string
 * naming the first argument that fails. A fifth argument sets the flag, and a sixth triggers the
 * extended bound settings. The native routine is then called in one of two forms, a zero status
 * becomes an error taken from a static buffer, and the zero-probability marker is mapped to
 * Utils.szero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
	#region LantarioLogGammaProb10 (LantarioLogGammaProb10.cs): calculate probability of an estimate being less than x 

	public class LantarioLogGammaProb10 : ICustomFunction
	{
		/// <summary>
		/// Native routine; the value is written to rc, and a zero return makes Evaluate read the
		/// error text from the buffer passed as error_bufer.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern Byte LantarioLogGammaProb10_Core(
			out double rc, double[] x, int x_count, double alpha, double beta, double lambda, int[] pCumulative =  null
			, int[] pBoundsMode =  null, double[] pMin =  null, double[] pMax =  null, double[] pShiftValue =  null, byte[] error_bufer =  null) ;


		/// <summary>
		/// Static, so every instance and every call share this buffer; it is passed to the native
		/// routine each time and read only when the routine fails.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; // error string buffer, wil be initialized only once at the first use

		/// <summary>
		/// Counts x, alpha, beta and lambda; also used as the index of the flag, so parameters[4]
		/// is the flag.
		/// </summary>
		public static int BaseParametersCount = 4;

		private readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioLogGammaProb10";
			
		public LantarioLogGammaProb10()
		{
			// The entries must line up with Evaluate's indexes: x reference, alpha, beta, lambda,
			// then three optional numbers for the flag and the extended settings. Empty cells are
			// not converted to zero.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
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
			// Produces a flat array of x values and its length, which are passed together to the
			// native routine.
			if (!CDigitsArray.InitSingleDimArray(parameters [0], out x_array, out array_count))
			{
				return "Error: x is not valid";
			}

			double alpha=0; // alpha
			if (!Utils.coerce_to_double(parameters[1],ref alpha)) { return "Error: alpha is not valid"; }

			double beta=0; // beta
			if (!Utils.coerce_to_double (parameters [2], ref beta)) {	return "Error: beta is not valid"; }

			double lambda=0; // lambda
			if (!Utils.coerce_to_double (parameters [3], ref lambda)) {	return "Error: lambda is not valid"; }

			bool cumulative = false;
			// Example: 5 arguments pass 5 > 4, so parameters[4] sets cumulative, but fail 5 > 5,
			// so no extended settings are built; with 6 or 7 both steps run.
			if (parameters.Count>LantarioLogGammaProb10.BaseParametersCount) {
				if (!Utils.GetDefaultArgBool (parameters [LantarioLogGammaProb10.BaseParametersCount], ref cumulative))
					return "Error: Cumulative is not valid";			
						

				if (parameters.Count>LantarioLogGammaProb10.BaseParametersCount + 1) {
					// Built from the arguments after the flag; a failed ReflectDistribBounds
					// returns its own Error text.
					extendedParams = new CDistrExtendedParams (parameters, LantarioLogGammaProb10.BaseParametersCount);
					if (!extendedParams.ReflectDistribBounds ())
						return extendedParams.Error;
				}
			}
			// Native code receives the flag as a one-element array, 1 for true and 0 for false.
			int[] pCumulative = new int[]{ cumulative?1:0 };	

			Byte res_ok = 0;
			double result = 0;
			if (extendedParams == null)
			{
				// Only the flag and the error buffer are given, so the bound and shift arrays stay
				// null.
				res_ok = LantarioLogGammaProb10_Core(out result, x_array, array_count, alpha, beta, lambda
					, pCumulative
					, error_bufer: error_buffer);
			}
			else
			{
				// The shift array is supplied only when UseShiftValue is true, else null.
				res_ok = LantarioLogGammaProb10_Core(out result, x_array, array_count, alpha, beta, lambda
					, pCumulative
					, extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, (extendedParams.UseShiftValue ? extendedParams.pShift : null)
					, error_bufer: error_buffer);
				extendedParams = null;
			}
			if (res_ok == 0)
			{
				// Converts what the failed call left in the shared buffer into the returned error.
				return Utils.ReturnErrorStr(ref error_buffer);
			}

			// process "zero-probability"  -> return empty to show zero value in Excel (item by item)
			if ( result == Utils.EVALUATE_RET_ZERO_PROB)
				return Utils.szero;		

			// Any result other than the marker is returned as a number, an ordinary zero included.
			return result;
		} // ParameterValue Evaluate(IList<ParameterValue> parameters, EvaluationContext context)

		/// <summary>
		/// Ignores the culture and returns the same name as Name.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	} // class LantarioLogGammaProb10

	#endregion // LantarioLogGammaProb10 (LantarioLogGammaProb10.cs)

}
