/*
 * Exposes LantarioHistogramProb as a spreadsheet function that takes an array x, numbers min and
 * max, and an array of values. These are followed by an optional cumulative flag and optional
 * bounds and shift arguments. Evaluate turns both array arguments into double arrays with element
 * counts, coerces min and max, and returns an error string at the first failure. It then calls the
 * native LantarioHistogramProb_Core export, returning its rc on success or the text in the static
 * error_buffer shared by all instances on failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioHistogramProb : ICustomFunction
	{
		/// <summary>
		/// Two array slots: x first and values fourth. Min and max are required numbers, and the
		/// last three are optional. Blank cells are kept empty rather than read as zero.
		/// </summary>
		private readonly ParameterInfo[] functionParameters = new ParameterInfo[]
		{
			new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //Cumulative
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //Bounds mode
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }   //Shift value
		};

		/// <summary>
		/// values and values_count follow min and max. The native side takes the count separately
		/// because it receives the array without its length.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioHistogramProb_Core(out double rc, double[] x, int x_count, double min, double max, double[] values, int values_count, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);		
		private string functionName = "LantarioHistogramProb";
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// Four required arguments, so the cumulative flag is at index 4. Bounds and shift handling
		/// starts only from the sixth argument.
		/// </summary>
		public static int BaseParametersCount = 4;
		
		public LantarioHistogramProb()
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
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";

			double min = 0;			
			if (!Utils.coerce_to_double(parameters[1], ref min))
				return "Error: min is not valid";

			double max = 0;
			if (!Utils.coerce_to_double(parameters[2], ref max))
				return "Error: max is not valid";

			double[] values;
			int values_count;
			// x uses InitSingleDimArray, while values uses InitArray with its final argument set
			// to false. Either conversion failing stops evaluation with an error string.
			if (!CDigitsArray.InitArray(parameters[3], out values, out values_count, false))
			{
				return "Error: {f} is not valid";
			}
			
			bool pCumulative = false;
			// For example, with six arguments the flag at index 4 is read, and because 6 is
			// greater than 5, CDistrExtendedParams is also built from the list and its bounds are
			// checked.
			if (parameters.Count > BaseParametersCount)
			{			
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative))
					return "Error: Histogramtive is not valid";
				if (parameters.Count > BaseParametersCount + 1)
				{
					distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);		
					if (!distrExtendedParams.ReflectDistribBounds())
						return distrExtendedParams.Error;				
				}
			}
			int[] pCumulativeInt = new int[] { pCumulative ? 1 : 0 };
														
			byte ret = 0;
			double rc = 0;
			// The branches differ only in whether bounds mode, min, max and shift are passed or
			// left null. Shift is sent only when UseShiftValue is true.
			if (distrExtendedParams == null)
			{
				ret = LantarioHistogramProb_Core(out rc, x, x_count, min, max, values, values_count, pCumulativeInt, null, null, null, null, error_buffer);
			}
			else
			{
				ret = LantarioHistogramProb_Core(out rc, x, x_count, min, max, values, values_count, pCumulativeInt, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax,
												distrExtendedParams.UseShiftValue ?	distrExtendedParams.pShift : null, error_buffer);		
				distrExtendedParams = null;
			}			
			// A zero return makes rc meaningless, so the message decoded from error_buffer becomes
			// the result.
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
