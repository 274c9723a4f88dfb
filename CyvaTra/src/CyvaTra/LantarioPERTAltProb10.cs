/*
 * Wraps a native probability routine, parameterised by low, mode, high and two probabilities, as a
 * DevExpress spreadsheet custom function. Evaluate reads the x array and five doubles in the order
 * the constructor declares them, and it stops at the first invalid one with an error string. An
 * optional Cumulative flag follows. Any later arguments are parsed by CDistrExtendedParams into
 * bounds and shift arrays for the native core call. Failure text is read back from a static buffer
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioPERTAltProb10 : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		/// <summary>
		/// Shared by every evaluation of this class, and handed to the native call so it can write
		/// a failure message.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Six required arguments: x, low, mode, high, lowP and highP. Index 6 holds Cumulative.
		/// </summary>
		public static int BaseParametersCount = 6;

		/// <summary>
		/// Returns zero on failure. Unused optional arrays are passed as null, and pCumulative
		/// carries a single 0 or 1.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioPERTAltProb10_Core(out double rc, double[] x, int x_count, double low, double mode, double high, double lowP, double highP,
			int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public LantarioPERTAltProb10()
		{
			// Six required entries, then Cumulative and two optional slots. This order must stay
			// in step with the parameter indices used in Evaluate.
			functionParameters = new ParameterInfo[] {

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
		string functionName = "LantarioPERTAltProb10";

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

			double low = 0;
			if (!Utils.coerce_to_double(parameters[1], ref low)) return "Error: low is not valid";

			double mode = 0;
			if (!Utils.coerce_to_double(parameters[2], ref mode)) return "Error: mode is not valid";

			double high = 0;
			if (!Utils.coerce_to_double(parameters[3], ref high)) return "Error: high is not valid";

			double lowP = 0;
			if (!Utils.coerce_to_double(parameters[4], ref lowP)) return "Error: lowP is not valid";

			double highP = 0;
			if (!Utils.coerce_to_double(parameters[5], ref highP)) return "Error: highP is not valid";

			bool bool_Cumulative = false;
			// Seven arguments give only the Cumulative flag. Eight or more also build extended
			// parameters, which start reading at index 6.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bool_Cumulative)) return ("Error: Cumulative is not valid");

				if (parameters.Count > BaseParametersCount + 1)
				{
					extParms = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					// Bounds errors are returned as text before the native routine runs.
					if (!extParms.ReflectDistribBounds()) return extParms.Error;
				}
			}

			// The native signature expects an int array, so the flag becomes { 0 } or { 1 }.
			int[] iCumulative = new int[] { bool_Cumulative ? 1 : 0 };

			byte bx;
			double rc = 0;
			// Calling DLL function
			if (extParms == null)
			{
				bx = LantarioPERTAltProb10_Core(out rc, x_array, x_count, low, mode, high, lowP, highP, iCumulative, 
					null, null, null, null, error_buffer);
			}
			else
			{
				// The shift array is forwarded only when UseShiftValue is true.
				bx = LantarioPERTAltProb10_Core(out rc, x_array, x_count, low, mode, high, lowP, highP, iCumulative, 
					extParms.pBoundsMode, extParms.pMin, extParms.pMax, extParms.UseShiftValue ? extParms.pShift : null, error_buffer);
				extParms = null;

			}
			// A zero byte means the native call failed, and its message is decoded from
			// error_buffer.
			if (bx == 0) return  Utils.ReturnErrorStr(ref error_buffer);

			// The zero-probability sentinel from the native side maps to Utils.szero rather than a
			// raw number.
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
