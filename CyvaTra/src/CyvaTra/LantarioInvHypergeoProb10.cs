/*
 * Registers a DevExpress spreadsheet function that checks an array x and three numbers, s, D and
 * M, hands them to the native LantarioInvHypergeoProb10_Core routine and returns one value.
 * Arguments are converted in order, and the first failure returns an error string naming that
 * argument. An optional cumulative flag comes next. Any arguments after it are handed to
 * CDistrExtendedParams, which has to accept them through ReflectDistribBounds before the native
 * call is made. A zero status byte returns the message from the shared error buffer. Otherwise the
 * double is returned, with the special zero-probability result replaced by Utils.szero.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioInvHypergeoProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One buffer is shared by every instance because it is static. The native call receives
        /// it, and its contents are used only after a status of 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Four required arguments: x, s, D and M. Index 4 therefore holds the cumulative flag, and
        /// extended settings are read from that offset.
        /// </summary>
        public static int BaseParametersCount = 4;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvHypergeoProb10_Core(out double rc, double[] x, int x_count, double s, double D, double M,
              int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        string functionName = "LantarioInvHypergeoProb10";

        public LantarioInvHypergeoProb10()
        {
            // Evaluate depends on this order: the array comes first, the three required values
            // follow, then three optional slots. Empty cells are not converted to zero before they
            // reach the converters.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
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
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            double s = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref s))
                return "Error: s is not valid";


            double D = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref D))
                return "Error: D is not valid";


            double M = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref M))
                return "Error: M is not valid";


                bool b_Cumulative = false;
             // Example: with 4 arguments cumulative stays false and no extended settings exist.
             // With 5 arguments only the flag is read. With 6 or 7 arguments CDistrExtendedParams
             // is built as well.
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
             int[] p_Cumulative = { b_Cumulative ? 1 : 0 };

            double retVal = 0.0;

            byte retDistrCore = 0;
            if (CurrentExtParams == null)
            {
                // When there are no extended settings, the bounds mode, minimum, maximum and shift
                // are all passed as null.
                retDistrCore = LantarioInvHypergeoProb10_Core(out retVal, x, x_count, s, D, M, p_Cumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise null goes in
                // its place, while the bounds arrays are always passed.
                retDistrCore = LantarioInvHypergeoProb10_Core(out retVal, x, x_count, s, D, M, p_Cumulative,
                                                CurrentExtParams.pBoundsMode, CurrentExtParams.pMin, CurrentExtParams.pMax, CurrentExtParams.UseShiftValue ? CurrentExtParams.pShift : null, 
                                                error_buffer);
                CurrentExtParams = null;
            }

            // A status byte of 0 means the native call failed. The returned value is then the text
            // read from error_buffer, and retVal is ignored.
            if (retDistrCore == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
          }

            // An exact match with Utils.EVALUATE_RET_ZERO_PROB is swapped for Utils.szero instead
            // of being returned as a number.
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
