/*
 * Exposes a spreadsheet function that takes an x range and a single parameter a, and lets a
 * routine in an external native library produce the result. Arguments are converted in order, and
 * the first invalid one returns a text error. An optional cumulative flag may follow. Further
 * arguments become bound and shift arrays via CDistrExtendedParams. The native byte result decides
 * whether the numeric value or the buffered error message is returned.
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
    public class LantarioMaxwellProb10 : ICustomFunction
    {
        /// <summary>
        /// Only x and a are required, so the cumulative flag sits at index 2.
        /// </summary>
        public static int BaseParametersCount = 2;

        // Function parameters (can also be created higher to avoid reallocation).
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[]
        {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        };

        /// <summary>
        /// The byte result is zero on failure. Optional pointers are nullable arrays so any that
        /// are absent can be passed as null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMaxwellProb10_Core(out double rc, double[] x, int x_count, double a, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);
        /// <summary>
        /// Static buffer shared by all instances of this class and reused for every native call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioMaxwellProb10";

        public LantarioMaxwellProb10() { }
        public string Name { get { return functionName; } }

        // IFunction implementation.
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distrExt = null;
            double[] p_x; int n_x;
            // p_x gets the x values and n_x their count for the x_count argument.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out p_x, out n_x))
                return "Error: x is not valid";

            double a = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";

            bool cumulative = false;
            // Example: three arguments give Count 3 > 2, so the flag is read from index 2. Four or
            // five arguments (Count > 3) also build extended parameters, and five is the declared
            // maximum.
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

            // The flag is always sent, as {1} when true and {0} when false or omitted.
            int[] p_cumul = new int[] { cumulative ? 1 : 0 };
            byte ret = 0;
            double ret_val = 0.0;
            if (distrExt == null)
            {
                ret = LantarioMaxwellProb10_Core(out ret_val, p_x, n_x, a, pCumulative: p_cumul, error_bufer: error_buffer);
            }
            else
            {
                // Shift is forwarded only when UseShiftValue is set; otherwise that slot receives
                // null.
                ret = LantarioMaxwellProb10_Core(out ret_val, p_x, n_x, a, p_cumul, distrExt.pBoundsMode, distrExt.pMin, distrExt.pMax, distrExt.UseShiftValue ? distrExt.pShift : null, error_bufer: error_buffer);
                distrExt = null;
            }
            // Failure returns the message stored in error_buffer. A result exactly equal to
            // EVALUATE_RET_ZERO_PROB is returned as Utils.szero instead of the number.
            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            else if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }

    }
}
