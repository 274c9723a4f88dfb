/*
 * Exposes a native probability routine with one parameter, lambda, as a DevExpress spreadsheet
 * custom function. Evaluate converts the x array and lambda, returning a named error string if
 * either is invalid. It then reads an optional Cumulative flag and passes any later arguments to
 * CDistrExtendedParams for bounds and shift arrays. The native call returns a status byte, and a
 * zero status means the error text is read from the static buffer shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioPoissonProb10 : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		/// <summary>
		/// One buffer for the whole class, written by the native routine on failure.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Only x and lambda are required, so index 2 holds Cumulative.
		/// </summary>
		public static int BaseParametersCount = 2;

		/// <summary>
		/// Returns zero on failure. The optional arrays may be null, and pCumulative carries 0 or
		/// 1.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioPoissonProb10_Core(out double rc, double[] x, int x_count, double lambda, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public LantarioPoissonProb10()
		{
			// Two required entries, then Cumulative and two optional slots, in the index order
			// Evaluate expects.
			functionParameters = new ParameterInfo[] {

			new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },

			new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }

			};
		}
		string functionName = "LantarioPoissonProb10";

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

			double lambda = 0;
			if (!Utils.coerce_to_double(parameters[1], ref lambda)) return "Error: lambda is not valid";

			bool bool_Cumulative = false;
			// Three arguments set only Cumulative. Four or more also parse extended parameters
			// from index 2.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bool_Cumulative)) return ("Error: Cumulative is not valid");

				if (parameters.Count > BaseParametersCount + 1)
				{
					extParms = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					// Bounds errors are returned before the native call.
					if (!extParms.ReflectDistribBounds()) return extParms.Error;
				}
			}

			// The flag is packed as { 0 } or { 1 } for the native int[] parameter.
			int[] iCumulative = new int[] { bool_Cumulative ? 1 : 0 };

			byte bx;
			double rc = 0;
			// Calling DLL function
			if (extParms == null)
			{
				bx = LantarioPoissonProb10_Core(out rc, x_array, x_count, lambda, iCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				// The shift array is passed only when UseShiftValue is set, and null otherwise.
				bx = LantarioPoissonProb10_Core(out rc, x_array, x_count, lambda, iCumulative, extParms.pBoundsMode, extParms.pMin, extParms.pMax,
					extParms.UseShiftValue ? extParms.pShift : null, error_buffer);
				extParms = null;

			}
			// A zero status byte means failure, and its message is decoded from error_buffer.
			if (bx == 0) return  Utils.ReturnErrorStr(ref error_buffer);

			// The native zero-probability value is returned as Utils.szero.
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
