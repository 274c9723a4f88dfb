/*
 * Implements a spreadsheet function that takes an x array and five values (value1, probability1,
 * value2, probability2, minimum) and returns the double computed by the native routine
 * LantarioWeibullAltProb10_Core. Evaluate converts the arguments in order and stops at the first
 * invalid one with a text message. After the five values come an optional flag and optional bound
 * arguments, and their presence decides which form of the native call is made. A zero byte from
 * the core turns into the message held in the static error buffer.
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
	/// Class LantarioWeibullAltProb10
	/// </summary>
	public class LantarioWeibullAltProb10 : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioWeibullAltProb10";

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Six required arguments (x plus five values), so the flag sits at index 6 and the bound
		/// arguments follow at 7 and 8.
		/// </summary>
		public static int BaseParametersCount = 6;

		/// <summary>
		/// Arguments are passed positionally, so the order value1, probability1, value2,
		/// probability2, minimum must match the native signature exactly; the compiler would not
		/// catch two swapped doubles.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioWeibullAltProb10_Core(out double rc, double[] x, int x_count, double value1, double probability1, double value2, double probability2, double minimum,
			int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public LantarioWeibullAltProb10()
		{
			// Nine entries: six required, then three optional, matching the indices read in
			// Evaluate.
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";

			// Each value is coerced from its argument in order; an invalid one returns a message
			// naming it, so later arguments are not examined.
			double value1 = 0;
			if (!Utils.coerce_to_double(parameters[1], ref value1))
				return "Error: value1 is not valid";
			double probability1 = 0;
			if (!Utils.coerce_to_double(parameters[2], ref probability1))
				return "Error: probability1 is not valid";
			double value2 = 0;
			if (!Utils.coerce_to_double(parameters[3], ref value2))
				return "Error: value2 is not valid";
			double probability2 = 0;
			if (!Utils.coerce_to_double(parameters[4], ref probability2))
				return "Error: probability2 is not valid";
			double minimum = 0;
			if (!Utils.coerce_to_double(parameters[5], ref minimum))
				return "Error: minimum is not valid";

			bool bCumulative = false;
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
					return "Error: Cumulative is not valid";
				// Example: 7 arguments read only the flag from parameters[6]; 8 or 9 arguments
				// also build CDistrExtendedParams from offset 6, and its ReflectDistribBounds must
				// succeed before the core is called.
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
				// Without bound arguments the four trailing arrays are null, which P/Invoke passes
				// as null pointers.
				result = LantarioWeibullAltProb10_Core(out rc, x, x_count, value1, probability1, value2, probability2, minimum, ndims, null, null, null, null, error_buffer);
			}
			else
			{
				result = LantarioWeibullAltProb10_Core(out rc, x, x_count, value1, probability1, value2, probability2, minimum, ndims,
					extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, error_buffer);
				extendedParams = null;
			}

			// The checks run in this order: the error text on a zero byte, then Utils.szero for
			// the zero-probability sentinel, and otherwise rc.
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
