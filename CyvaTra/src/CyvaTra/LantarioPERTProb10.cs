/*
 * Makes a native probability routine over minimum, mode and maximum callable from a DevExpress
 * spreadsheet. Evaluate converts the x array and three doubles, returning an error string at the
 * first invalid one. It then reads an optional Cumulative flag and lets CDistrExtendedParams parse
 * any further arguments as bounds and shift settings. The native call returns its value through
 * rc, and a zero status byte means the message must be read from the class-wide error_buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioPERTProb10 : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		/// <summary>
		/// Static, so one buffer serves all instances and calls of this function.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// x, minimum, mode and maximum are required. Index 4 is Cumulative.
		/// </summary>
		public static int BaseParametersCount = 4;

		/// <summary>
		/// Nonzero means success, with rc holding the result. The four optional arrays can be null.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioPERTProb10_Core(out double rc, double[] x, int x_count, double minimum, double mode, double maximum, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public LantarioPERTProb10()
		{
			// Four required entries, then Cumulative and two optional slots, in the order Evaluate
			// reads them.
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
		string functionName = "LantarioPERTProb10";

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

			double minimum = 0;
			if (!Utils.coerce_to_double(parameters[1], ref minimum)) return "Error: minimum is not valid";

			double mode = 0;
			if (!Utils.coerce_to_double(parameters[2], ref mode)) return "Error: mode is not valid";

			double maximum = 0;
			if (!Utils.coerce_to_double(parameters[3], ref maximum)) return "Error: maximum is not valid";

			bool bool_Cumulative = false;
			// With five arguments only Cumulative is read. With six or more, CDistrExtendedParams
			// also processes the arguments from index 4 onward.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bool_Cumulative)) return ("Error: Cumulative is not valid");

				if (parameters.Count > BaseParametersCount + 1)
				{
					extParms = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					// Returns the bounds error text without calling the native routine.
					if (!extParms.ReflectDistribBounds()) return extParms.Error;
				}
			}

			// The flag becomes a one-element int array for the native signature.
			int[] iCumulative = new int[] { bool_Cumulative ? 1 : 0 };

			byte bx;
			double rc = 0;
			// Calling DLL function
			if (extParms == null)
			{
				bx = LantarioPERTProb10_Core(out rc, x_array, x_count, minimum, mode, maximum, iCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				// The bounds arrays always come from extParms, while shift is passed only if
				// UseShiftValue is set.
				bx = LantarioPERTProb10_Core(out rc, x_array, x_count, minimum, mode, maximum, iCumulative, extParms.pBoundsMode, extParms.pMin, extParms.pMax,
					extParms.UseShiftValue ? extParms.pShift : null, error_buffer);
				extParms = null;

			}
			// A zero status means the native call failed, and the message is read from the shared
			// buffer.
			if (bx == 0) return  Utils.ReturnErrorStr(ref error_buffer);

			// The EVALUATE_RET_ZERO_PROB value from the native side is replaced by Utils.szero in
			// the cell.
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
