/*
 * Implements a spreadsheet function that sends an x array with alpha, beta and theta to the native
 * routine LantarioWeibull3Prob10_Core and returns its double result. Arguments are checked in
 * order, and the first failure returns a text message naming it. An optional flag follows the
 * three values. Two or more further arguments switch to a second form of the native call that also
 * carries bounds and an optional shift from CDistrExtendedParams.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Globalization;
using System;
using System.Collections.Generic;

namespace CyvaTra
{
	/// <summary>
	/// Class LantarioWeibull3Prob10
	/// </summary>
	public class LantarioWeibull3Prob10 : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioWeibull3Prob10";

		/// <summary>
		/// One buffer for all instances of this class; it is passed to every native call and read
		/// back by Utils.ReturnErrorStr after a failure.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Four required arguments precede the optional ones, so parameters[4] is the flag and 4 is
		/// the offset given to CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 4;

		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioWeibull3Prob10_Core(out double rc, double[] x, int x_count, double alpha, double beta, double theta, int[] pCumulative = null, int[] pBoundsMode = null,
			double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public LantarioWeibull3Prob10()
		{
			// Seven entries: the x array, three required values, then three optional ones;
			// Evaluate reads them by these positions.
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}
		#region #Properties

		/// <summary>
		/// Gets the function name.
		/// </summary>
		public string Name
		{
			get { return functionName; }
		}

		ParameterInfo[] IFunction.Parameters => functionParameters;

		/// <summary>
		/// Gets the type of the function return value.
		/// </summary>
		ParameterType IFunction.ReturnType => ParameterType.Value;

		/// <summary>
		/// Gets the function volatility flag.
		/// </summary>
		bool IFunction.Volatile
		{
			get { return false; }
		}

		#endregion // Properties

		#region #Methods

		/// <summary>
		/// Evaluates the function.
		/// </summary>
		/// <param name="parameters">A list of function parameters.</param>
		/// <param name="context">The evaluation context.</param>
		/// <returns>The function result.</returns>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{

			CDistrExtendedParams extendedParams = null;
			double[] x;
			int x_count;
			// InitSingleDimArray supplies both the values and their count; the count travels to
			// the core alongside the array, which P/Invoke passes as a bare pointer with no
			// length.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";

			double alpha = 0;
			if (!Utils.coerce_to_double(parameters[1], ref alpha))
				return "Error: alpha is not valid";
			double beta = 0;
			if (!Utils.coerce_to_double(parameters[2], ref beta))
				return "Error: beta is not valid";
			double theta = 0;
			if (!Utils.coerce_to_double(parameters[3], ref theta))
				return "Error: theta is not valid";


			bool bCumulative = false;
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
					return "Error: Cumulative is not valid";
				// Example: a call with 6 arguments reads the flag from parameters[4] and, since 6
				// > 5, also builds extended parameters; a failed ReflectDistribBounds returns its
				// Error text instead of calling the core.
				if (parameters.Count > BaseParametersCount + 1)
				{
					extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!extendedParams.ReflectDistribBounds())
						return extendedParams.Error;
				}
			}

			var ndims = new int[] { bCumulative ? 1 : 0 };
			byte result = 0;
			double rc = 0;
			if (extendedParams == null)
			{
				result = LantarioWeibull3Prob10_Core(out rc, x, x_count, alpha, beta, theta, ndims, null, null, null, null, error_buffer);
			}
			else
			{
				// The shift array is passed only when UseShiftValue is set; otherwise null is
				// passed in its place.
				result = LantarioWeibull3Prob10_Core(out rc, x, x_count, alpha, beta, theta, ndims,
					extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, error_buffer);
				extendedParams = null;
			}

			// rc is checked against the sentinel only after a successful call; on failure rc is
			// ignored.
			if (result == 0)
				return Utils.ReturnErrorStr(ref error_buffer);
			else if (rc == Utils.EVALUATE_RET_ZERO_PROB)
				return Utils.szero;
			return rc;

		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

		#endregion // Methods
	}

}
