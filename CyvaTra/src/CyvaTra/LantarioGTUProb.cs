/*
 * Exposes LantarioGTUProb as a spreadsheet function that takes an array of x values and six
 * numbers: min, leftmode, rightmode, max, m and n. These are followed by an optional cumulative
 * flag and optional bounds and shift arguments. Evaluate converts the seven required inputs in
 * order and returns an error string naming the first that fails. It then calls the native
 * LantarioGTUProb_Core export. The numeric result comes back through rc, while a failure is
 * reported as text from the static error_buffer that all instances share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioGTUProb : ICustomFunction
	{
		/// <summary>
		/// Ten slots. x is an array and the next six are required numbers at indexes 1 to 6.
		/// Cumulative, bounds mode and shift are optional, and no blank cell is turned into zero.
		/// </summary>
		private readonly ParameterInfo[] functionParameters = new ParameterInfo[]
		{
			new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //Cumulative
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //Bounds mode
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }   //Shift value
		};

		/// <summary>
		/// Six distribution numbers precede the optional arrays. Their order must match the order
		/// in which Evaluate passes min, leftmode, rightmode, max, m and n.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioGTUProb_Core(out double rc, double[] x, int x_count, double min, double leftmode, double rightmode, double max, double m, double n, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);		
		private string functionName = "LantarioGTUProb";
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// Seven required arguments, so the cumulative flag is at index 7. Extended parameters are
		/// read only when there are nine or ten arguments.
		/// </summary>
		public static int BaseParametersCount = 7;
		
		public LantarioGTUProb()
		{
			// Do nothing
		}
		public string Name
		{
			get
			{
				return functionName;
			}
		}
		ParameterInfo[] IFunction.Parameters
		{
			get
			{
				return functionParameters;
			}
		}
		ParameterType IFunction.ReturnType
		{
			get
			{
				return ParameterType.Number;
			}
		}
		bool IFunction.Volatile
		{
			get
			{
				return false;
			}
		}
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{							
			CDistrExtendedParams distrExtendedParams = null;

			double[] x;
			int x_count;			
			// Each required argument is checked before the next. For example, a text value in the
			// max cell returns "Error: max is not valid" without looking at m or n.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";

			double min = 0;			
			if (!Utils.coerce_to_double(parameters[1], ref min))
				return "Error: min is not valid";

			double leftmode = 0;
			if (!Utils.coerce_to_double(parameters[2], ref leftmode))
				return "Error: leftmode is not valid";

			double rightmode = 0;
			if (!Utils.coerce_to_double(parameters[3], ref rightmode))
				return "Error: rightmode is not valid";

			double max = 0;
			if (!Utils.coerce_to_double(parameters[4], ref max))
				return "Error: max is not valid";

			double m = 0;
			if (!Utils.coerce_to_double(parameters[5], ref m))
				return "Error: m is not valid";

			double n = 0;
			if (!Utils.coerce_to_double(parameters[6], ref n))
				return "Error: n is not valid";
			
			bool pCumulative = false;
			// With seven arguments the flag defaults to false. With eight, only the flag is read.
			// With nine or ten, CDistrExtendedParams is built from the list with base count 7 and
			// must pass ReflectDistribBounds.
			if (parameters.Count > BaseParametersCount)
			{			
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative))
					return "Error: Cumulative is not valid";
				if (parameters.Count > BaseParametersCount + 1)
				{
					distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);		
					if (!distrExtendedParams.ReflectDistribBounds())
						return distrExtendedParams.Error;				
				}
			}
			// The flag becomes {1} or {0}, and this array is passed on both branches.
			int[] pCumulativeInt = new int[] { pCumulative ? 1 : 0 };
														
			byte ret = 0;
			double rc = 0;
			// Without extended parameters, null is passed for bounds mode, min, max and shift.
			// Otherwise the shift array is passed only if UseShiftValue is set.
			if (distrExtendedParams == null)
			{
				ret = LantarioGTUProb_Core(out rc, x, x_count, min, leftmode, rightmode, max, m, n, pCumulativeInt, null, null, null, null, error_buffer);
			}
			else
			{
				ret = LantarioGTUProb_Core(out rc, x, x_count, min, leftmode, rightmode, max, m, n, pCumulativeInt, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax,
												distrExtendedParams.UseShiftValue ?	distrExtendedParams.pShift : null, error_buffer);		
				distrExtendedParams = null;
			}			
			// A zero return means rc is not used. The decoded contents of the shared error_buffer
			// are returned instead.
			if (ret == 0)  //false
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			}
			
			return rc;
		}
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
}
