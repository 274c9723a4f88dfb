/*
 * Implements a spreadsheet function that passes an x array with alpha and beta to the native
 * routine LantarioWeibullProb10_Core and returns the resulting double. Evaluate coerces the two
 * values and reads an optional flag. When further arguments follow, it builds bound settings from
 * them. It then calls the core and maps its status to text or a number.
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
	/// Class LantarioWeibullProb10
	/// </summary>
	public class LantarioWeibullProb10 : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioWeibullProb10";

		/// <summary>
		/// Static, so all instances share it; it is handed to each native call even when the call
		/// succeeds, and it is consulted only when the call returns 0.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Three required arguments (x, alpha and beta); index 3 holds the flag and is the offset
		/// given to CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 3;


		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioWeibullProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta, int[] pCumulative = null, int[] pBoundsMode = null,
			double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public LantarioWeibullProb10()
		{
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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

		/// <summary>
		/// Returns the array built in the constructor; Evaluate's fixed indices rely on its order.
		/// </summary>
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

			// alpha and beta are checked in that order, so when both are invalid only the alpha
			// message is returned.
			double alpha = 0;
			if (!Utils.coerce_to_double(parameters[1], ref alpha))
				return "Error: alpha is not valid";
			double beta = 0;
			if (!Utils.coerce_to_double(parameters[2], ref beta))
				return "Error: beta is not valid";
			bool bCumulative = false;
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
					return "Error: Cumulative is not valid";
				// Example: with 4 arguments the flag is read and no bounds are built; with 5 or 6,
				// the bound settings are built and validated before the call.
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
				result = LantarioWeibullProb10_Core(out rc, x, x_count, alpha, beta, ndims, null, null, null, null, error_buffer);
			}
			else
			{
				// This is the same call as above, plus pBoundsMode, pMin and pMax from the
				// extended parameters; pShift is sent only when UseShiftValue is true.
				result = LantarioWeibullProb10_Core(out rc, x, x_count, alpha, beta, ndims,
					extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, error_buffer);
				extendedParams = null;
			}

			if (result == 0)
				return Utils.ReturnErrorStr(ref error_buffer);
			else if (rc == Utils.EVALUATE_RET_ZERO_PROB)
				return Utils.szero;
			return rc;
			
		}

		/// <summary>
		/// Ignores the culture and returns the same name as Name, so the function has one name in
		/// every locale.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

		#endregion // Methods
	}

}
