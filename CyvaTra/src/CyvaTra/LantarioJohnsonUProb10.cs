/*
 * Provides a DevExpress spreadsheet function that validates an array x and the numbers alpha1,
 * alpha2, beta and gamma, then returns the double computed by the native
 * LantarioJohnsonUProb10_Core routine. Each required argument is converted in turn, and the first
 * failure returns an error string naming it. An optional cumulative flag is read next. Only when
 * more arguments follow are bounds and shift settings built, and they must pass
 * ReflectDistribBounds. The native status byte chooses the outcome: 0 returns the text in the
 * shared error buffer, and anything else returns the double, mapped to Utils.szero when it equals
 * the zero-probability marker.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioJohnsonUProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static and therefore shared by all instances. It is filled by the native call and read
        /// through Utils.ReturnErrorStr only when that call reports 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Covers x, alpha1, alpha2, beta and gamma. Index 5 holds the cumulative flag and is also
        /// the offset passed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 5;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonUProb10_Core(out double rc, double[] x, int x_count, double alpha1, double alpha2, double beta, double gamma,
              int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        string functionName = "LantarioJohnsonUProb10";

        public LantarioJohnsonUProb10()
        {
            // Eight slots. The first five are required and read by fixed index, and the last three
            // are optional. Empty cells are left empty rather than being converted to zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                };
        }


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
            CDistrExtendedParams CurrentExtParams = null;

            double[] x = null;
            int x_count = 0;
            // InitSingleDimArray fills both the array and its count, and the two travel together
            // to the native call because it receives the length separately.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            double alpha1 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha1))
                return "Error: alpha1 is not valid";


            double alpha2 = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref alpha2))
                return "Error: alpha2 is not valid";


            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref beta))
                return "Error: beta is not valid";


            double gamma = 0.0;
            if (!Utils.coerce_to_double(parameters[4], ref gamma))
                return "Error: gamma is not valid";


                bool b_Cumulative = false;
             // The flag is read only with 6 or more arguments, and extended settings only with 7
             // or 8. As a result, bounds always require the flag before them.
             if (parameters.Count > BaseParametersCount)
             {
                 if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref b_Cumulative))
                    return "Error: Cumulative is not valid";

                 if (parameters.Count > BaseParametersCount + 1)
                {
                    CurrentExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!CurrentExtParams.ReflectDistribBounds())
                        return CurrentExtParams.Error;
                }
             }
             // Converted to a one-element int array for the native call: TRUE gives {1}, and FALSE
             // or absent gives {0}.
             int[] p_Cumulative = { b_Cumulative ? 1 : 0 };

            double retVal = 0.0;

            byte retDistrCore = 0;
            if (CurrentExtParams == null)
            {
                retDistrCore = LantarioJohnsonUProb10_Core(out retVal, x, x_count, alpha1, alpha2, beta, gamma, p_Cumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The bounds mode, minimum and maximum are always passed on this path. The shift
                // is passed only if UseShiftValue is set, and null otherwise.
                retDistrCore = LantarioJohnsonUProb10_Core(out retVal, x, x_count, alpha1, alpha2, beta, gamma, p_Cumulative,
                                                CurrentExtParams.pBoundsMode, CurrentExtParams.pMin, CurrentExtParams.pMax, CurrentExtParams.UseShiftValue ? CurrentExtParams.pShift : null, 
                                                error_buffer);
                CurrentExtParams = null;
            }

            // A returned byte of 0 is treated as failure, and retVal is ignored in favour of the
            // message stored in error_buffer.
            if (retDistrCore == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
          }

            if (retVal == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return retVal;
        }

        /// <summary>
        /// The culture is ignored, so every culture sees the same name that Name returns.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
