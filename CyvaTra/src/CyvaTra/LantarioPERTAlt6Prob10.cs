/*
 * Exposes a native probability calculation as a DevExpress spreadsheet custom function that takes
 * an x array, three value/probability pairs and an optional cumulative flag. The constructor fixes
 * the argument layout, and Evaluate reads the arguments in that same order, converts each to a
 * double, calls the native core entry point and turns its result into a cell value. The first
 * argument that fails conversion ends evaluation with an error string naming it. Arguments after
 * the Cumulative flag go to CDistrExtendedParams as bounds and shift settings. A zero byte from
 * the native call means failure, and the message is read from the static error_buffer that every
 * instance of this class shares.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioPERTAlt6Prob10 : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		/// <summary>
		/// Allocated once for the class and passed to every native call, so the text
		/// Utils.ReturnErrorStr reads is whatever the last failing call wrote.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Required argument count: x plus three value/probability pairs. Index 7 is Cumulative,
		/// and any index above it belongs to the extended parameters.
		/// </summary>
		public static int BaseParametersCount = 7;

		/// <summary>
		/// Returns nonzero on success, with the result in rc. pCumulative is a one-element 0/1
		/// array, and the bounds and shift arrays may be null when unused.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioPERTAlt6Prob10_Core(out double rc, double[] x, int x_count, double value1, double probability1, double value2, double probability2, double value3, 
			double probability3, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public LantarioPERTAlt6Prob10()
		{
			// Entry order must match the indices Evaluate reads: x, value1, probability1, value2,
			// probability2, value3, probability3, then three optional slots.
			// ConvertEmptyValueToZero is false, so empty cells are not turned into zero before
			// coercion.
			functionParameters = new ParameterInfo[] {

			new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
		string functionName = "LantarioPERTAlt6Prob10";

		#region ICustomFunction Members

		public string Name
		{
			get { return functionName; }
		}
		ParameterInfo[] IFunction.Parameters
		{
			get { return functionParameters; }
		}
		ParameterType IFunction.ReturnType
		{
			get { return ParameterType.Value; }
		}
		bool IFunction.Volatile
		{
			get { return false; }
		}

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams extParms = null;
			// Converting passed paramter to double[] array format
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x_array, out int x_count))
				return "Error: x is not valid";

			double value1 = 0;
			if (!Utils.coerce_to_double(parameters[1], ref value1)) return "Error: value1 is not valid";

			double probability1 = 0;
			if (!Utils.coerce_to_double(parameters[2], ref probability1)) return "Error: probability1 is not valid";

			double value2 = 0;
			if (!Utils.coerce_to_double(parameters[3], ref value2)) return "Error: value2 is not valid";

			double probability2 = 0;
			if (!Utils.coerce_to_double(parameters[4], ref probability2)) return "Error: probability2 is not valid";

			double value3 = 0;
			if (!Utils.coerce_to_double(parameters[5], ref value3)) return "Error: value3 is not valid";

			double probability3 = 0;
			if (!Utils.coerce_to_double(parameters[6], ref probability3)) return "Error: probability3 is not valid";

			bool bool_Cumulative = false;
			// With exactly seven arguments the flag stays false and no extended parameters exist.
			// With nine, for example, index 7 is read as Cumulative and CDistrExtendedParams reads
			// from index 7 onward.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bool_Cumulative)) return ("Error: Cumulative is not valid");

				if (parameters.Count > BaseParametersCount + 1)
				{
					extParms = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					// A rejected bounds setup returns the helper's error text before any native
					// call is made.
					if (!extParms.ReflectDistribBounds()) return extParms.Error;
				}
			}

			// The flag is wrapped in a one-element array to fit the native int[] parameter.
			int[] iCumulative = new int[] { bool_Cumulative ? 1 : 0 };

			byte bx;
			double rc = 0;
			// Calling DLL function
			if (extParms == null)
			{
				bx = LantarioPERTAlt6Prob10_Core(out rc, x_array, x_count, value1, probability1, value2, probability2, value3, probability3, iCumulative,
					null, null, null, null, error_buffer);
			}
			else
			{
				// Shift values are passed only when UseShiftValue is set. Otherwise the shift slot
				// receives null, as in the plain call.
				bx = LantarioPERTAlt6Prob10_Core(out rc, x_array, x_count, value1, probability1, value2, probability2, value3, probability3, iCumulative,
					extParms.pBoundsMode, extParms.pMin, extParms.pMax,
					extParms.UseShiftValue ? extParms.pShift : null, error_buffer);
				extParms = null;

			}
			// A zero return is the native failure signal, and the message comes from the shared
			// buffer.
			if (bx == 0) return  Utils.ReturnErrorStr(ref error_buffer);

			// The native side reports zero probability through the EVALUATE_RET_ZERO_PROB value,
			// and the cell receives Utils.szero in place of that number.
			if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;

			return rc;
		}
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
		#endregion
	}
}
