/*
 * Defines the spreadsheet function LantarioNormalProb, which validates x, mu, sigma and optional
 * Cumulative and bounds arguments and then hands them to a native routine. Evaluate works through
 * the arguments in order, and the first that fails becomes an "Error: ..." string result.
 * CDistrExtendedParams is built only when arguments follow Cumulative, and that choice decides
 * whether the native call gets bounds arrays or nulls. A 0 status returns the text left in the
 * static error buffer; otherwise the double from the out parameter is the result.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

	public class LantarioNormalProb : ICustomFunction
	{		
		#region external functions

		/// <summary>
		/// The byte return is a status with 0 for failure, and the result comes through rc. The
		/// bounds, min, max and shift arrays may each be null.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioNormalProb_Core")]
		public static extern byte LantarioNormalProb_Core(out double rc, [In] double[] x, int x_count, double mu, double sigma,
		 [In, Optional] int[] pCumulative, [In, Optional] int[] pBoundsMode, [In, Optional] double[] pMin, [In, Optional] double[] pMax,
		 [In, Optional] double[] pShiftValue,
		 [In, Optional, MarshalAs(UnmanagedType.LPArray)] byte[] error_bufer 
	);

		#endregion

		/// <summary>
		/// Shared across every instance and call because it is static. It is read through
		/// Utils.ReturnErrorStr only after a 0 status.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		
		private readonly ParameterInfo[] functionParameters;
		/// <summary>
		/// Counts x, mu and sigma, so index 3 is Cumulative and CDistrExtendedParams reads from
		/// this offset.
		/// </summary>
		public static int BaseParametersCount = 3;

		public LantarioNormalProb()
		{
			// Three required entries (x as an array, then mu and sigma) followed by three optional
			// ones. No entry converts an empty cell to 0.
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

		string functionName = "LantarioNormalProb";
		public string Name
		{
			get { return functionName; }
		}

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }

		/// <summary>
		/// Arguments are validated strictly in order, so the first invalid one decides which error
		/// text is returned.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams distrParams = null;

			double[] x_;
			int x_count_;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_, out x_count_)) {
				return "Error: x is not valid";
			}

			double mu_ = 0;
			if (!Utils.coerce_to_double(parameters[1], ref mu_))
				return "Error: mu is not valid";

			double sigma_ = 0;
			if (!Utils.coerce_to_double(parameters[2], ref sigma_))
				return "Error: sigma is not valid";


			//&Cumulative; provided?
			bool Cumulative_ = false;
			// Example: four arguments give Count 4 > 3, so Cumulative is read from parameters[3],
			// and 4 is not > 4, so bounds stay null. With three arguments Cumulative remains
			// false.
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


			int[] pCumulative = new int[] { Cumulative_ ? 1 : 0 };

			byte rc_val_;
			double res_val_ = 0;
			// This branch runs when no CDistrExtendedParams was built, and the native call
			// receives null for bounds, min, max and shift.
			if (distrParams == null)
			{
				//no &BoundsMode; provided
				rc_val_ = LantarioNormalProb_Core(out res_val_, x_, x_count_, mu_, sigma_, pCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				rc_val_ = LantarioNormalProb_Core(out res_val_, x_, x_count_, mu_, sigma_, pCumulative,
				  distrParams.pBoundsMode,
				  distrParams.pMin, distrParams.pMax,
				  distrParams.UseShiftValue ? distrParams.pShift : null,
				  error_buffer
				);

				distrParams = null; //release distrParams
			}

			// A 0 status means the native routine failed, so the message in error_buffer is
			// returned as the value.
			if (rc_val_ == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			}
			return res_val_;
		}

		/// <summary>
		/// The culture is ignored, so every locale sees the same function name.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}

}
