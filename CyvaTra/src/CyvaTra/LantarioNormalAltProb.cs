/*
 * Provides the spreadsheet function LantarioNormalAltProb, which takes x, two value/probability
 * pairs, and optional Cumulative and bounds arguments, and evaluates them through a native
 * routine. Evaluate coerces the four scalars one at a time and returns an "Error: ..." string as
 * soon as one fails. A CDistrExtendedParams is created only when arguments follow Cumulative, and
 * its arrays are forwarded to the native call. A 0 status makes the function return the text from
 * the static error buffer; otherwise it returns the double written to the out parameter.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

	public class LantarioNormalAltProb : ICustomFunction
	{		
		#region external functions

		/// <summary>
		/// The byte result is a status, with 0 meaning failure. The value itself comes through rc.
		/// The Value1/Prob1 and Value2/Prob2 pairs are passed in that order.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNormalAltProb_Core")]
		public static extern byte LantarioNormalAltProb_Core(out double rc, [In] double[] x, int x_count, double Value1, double Prob1, double Value2, double Prob2,
		 [In, Optional] int[] pCumulative, [In, Optional] int[] pBoundsMode, [In, Optional] double[] pMin, [In, Optional] double[] pMax,
		 [In, Optional] double[] pShiftValue,
		 [In, Optional, MarshalAs(UnmanagedType.LPArray)] byte[] error_bufer 
	);

		#endregion

		/// <summary>
		/// Static and shared by every evaluation of this class. It is passed to each native call
		/// and read back only on a 0 status.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		
		private readonly ParameterInfo[] functionParameters;
		/// <summary>
		/// Counts x, Value1, Prob1, Value2 and Prob2, so index 5 is Cumulative and
		/// CDistrExtendedParams starts reading from this offset.
		/// </summary>
		public static int BaseParametersCount = 5;

		public LantarioNormalAltProb()
		{
			// Five required entries (x as an array, then four scalars) are followed by three
			// optional ones. Empty cells are not converted to zero.
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}

		string functionName = "LantarioNormalAltProb";
		public string Name
		{
			get { return functionName; }
		}

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams distrParams = null;

			double[] x_;
			int x_count_;
			// If x cannot be read as a single-dimension array, no scalar argument is examined.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_, out x_count_)) {
				return "Error: x is not valid";
			}

			double Value1_ = 0;
			if (!Utils.coerce_to_double(parameters[1], ref Value1_))
				return "Error: Value1 is not valid";

			double Prob1_ = 0;
			if (!Utils.coerce_to_double(parameters[2], ref Prob1_))
				return "Error: Prob1 is not valid";

			double Value2_ = 0;
			if (!Utils.coerce_to_double(parameters[3], ref Value2_))
				return "Error: Value2 is not valid";

			double Prob2_ = 0;
			if (!Utils.coerce_to_double(parameters[4], ref Prob2_))
				return "Error: Prob2 is not valid";


			//&Cumulative; provided?
			bool Cumulative_ = false;
			// Example: seven arguments give Count 7 > 5, so Cumulative is taken from
			// parameters[5]. Because 7 > 6, a CDistrExtendedParams is also built. With exactly six
			// arguments only Cumulative is read and the bounds stay null.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative_))
					return "Error: Cumulative is not valid";

				//Handle &Boundsmode;, &Min;, &Max; and &UseShiftvalue;, &Shiftvalue; (optional) parameters for truncated/dispaced distribution
				//There is extra parameter; try to process ModelRisk bounds.
				if (parameters.Count > BaseParametersCount + 1)
				{
					// A bounds error is returned before any native call, so the native routine
					// never sees partly parsed bounds.
					distrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!distrParams.ReflectDistribBounds())
						return distrParams.Error;
				}
			}


			int[] pCumulative = new int[] { Cumulative_ ? 1 : 0 };

			byte rc_val_;
			double res_val_ = 0;
			if (distrParams == null)
			{
				//no &BoundsMode; provided
				rc_val_ = LantarioNormalAltProb_Core(out res_val_, x_, x_count_, Value1_, Prob1_, Value2_, Prob2_, pCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				// Bounds, min and max come from distrParams. Shift is forwarded only when
				// UseShiftValue is set, and is null otherwise.
				rc_val_ = LantarioNormalAltProb_Core(out res_val_, x_, x_count_, Value1_, Prob1_, Value2_, Prob2_, pCumulative,
				  distrParams.pBoundsMode,
				  distrParams.pMin, distrParams.pMax,
				  distrParams.UseShiftValue ? distrParams.pShift : null,
				  error_buffer
				);

				distrParams = null; //release distrParams
			}

			// A 0 status replaces the numeric result with the error text from error_buffer.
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
