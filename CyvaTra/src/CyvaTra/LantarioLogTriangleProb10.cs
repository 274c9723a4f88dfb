/*
 * Exposes a spreadsheet function that converts its cell arguments to plain numbers and hands them
 * to a routine in an external native library, which computes the result. Evaluate reads x, min,
 * mode and max in that order and stops at the first invalid one with a text error. It then
 * optionally reads a cumulative flag and, when more arguments follow, bound and shift settings.
 * Native failures come back as a zero byte, with the message read from a shared buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    // ========================================================================================
    // Probability that x is in the distribution
    // ========================================================================================
    public class LantarioLogTriangleProb10 : ICustomFunction
    {
        /// <summary>
        /// Number of required arguments: x, min, mode and max. It is also the index of the optional
        /// cumulative flag and the offset passed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 4;

        // Function parameters (can also be created higher to avoid reallocation).
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[]
        {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        };

        /// <summary>
        /// Optional inputs are arrays so each can be null when absent, and a scalar like the
        /// cumulative flag travels as a one-element array. The caller treats a zero return as
        /// failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogTriangleProb10_Core(out double rc, double[] x, int x_count, double min, double mode, double max, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        /// <summary>
        /// Static, so every instance of this class shares this one buffer across all calls.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioLogTriangleProb10";

        public LantarioLogTriangleProb10() { }
        public string Name { get { return functionName; } }

        // IFunction implementation.
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distrExt = null;
            double[] p_x; int n_x;
            // p_x receives the x values and n_x their count, which the native call gets as
            // x_count.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out p_x, out n_x))
                return "Error: x is not valid";

            double min = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref min))
                return "Error: min is not valid";
            double mode = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref mode))
                return "Error: mode is not valid";
            double max = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref max))
                return "Error: max is not valid";

            bool cumulative = false;
            // Example: with five arguments, parameters.Count is 5 > 4, so the flag is read from
            // index 4. Extended parameters need Count of at least 6, and the declared list allows
            // 7 at most.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    distrExt = new CDistrExtendedParams(parameters, BaseParametersCount);
                    if (!distrExt.ReflectDistribBounds())
                        return distrExt.Error;
                }
            }

            // true is sent as {1} and false as {0}, so the native call always gets a flag, even
            // when the caller omitted it.
            int[] p_cumul = new int[] { cumulative ? 1 : 0 };
            byte ret = 0;
            double ret_val = 0.0;
            if (distrExt == null)
            {
                ret = LantarioLogTriangleProb10_Core(out ret_val, p_x, n_x, min, mode, max, pCumulative: p_cumul, error_bufer: error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise that slot
                // receives null.
                ret = LantarioLogTriangleProb10_Core(out ret_val, p_x, n_x, min, mode, max, p_cumul, distrExt.pBoundsMode, distrExt.pMin, distrExt.pMax, distrExt.UseShiftValue ? distrExt.pShift : null, error_bufer: error_buffer);
                distrExt = null;
            }
            // On failure the text comes from error_buffer. A result exactly equal to the
            // EVALUATE_RET_ZERO_PROB sentinel is returned as Utils.szero instead of as a number.
            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            else if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }

    }
}
