/*
 * Defines a DevExpress spreadsheet function that takes an array x and one numeric argument, Data,
 * and returns the double produced by the native LantarioKernelCUProb10_Core routine. Evaluate
 * converts x and then Data, and stops with an error string at the first that fails. An optional
 * cumulative flag follows. Any arguments after the flag are wrapped in CDistrExtendedParams, and
 * its bounds must pass ReflectDistribBounds before the call. When the native call returns 0, the
 * message in the shared static error buffer is returned. Otherwise the double is returned, or
 * Utils.szero when it equals the zero-probability marker.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioKernelCUProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static, so every instance writes into and reads from the same buffer. Its contents are
        /// used only after the native call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Only x and Data are required, so index 2 holds the cumulative flag and extended settings
        /// are read from that offset.
        /// </summary>
        public static int BaseParametersCount = 2;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKernelCUProb10_Core(out double rc, double[] x, int x_count, double Data,
              int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        string functionName = "LantarioKernelCUProb10";

        public LantarioKernelCUProb10()
        {
            // Five slots: two required ones read by fixed index, then three optional ones. Empty
            // cells are not converted to zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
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

            // Data is converted to a single double, so only one value is passed to the native
            // routine for it.
            double Data = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref Data))
                return "Error: Data is not valid";


                bool b_Cumulative = false;
             // Example: with 2 arguments the flag stays false, 3 arguments read the flag, and 4 or
             // 5 arguments also build the extended settings.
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
                // Without extended settings, all four of the bounds mode, minimum, maximum and
                // shift are passed as null.
                retDistrCore = LantarioKernelCUProb10_Core(out retVal, x, x_count, Data, p_Cumulative, null, null, null, null, error_buffer);
            }
            else
            {
                retDistrCore = LantarioKernelCUProb10_Core(out retVal, x, x_count, Data, p_Cumulative,
                                                CurrentExtParams.pBoundsMode, CurrentExtParams.pMin, CurrentExtParams.pMax, CurrentExtParams.UseShiftValue ? CurrentExtParams.pShift : null, 
                                                error_buffer);
                CurrentExtParams = null;
            }

            // A status of 0 returns the error text from the shared buffer instead of retVal.
            if (retDistrCore == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
          }

            if (retVal == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return retVal;
        }

        /// <summary>
        /// The culture argument is not used, and the same fixed name is returned in every locale.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
