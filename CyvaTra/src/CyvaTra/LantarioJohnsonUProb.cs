/*
 * Exposes a spreadsheet function that checks its cell arguments and calls the native routine
 * LantarioJohnsonUProb_Core in ModelRisk_CoreForLIB.dll. Evaluate reads a one-dimensional array x
 * and four required numbers: alpha1, alpha2, beta and gamma. It then reads an optional cumulative
 * flag, and further arguments become bounds and shift settings through CDistrExtendedParams. The
 * core writes its value through an out parameter; a zero return byte marks failure, and the
 * message it placed in the static error_buffer is then returned as text.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra 
{
	public class LantarioJohnsonUProb : ICustomFunction 
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioJohnsonUProb";
		/// <summary>
		/// Static, so every instance and call writes into the same buffer; it carries the core's
		/// failure message to Utils.ReturnErrorStr.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
	    /// <summary>
	    /// Five leading arguments (x, alpha1, alpha2, beta, gamma); the next index is the
	    /// cumulative flag and the rest go to CDistrExtendedParams.
	    /// </summary>
	    public static int BaseParametersCount = 5;

		public LantarioJohnsonUProb() 
		{
			// Eight slots in argument order: x, four required numbers, three optional numbers;
			// empty cells are not converted to 0.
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


		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioJohnsonUProb_Core",CharSet = CharSet.Unicode)]
		public static extern byte LantarioJohnsonUProb_Core(out double rc,double[] x, int x_count, double alpha1, double alpha2, double beta,
			double gamma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null ,
			double[] pShiftValue = null, byte[] error_bufer = null);


				
		ParameterInfo[] IFunction.Parameters => functionParameters;

		ParameterType IFunction.ReturnType => ParameterType.Number;

		bool IFunction.Volatile => false;

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
		{
			double[] x = null;
			int x_count;

			// Each failed check returns a message string rather than a number, and the first
			// invalid argument stops evaluation.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
			{
			    return "Error: x is not valid";
			}
			
			double alpha1 = 0.0; if (!Utils.coerce_to_double(parameters[1], ref alpha1)) return "Error: alpha1 is not valid";
			double alpha2 = 0.0; if (!Utils.coerce_to_double(parameters[2], ref alpha2)) return "Error: alpha2 is not valid";
			double beta = 0.0; if (!Utils.coerce_to_double(parameters[3], ref beta)) return "Error: beta is not valid";
			double gamma = 0.0; if (!Utils.coerce_to_double(parameters[4], ref gamma)) return "Error: gamma is not valid";
			
			bool bCumulative = false;
			CDistrExtendedParams ExtParams = null;

			// Five arguments leave cumulative false and skip bounds; six read the flag only; seven
			// or eight also build ExtParams, whose ReflectDistribBounds failure returns its Error
			// text.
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

            // Wrapped in a one-element array because the core reads the flag through a pointer; 1
            // means cumulative.
            int[] pCumulative = new int[] { bCumulative ? 1 : 0 };

            byte rc = 0;
			double result = 0;

			if (ExtParams == null)
			{

				// The plain call leaves all bounds and shift pointers null.
				rc = LantarioJohnsonUProb_Core(out result, x, x_count, alpha1, alpha2, beta, gamma, pCumulative, null, null, null, null, error_buffer);
			}
			else {
				// The shift goes to the core only when UseShiftValue is true; otherwise null is
				// passed.
				rc = LantarioJohnsonUProb_Core(out result, x, x_count, alpha1, alpha2, beta, gamma, pCumulative, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, error_buffer);
				ExtParams = null;
			}

			if (rc == 0) //some error
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return result;
			
		}

		/// <summary>
		/// Returns the same name whatever culture is asked for, matching the Name property.
		/// </summary>
		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}
	}
}
