/*
 * Exposes a spreadsheet function that passes an array of x values, a minimum and a maximum to the
 * native routine LantarioUniformProb10_Core and returns the double it produces. Evaluate coerces
 * the arguments in order and returns a text message at the first one that fails. It then reads an
 * optional flag and, when more arguments follow, builds bound settings through
 * CDistrExtendedParams. Failures from the native call come back as text read from a static error
 * buffer.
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
	/// Class LantarioUniformProb10
	/// </summary>
	public class LantarioUniformProb10 : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioUniformProb10";

		/// <summary>
		/// Shared by every evaluation of this class; the native routine writes failure text here,
		/// and it is read only when the call returns 0.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Count of required arguments (x, minimum, maximum); it is also the index of the flag
		/// argument and the offset handed to CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 3;

		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioUniformProb10_Core(out double rc, double[] x, int x_count, double minimum, double maximum, int[] pCumulative = null, int[] pBoundsMode = null,
			double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public LantarioUniformProb10()
		{
			// Order must match the indices Evaluate reads: 0 is x, 1 and 2 the limits, 3 the flag,
			// and 4 and 5 the bound arguments. ConvertEmptyValueToZero is false, so empty cells
			// reach the coercion helpers as empty instead of as 0.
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
            

			double minimum = 0;
			// minimum is initialised only because C# requires a ref argument to be definitely
			// assigned.
			if (!Utils.coerce_to_double(parameters[1], ref minimum))
				return "Error: minimum is not valid";
            double maximum = 0;
			if (!Utils.coerce_to_double(parameters[2], ref maximum))
				return "Error: maximum is not valid";

            bool bCumulative = false;
			// With 3 arguments the flag stays false; with 4 only parameters[3] is read; with 5 or
			// 6 the bound settings are built too.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
					return "Error: Cumulative is not valid";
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
				result = LantarioUniformProb10_Core(out rc, x, x_count, minimum, maximum, ndims, null, null, null, null, error_buffer);
			}
			else
			{
				result = LantarioUniformProb10_Core(out rc, x, x_count, minimum, maximum, ndims, 
					extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, error_buffer);
				extendedParams = null;
			}

			// A zero byte signals failure; an rc exactly equal to the EVALUATE_RET_ZERO_PROB
			// sentinel becomes Utils.szero, and any other rc is returned as a number.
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
