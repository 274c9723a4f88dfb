/*
 * Registers a DevExpress spreadsheet function that checks its arguments (x, nu1, nu2, NCP, an
 * optional Cumulative flag and optional bounds arguments), passes them to a native routine and
 * returns that routine's double result. Evaluate reads the arguments in order and returns an
 * "Error: ..." string at the first one that fails. It builds a CDistrExtendedParams only when
 * arguments follow the Cumulative slot, and that choice decides which form of the native call
 * runs. When the native call returns 0, the text in the static error buffer becomes the cell
 * value.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

	public class LantarioNCFProb : ICustomFunction
	{		
		#region external functions

		/// <summary>
		/// The byte return is a status that Evaluate treats as failure when it is 0. The computed
		/// value comes back through rc. The bounds, min, max and shift arrays may be passed as
		/// null.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNCFProb_Core")]
		public static extern byte LantarioNCFProb_Core(out double rc, [In] double[] x, int x_count, double nu1, double nu2,
		 double NCP, [In, Optional] int[] pCumulative, [In, Optional] int[] pBoundsMode, [In, Optional] double[] pMin, [In, Optional] double[] pMax,
		 [In, Optional] double[] pShiftValue,
		 [In, Optional, MarshalAs(UnmanagedType.LPArray)] byte[] error_bufer 
	);

		#endregion

		/// <summary>
		/// Static, so every instance and every call share this one buffer. It goes to each native
		/// call and is read by Utils.ReturnErrorStr only when the status is 0.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		
		private readonly ParameterInfo[] functionParameters;
		/// <summary>
		/// Counts x, nu1, nu2 and NCP, so parameters[4] is the Cumulative slot and
		/// CDistrExtendedParams reads everything after it.
		/// </summary>
		public static int BaseParametersCount = 4;

		public LantarioNCFProb()
		{
			// Four required entries (x as an array, then three scalars) are followed by three
			// optional ones. ConvertEmptyValueToZero is false on each entry, so a blank cell does
			// not arrive as 0.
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

		string functionName = "LantarioNCFProb";
		public string Name
		{
			get { return functionName; }
		}

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// Not volatile, so the engine recalculates only when an input changes.
		/// </summary>
		bool IFunction.Volatile { get { return false; } }

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams distrParams = null;

			double[] x_;
			int x_count_;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_, out x_count_)) {
				return "Error: x is not valid";
			}

			double nu1_ = 0;
			if (!Utils.coerce_to_double(parameters[1], ref nu1_))
				return "Error: nu1 is not valid";

			double nu2_ = 0;
			if (!Utils.coerce_to_double(parameters[2], ref nu2_))
				return "Error: nu2 is not valid";

			double NCP_ = 0;
			if (!Utils.coerce_to_double(parameters[3], ref NCP_))
				return "Error: NCP is not valid";


			//&Cumulative; provided?
			bool Cumulative_ = false;
			// Example: with five arguments, Count is 5 > 4, so Cumulative comes from
			// parameters[4]. Since 5 is not > 5, no bounds object is built. With four arguments,
			// Cumulative stays false.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative_))
					return "Error: Cumulative is not valid";

				//Handle &Boundsmode;, &Min;, &Max; and &UseShiftvalue;, &Shiftvalue; (optional) parameters for truncated/dispaced distribution
				//There is extra parameter; try to process ModelRisk bounds.
				if (parameters.Count > BaseParametersCount + 1)
				{
					distrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					// A failure while reading the bounds is returned as its Error value before the
					// native routine is reached.
					if (!distrParams.ReflectDistribBounds())
						return distrParams.Error;
				}
			}


			// The flag goes to the native side as a one-element array holding 1 or 0.
			int[] pCumulative = new int[] { Cumulative_ ? 1 : 0 };

			byte rc_val_;
			double res_val_ = 0;
			if (distrParams == null)
			{
				//no &BoundsMode; provided
				rc_val_ = LantarioNCFProb_Core(out res_val_, x_, x_count_, nu1_, nu2_, NCP_, pCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				// Bounds, min and max are always forwarded here, but the shift array only when
				// UseShiftValue is set; otherwise null takes its place.
				rc_val_ = LantarioNCFProb_Core(out res_val_, x_, x_count_, nu1_, nu2_, NCP_, pCumulative,
				  distrParams.pBoundsMode,
				  distrParams.pMin, distrParams.pMax,
				  distrParams.UseShiftValue ? distrParams.pShift : null,
				  error_buffer
				);

				distrParams = null; //release distrParams
			}

			if (rc_val_ == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			}
			return res_val_;
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}

}
