/*
 * Makes a native probability routine with alpha1, alpha2 and beta parameters available as a
 * DevExpress spreadsheet function. Evaluate converts the x array and the three shape values in
 * declaration order, returning a named error at the first failure. Optional trailing arguments
 * give the Cumulative flag and, through CDistrExtendedParams, bounds and shift arrays. The native
 * result comes back in rc, and failures are reported through the static error_buffer shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioPearson6Prob10 : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		/// <summary>
		/// Class-wide buffer the native routine fills with failure text. Utils.ReturnErrorStr reads
		/// it after a zero return.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Required arguments are x, alpha1, alpha2 and beta, so Cumulative sits at index 4.
		/// </summary>
		public static int BaseParametersCount = 4;

		/// <summary>
		/// Zero return signals an error. pCumulative is one element, and bounds and shift arrays
		/// may be null.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioPearson6Prob10_Core(out double rc, double[] x, int x_count, double alpha1, double alpha2, double beta, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public LantarioPearson6Prob10()
		{
			// Declaration order sets the indices Evaluate reads: four required entries, then
			// Cumulative and two optional slots.
			functionParameters = new ParameterInfo[] {

			new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },

			new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }

			};
		}
		string functionName = "LantarioPearson6Prob10";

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

			double alpha1 = 0;
			if (!Utils.coerce_to_double(parameters[1], ref alpha1)) return "Error: alpha1 is not valid";

			double alpha2 = 0;
			if (!Utils.coerce_to_double(parameters[2], ref alpha2)) return "Error: alpha2 is not valid";

			double beta = 0;
			if (!Utils.coerce_to_double(parameters[3], ref beta)) return "Error: beta is not valid";

			bool bool_Cumulative = false;
			// Five arguments set only the flag. Six or more also create CDistrExtendedParams
			// starting at index 4.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bool_Cumulative)) return ("Error: Cumulative is not valid");

				if (parameters.Count > BaseParametersCount + 1)
				{
					extParms = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					// An invalid bounds setup stops evaluation with the helper's error text.
					if (!extParms.ReflectDistribBounds()) return extParms.Error;
				}
			}

			// The native signature expects the flag as an int array of length one.
			int[] iCumulative = new int[] { bool_Cumulative ? 1 : 0 };

			byte bx;
			double rc = 0;
			// Calling DLL function
			if (extParms == null)
			{
				bx = LantarioPearson6Prob10_Core(out rc, x_array, x_count, alpha1, alpha2, beta, iCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				// Shift values are forwarded only when extParms.UseShiftValue holds.
				bx = LantarioPearson6Prob10_Core(out rc, x_array, x_count, alpha1, alpha2, beta, iCumulative, extParms.pBoundsMode, extParms.pMin, extParms.pMax,
					extParms.UseShiftValue ? extParms.pShift : null, error_buffer);
				extParms = null;

			}
			// A zero status means failure, and the error message is pulled from error_buffer.
			if (bx == 0) return  Utils.ReturnErrorStr(ref error_buffer);

			// The zero-probability marker is shown as Utils.szero instead of the raw rc value.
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
