/*
 * Implements a DevExpress spreadsheet function that converts an array x and the four numbers
 * alpha1, alpha2, minimum and maximum, then gets a single double from the native
 * LantarioJohnsonBProb10_Core routine. Conversion runs in argument order, and the first argument
 * that fails produces an error string naming it. An optional cumulative flag follows. More
 * arguments after that become a CDistrExtendedParams object whose bounds must pass
 * ReflectDistribBounds, and its bounds mode, min, max and optional shift go to the native call.
 * Native failure, signalled by a zero byte, returns the text in the shared static error buffer. A
 * successful result is returned as a number, or as Utils.szero for the zero-probability marker.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioJohnsonBProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Shared by all instances through static storage. Every native call writes into the same
        /// array, and Utils.ReturnErrorStr reads it only after a failed call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Five required arguments, so the cumulative flag sits at index 5 and extended settings
        /// start from that offset.
        /// </summary>
        public static int BaseParametersCount = 5;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonBProb10_Core(out double rc, double[] x, int x_count, double alpha1, double alpha2, double minimum, double maximum,
              int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        string functionName = "LantarioJohnsonBProb10";

        public LantarioJohnsonBProb10()
        {
            // Positions 0 to 4 are required and are read by index in Evaluate, and positions 5 to
            // 7 are optional. Empty cells keep their empty value instead of becoming 0, so the
            // converters decide how to treat them.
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

        /// <summary>
        /// Returning false marks the function as non-volatile, so the spreadsheet does not force it
        /// to recalculate on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }



        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams CurrentExtParams = null;

            double[] x = null;
            int x_count = 0;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            double alpha1 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha1))
                return "Error: alpha1 is not valid";


            double alpha2 = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref alpha2))
                return "Error: alpha2 is not valid";


            double minimum = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref minimum))
                return "Error: minimum is not valid";


            double maximum = 0.0;
            if (!Utils.coerce_to_double(parameters[4], ref maximum))
                return "Error: maximum is not valid";


                bool b_Cumulative = false;
             // Example: with 5 arguments there is no flag and no extended settings, 6 arguments
             // add the flag, and 7 or 8 arguments also build CDistrExtendedParams.
             if (parameters.Count > BaseParametersCount)
             {
                 if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref b_Cumulative))
                    return "Error: Cumulative is not valid";

                 if (parameters.Count > BaseParametersCount + 1)
                {
                    // The parameter list is passed with BaseParametersCount as the offset. If
                    // ReflectDistribBounds fails, its Error is returned and the native routine is
                    // never called.
                    CurrentExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!CurrentExtParams.ReflectDistribBounds())
                        return CurrentExtParams.Error;
                }
             }
             int[] p_Cumulative = { b_Cumulative ? 1 : 0 };

            double retVal = 0.0;

            byte retDistrCore = 0;
            if (CurrentExtParams == null)
            {
                retDistrCore = LantarioJohnsonBProb10_Core(out retVal, x, x_count, alpha1, alpha2, minimum, maximum, p_Cumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is true, so a shift can be
                // omitted while bounds are still applied.
                retDistrCore = LantarioJohnsonBProb10_Core(out retVal, x, x_count, alpha1, alpha2, minimum, maximum, p_Cumulative,
                                                CurrentExtParams.pBoundsMode, CurrentExtParams.pMin, CurrentExtParams.pMax, CurrentExtParams.UseShiftValue ? CurrentExtParams.pShift : null, 
                                                error_buffer);
                CurrentExtParams = null;
            }

            if (retDistrCore == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
          }

            // This exact comparison only catches the marker value, which is replaced by
            // Utils.szero; every other double is returned unchanged.
            if (retVal == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return retVal;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
