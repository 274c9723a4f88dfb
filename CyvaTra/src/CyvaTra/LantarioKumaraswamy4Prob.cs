/*
 * Exposes a spreadsheet function that checks its cell arguments and passes them to the native
 * routine LantarioKumaraswamy4Prob_Core in ModelRisk_CoreForLIB.dll. Evaluate reads a
 * one-dimensional array x and four required numbers: alpha, beta, min and max. It then reads an
 * optional cumulative flag, and any later arguments become bounds and shift settings through
 * CDistrExtendedParams. The core returns its value through an out parameter and reports failure
 * with a zero byte; the message it left in the static error_buffer is then returned as text.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra 
{
	public class LantarioKumaraswamy4Prob : ICustomFunction 
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioKumaraswamy4Prob";
		/// <summary>
		/// Static, shared by every instance and call; the core writes its failure message here for
		/// Utils.ReturnErrorStr.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
	    /// <summary>
	    /// Five leading arguments (x, alpha, beta, min, max); index 5 is the cumulative flag and
	    /// later indices go to CDistrExtendedParams.
	    /// </summary>
	    public static int BaseParametersCount = 5;

		public LantarioKumaraswamy4Prob() 
		{
			// Eight slots: x, four required numbers and three optional ones, with empty cells kept
			// empty rather than read as 0.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}
		public string Name  {
			get { return functionName; }
		}


		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioKumaraswamy4Prob_Core",CharSet = CharSet.Unicode)]
		public static extern byte LantarioKumaraswamy4Prob_Core(out double rc,double[] x, int x_count, double alpha, double beta, double min,
			double max, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null , 
			double[] pShiftValue = null, byte[] error_bufer = null);


				
		ParameterInfo[] IFunction.Parameters => functionParameters;

		ParameterType IFunction.ReturnType => ParameterType.Number;

		bool IFunction.Volatile => false;

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
		{
			double[] x = null;
			int x_count;

			// Checks run in argument order, and the first failure returns a message string naming
			// that argument instead of a number.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
			{
			    return "Error: x is not valid";
			}
			
			double alpha = 0.0; if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";
			double beta = 0.0; if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";
			double min = 0.0; if (!Utils.coerce_to_double(parameters[3], ref min)) return "Error: min is not valid";
			double max = 0.0; if (!Utils.coerce_to_double(parameters[4], ref max)) return "Error: max is not valid";
			
			bool bCumulative = false;
			CDistrExtendedParams ExtParams = null;

			// Five arguments skip this block; six read the flag only; seven or eight also build
			// the extended parameters.
			if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                 
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;
                }
            }

            // The flag goes to the core by pointer, so it is wrapped in a one-element array of 1
            // or 0.
            int[] pCumulative = new int[] { bCumulative ? 1 : 0 };

            byte rc = 0;
			double result = 0;

			if (ExtParams == null)
			{

				// No bounds or shift are given here, so those four pointers are null.
				rc = LantarioKumaraswamy4Prob_Core(out result, x, x_count, alpha, beta, min, max, pCumulative, null, null, null, null, error_buffer);
			}
			else {
				// The shift array is forwarded only when UseShiftValue is true; otherwise null is
				// passed.
				rc = LantarioKumaraswamy4Prob_Core(out result, x, x_count, alpha, beta, min, max, pCumulative, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, error_buffer);
				ExtParams = null;
			}

			if (rc == 0) //some error
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return result;
			
		}

		/// <summary>
		/// Gives the same name for every culture, matching the Name property.
		/// </summary>
		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}
	}
}
