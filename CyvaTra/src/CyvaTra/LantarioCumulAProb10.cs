/*
 * Provides a DevExpress spreadsheet function that returns the density or the cumulative
 * probability at x for a distribution given by min, max and two matching arrays of values and
 * probabilities. Evaluate converts x, min and max, reads both arrays with their counts, and
 * rejects them when the counts differ. It then handles the optional Cumulative flag and extended
 * parameters before one native call. A zero return byte turns the shared buffer's message into the
 * result; otherwise the number is returned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Worksheet function LantarioCumulAProb10: density or cumulative probability at x for the
    /// distribution defined by min, max and matching lists of values and cumulative probabilities.
    /// </summary>
    public class LantarioCumulAProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Besides x, min and max, the native function takes each array with its own count, values
        /// first and then probabilities. Binding is positional, so swapping them would pass the
        /// probabilities as values.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern Byte LantarioCumulAProb10_Core(out double rc, double[] x, int x_count, double min, double max, double[] values, int values_count, double[] probabilities, int probabilities_count,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Five required arguments: x, min, max, values and probabilities. Index 5 is Cumulative,
        /// and indices 6 and 7 hold the extended parameters.
        /// </summary>
        public static int BaseParametersCount = 5;
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        private string functionName = "LantarioCumulAProb10";
        public LantarioCumulAProb10()
        {
            // Slots 0, 3 and 4 are References so ranges can be passed for x, values and
            // probabilities; min and max are plain Numbers.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]
                { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
                };
        }
        public string Name => functionName;
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters => functionParameters;
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType => DevExpress.Spreadsheet.Functions.ParameterType.Number;
        bool IFunction.Volatile => false;
        ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distrParams = null;

            double[] X;
            Int32 item_count;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out X, out item_count))
                return "Error: x is not valid";

            double a = 0;
            // a and b hold min and max, as the error texts name them.
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: min is not valid";

            double b = 0;
            if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: max is not valid";

            double[] xv;
            Int32 xv_count;
            // Uses InitArray with a false flag rather than the single-dimension helper used for x.
            // It fills xv and xv_count, and on failure evaluation ends with an error string.
            if (!CDigitsArray.InitArray(parameters[3], out xv, out xv_count, false))
            {
                return "Error: values is not valid";
            }

            double[] xp;
            Int32 xp_count;
            if (!CDigitsArray.InitArray(parameters[4], out xp, out xp_count, false))
            {
                return "Error: probabilities is not valid";
            }

            // The counts must match because the entries pair up. For example, 3 values with 4
            // probabilities return this error before any native call.
            if (xv_count != xp_count)
                return "Error: Values and Prob10abilities arrays must be same size";

            bool Cumulative = false;
            if (parameters.Count > LantarioCumulAProb10.BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[LantarioCumulAProb10.BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > LantarioCumulAProb10.BaseParametersCount + 1)
                {
                    // Reached only with 7 or 8 arguments; CDistrExtendedParams receives the full
                    // list and the base count of 5.
                    distrParams = new CDistrExtendedParams(parameters, LantarioCumulAProb10.BaseParametersCount, false);
                    if (!distrParams.ReflectDistribBounds())
                        return (ParameterValue)(distrParams.Error);
                }
            }
            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };

            byte ret = 0;
            double retVal = 0;
            if (distrParams == null)
            {
                // Both counts are passed even though they are equal here, because the native
                // signature takes them separately.
                ret = LantarioCumulAProb10_Core(out retVal, X, item_count, a, b, xv, xv_count, xp, xp_count, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                ret = LantarioCumulAProb10_Core(out retVal, X, item_count, a, b, xv, xv_count, xp, xp_count, pCumulative, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, error_buffer);
                distrParams = null;
            }

            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            if ((retVal == Utils.EVALUATE_RET_ZERO_PROB)) // The sheet calling routine can't return a 0, so we send it back as a string.
                return Utils.szero;
            else
                return retVal;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
