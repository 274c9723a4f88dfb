/*
 * Implements a spreadsheet function that forwards an x array together with Mean, High and p to the
 * native routine LantarioWeibullAlt3Prob10_Core. Evaluate validates and converts each argument. It
 * then picks one of two native calls, depending on whether bound arguments were supplied. The byte
 * the core returns decides between a failure message from the shared error buffer and the computed
 * double.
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
	/// Class LantarioWeibullAlt3Prob10
	/// </summary>
	public class LantarioWeibullAlt3Prob10 : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioWeibullAlt3Prob10";

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		public static int BaseParametersCount = 4;

		/// <summary>
		/// Declared with default null arrays, so callers may omit the trailing pointers; a return
		/// of 0 is treated as failure, and otherwise rc carries the result.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioWeibullAlt3Prob10_Core(out double rc, double[] x, int x_count, double Mean, double High, double p, int[] pCumulative = null, int[] pBoundsMode = null,
			double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public LantarioWeibullAlt3Prob10()
		{
			// The required and optional flags here must agree with BaseParametersCount (4): the
			// first four entries are required and the last three optional.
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
			// Not volatile, so the function is recalculated when its inputs change rather than on
			// every recalculation.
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
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";

			// Each required value is coerced in argument order; the first failure stops
			// evaluation, and its message is returned as a text value.
			double Mean = 0;
			if (!Utils.coerce_to_double(parameters[1], ref Mean))
				return "Error: Mean is not valid";
			double High = 0;
			if (!Utils.coerce_to_double(parameters[2], ref High))
				return "Error: XHigh is not valid";
			double p = 0;
			if (!Utils.coerce_to_double(parameters[3], ref p))
				return "Error: p is not valid";

			bool bCumulative = false;
			if (parameters.Count > BaseParametersCount)
			{
				// GetDefaultArgBool fills bCumulative from the fifth argument; if it fails, no
				// native call is made.
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
					return "Error: Cumulative is not valid";
				if (parameters.Count > BaseParametersCount + 1)
				{
					extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!extendedParams.ReflectDistribBounds())
						return extendedParams.Error;
				}
			}

			// A one-element int array sent as pCumulative: {1} for a true flag, and {0} otherwise,
			// including when the flag was omitted.
			var ndims = new int[] { bCumulative ? 1 : 0 };
			byte result = 0;
			double rc = 0;
			if (extendedParams == null)
			{
				result = LantarioWeibullAlt3Prob10_Core(out rc, x, x_count, Mean, High, p, ndims, null, null, null, null, error_buffer);
			}
			else
			{
				result = LantarioWeibullAlt3Prob10_Core(out rc, x, x_count, Mean, High, p, ndims,
					extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, error_buffer);
				extendedParams = null;
			}

			// rc is compared exactly with the EVALUATE_RET_ZERO_PROB sentinel, which is mapped to
			// Utils.szero instead of being returned as a number.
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
