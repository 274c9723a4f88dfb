/*
 * Registers a spreadsheet function whose Evaluate converts the worksheet arguments (x, s, p, pi)
 * into native types and delegates the computation to an imported core routine. Optional arguments
 * are read in a fixed order: a cumulative flag first, then bound and shift settings gathered by
 * CDistrExtendedParams. A failed native call is reported by returning the message left in the
 * shared static error buffer. A successful call returns its value, except for the zero-probability
 * sentinel, which is replaced with Utils.szero.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using RRisk = DevExpress.Spreadsheet.Range;

namespace CyvaTra
{
    public class LantarioZINegBinProb10 : ICustomFunction
    {

        /// <summary>
        /// rc receives the result and a zero byte return signals failure; pCumulative is a
        /// one-element flag array, and the bound arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZINegBinProb10_Core(out double rc, double[] x, int x_count, double s, double p, double pi,
                                int[] pCumulative = null,
                                int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioZINegBinProb10";
        /// <summary>
        /// Four required arguments; the optional cumulative flag sits at this index, and bounds
        /// begin after it.
        /// </summary>
        public static int BaseParametersCount = 4;

        readonly ParameterInfo[] functionParameters;

        public LantarioZINegBinProb10()
        {
            // Slots 0 to 3 are required (x, s, p, pi) and slots 4 to 6 are optional; their order
            // must match the indexes used in Evaluate.
            functionParameters = new ParameterInfo[4 + 3];
            functionParameters[0] = new ParameterInfo(ParameterType.RangeOrScalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[4] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[5] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[6] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// One buffer for all instances, written by the native routine when it reports failure and
        /// decoded by ReturnErrorStr.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams bounds_reflect = null;

            // Element count of x as produced by InitSingleDimArray, passed to the core as x_count.
            int n;
            double[] x;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out n))
                return "Error: x is not valid";

            double s = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref s))
                return "Error: s is not valid";

            double p = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref p))
                return "Error: p is not valid";

            double pi = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref pi))
                return "Error: pi is not valid";

            bool cumulative = false;
            // Example: with five arguments only the cumulative flag is read; with six or seven, 6
            // > 5 also builds the bounds object, whose ReflectDistribBounds failure returns its
            // Error text.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    bounds_reflect = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!bounds_reflect.ReflectDistribBounds())
                        return bounds_reflect.Error;
                }
            }

            int[] pCmltv = new int[] { cumulative ? 1 : 0 };
            byte ret_core = 0;

            double ret_core_value = 0;
            // Without extended arguments, nulls replace every bound and shift array.
            if (bounds_reflect == null)
            {
                ret_core = LantarioZINegBinProb10_Core(out ret_core_value, x, n, s, p, pi, pCmltv, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is included only when UseShiftValue is true.
                ret_core = LantarioZINegBinProb10_Core(out ret_core_value, x, n, s, p, pi, pCmltv, bounds_reflect.pBoundsMode, bounds_reflect.pMin, bounds_reflect.pMax, bounds_reflect.UseShiftValue ? bounds_reflect.pShift : null, error_buffer);
                bounds_reflect = null; // help GC to remove temp array
            }

            if (ret_core == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The sentinel value stands for a zero probability and is returned as Utils.szero.
            if (ret_core_value == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero; // return 0 value
            return ret_core_value;

        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
