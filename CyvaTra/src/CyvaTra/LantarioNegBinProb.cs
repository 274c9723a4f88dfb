/*
 * Makes a native probability routine callable as the spreadsheet function LantarioNegBinProb, with
 * inputs x, s, p and optional Cumulative and bounds arguments. Evaluate converts each argument in
 * turn and stops with an "Error: ..." string at the first bad one. It then calls the native
 * routine either without bounds or with the arrays from CDistrExtendedParams. A status of 0 is
 * turned into the message from the shared static error buffer; otherwise the double from the out
 * parameter is returned.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

    public class LantarioNegBinProb : ICustomFunction
    {
        #region external functions

		/// <summary>
		/// Returns a byte status where 0 means failure. The result arrives through rc, and every
		/// optional array may be null.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNegBinProb_Core")]
		public static extern byte LantarioNegBinProb_Core(out double rc, [In] double[] x, int x_count, double s, double p,
		 [In, Optional] int[] pCumulative, [In, Optional] int[] pBoundsMode, [In, Optional] double[] pMin, [In, Optional] double[] pMax,
		 [In, Optional] double[] pShiftValue,
		 [In, Optional, MarshalAs(UnmanagedType.LPArray)] byte[] error_bufer 
	);

        #endregion

        /// <summary>
        /// One buffer per class, not per instance, that is shared by all evaluations. Its text is
        /// read only after a status of 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		
		private readonly ParameterInfo[] functionParameters;
		/// <summary>
		/// Counts the required x, s and p, so index 3 holds Cumulative and later arguments are read
		/// by CDistrExtendedParams from this offset.
		/// </summary>
		public static int BaseParametersCount = 3;

		public LantarioNegBinProb()
		{
			// Three required entries, x taken as an array, followed by three optional ones. None
			// of them treats an empty cell as zero.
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

		string functionName = "LantarioNegBinProb";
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
			// Arguments are checked left to right, so once one fails the later ones are never
			// examined.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_, out x_count_)) {
				return "Error: x is not valid";
			}

			double s_ = 0;
			if (!Utils.coerce_to_double(parameters[1], ref s_))
				return "Error: s is not valid";

			double p_ = 0;
			if (!Utils.coerce_to_double(parameters[2], ref p_))
				return "Error: p is not valid";


			//&Cumulative; provided?
			bool Cumulative_ = false;
			// Example: four arguments give Count 4 > 3, so Cumulative is read from parameters[3],
			// but 4 is not > 4, so the native call receives null bounds. Five or more arguments
			// also build a CDistrExtendedParams.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative_))
					return "Error: Cumulative is not valid";

				//Handle &Boundsmode;, &Min;, &Max; and &UseShiftvalue;, &Shiftvalue; (optional) parameters for truncated/dispaced distribution
				//There is extra parameter; try to process ModelRisk bounds.
				if (parameters.Count > BaseParametersCount + 1)
				{
					distrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!distrParams.ReflectDistribBounds())
						return distrParams.Error;
				}
			}


			// The boolean is marshalled as a one-element int array, 1 for true and 0 for false.
			int[] pCumulative = new int[] { Cumulative_ ? 1 : 0 };

			byte rc_val_;
			double res_val_ = 0;
			if (distrParams == null)
			{
				//no &BoundsMode; provided
				rc_val_ = LantarioNegBinProb_Core(out res_val_, x_, x_count_, s_, p_, pCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				// The shift array is passed only when UseShiftValue is true; otherwise that
				// argument is null while bounds, min and max still go through.
				rc_val_ = LantarioNegBinProb_Core(out res_val_, x_, x_count_, s_, p_, pCumulative,
				  distrParams.pBoundsMode,
				  distrParams.pMin, distrParams.pMax,
				  distrParams.UseShiftValue ? distrParams.pShift : null,
				  error_buffer
				);

				distrParams = null; //release distrParams
			}

			// Zero is the failure status, so the message left in error_buffer is returned as the
			// cell value instead of res_val_.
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
