/*
 * Exposes a spreadsheet function that checks its cell arguments and passes them to the native
 * routine LantarioJohnsonBProb_Core in ModelRisk_CoreForLIB.dll. Evaluate reads a one-dimensional
 * array x and four required numbers: alpha1, alpha2, minimum and maximum. It then reads an
 * optional cumulative flag and, when more arguments follow, bounds and shift settings from
 * CDistrExtendedParams. The core returns its value through an out parameter, and a zero return
 * byte means failure, in which case the text it wrote into the static error_buffer is returned
 * instead of a number.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra 
{
	public class LantarioJohnsonBProb : ICustomFunction 
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioJohnsonBProb";
		/// <summary>
		/// Shared by all instances and calls because it is static; the core fills it on failure and
		/// Utils.ReturnErrorStr reads it back.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
	    /// <summary>
	    /// Five leading arguments (x, alpha1, alpha2, minimum, maximum); index 5 holds the
	    /// cumulative flag and later ones feed CDistrExtendedParams.
	    /// </summary>
	    public static int BaseParametersCount = 5;

		public LantarioJohnsonBProb() 
		{
			// Eight slots: x, four required numbers and three optional ones, none of which turns
			// an empty cell into 0.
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


		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioJohnsonBProb_Core",CharSet = CharSet.Unicode)]
		public static extern byte LantarioJohnsonBProb_Core(out double rc,double[] x, int x_count, double alpha1, double alpha2, double minimum,
			double maximum, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null , 
			double[] pShiftValue = null, byte[] error_bufer = null);


				
		ParameterInfo[] IFunction.Parameters => functionParameters;

		ParameterType IFunction.ReturnType => ParameterType.Number;

		bool IFunction.Volatile => false;

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
		{
			double[] x = null;
			int x_count;

			// On any failed check the function returns a message string, which the spreadsheet
			// shows in place of a number; the checks run in argument order.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
			{
			    return "Error: x is not valid";
			}
			
			double alpha1 = 0.0; if (!Utils.coerce_to_double(parameters[1], ref alpha1)) return "Error: alpha1 is not valid";
			double alpha2 = 0.0; if (!Utils.coerce_to_double(parameters[2], ref alpha2)) return "Error: alpha2 is not valid";
			double minimum = 0.0; if (!Utils.coerce_to_double(parameters[3], ref minimum)) return "Error: minimum is not valid";
			double maximum = 0.0; if (!Utils.coerce_to_double(parameters[4], ref maximum)) return "Error: maximum is not valid";
			
			bool bCumulative = false;
			CDistrExtendedParams ExtParams = null;

			// For example, five arguments skip this block; six read only the flag; seven or eight
			// also parse bounds from index 5 onward, and a failure there returns ExtParams.Error.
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

            // Passed by pointer to the core, hence a one-element array holding 1 for cumulative
            // and 0 otherwise.
            int[] pCumulative = new int[] { bCumulative ? 1 : 0 };

            byte rc = 0;
			double result = 0;

			if (ExtParams == null)
			{

				// With no extended parameters, the bounds mode, minimum, maximum and shift
				// pointers are all null.
				rc = LantarioJohnsonBProb_Core(out result, x, x_count, alpha1, alpha2, minimum, maximum, pCumulative, null, null, null, null, error_buffer);
			}
			else {
				// The shift is forwarded only when UseShiftValue is true; otherwise null is passed
				// in its place.
				rc = LantarioJohnsonBProb_Core(out result, x, x_count, alpha1, alpha2, minimum, maximum, pCumulative, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, error_buffer);
				ExtParams = null;
			}

			if (rc == 0) //some error
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return result;
			
		}

		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}
	}
}
