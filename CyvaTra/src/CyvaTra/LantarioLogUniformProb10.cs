/*
 * Exposes a spreadsheet function whose arguments are x, min and max. It checks and converts them
 * here, then delegates the computation to a native library routine. Validation runs in argument
 * order and returns a text error at the first failure. An optional cumulative flag can follow, and
 * any further arguments become bound and shift settings through CDistrExtendedParams. The native
 * result is returned as a number unless the call failed or produced the zero-probability sentinel.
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
    public class LantarioLogUniformProb10 : ICustomFunction
    {
        /// <summary>
        /// Required argument count: x, min and max. Index 3, equal to this value, therefore holds
        /// the cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 3;

        // Function parameters (can also be created higher to avoid reallocation).
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[]
        {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        };

        /// <summary>
        /// Every optional pointer argument is an array that may be null. The byte result is zero on
        /// failure, and the message is then written into error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogUniformProb10_Core(out double rc, double[] x, int x_count, double min, double max, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        /// <summary>
        /// One static buffer is shared by all instances and reused on each evaluation.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioLogUniformProb10";

        public LantarioLogUniformProb10() { }
        public string Name { get { return functionName; } }

        // IFunction implementation.
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distrExt = null;
            double[] p_x; int n_x;
            // An invalid x range ends evaluation before any number is coerced.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out p_x, out n_x))
                return "Error: x is not valid";

            double min = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref min))
                return "Error: min is not valid";
            double max = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref max))
                return "Error: max is not valid";

            bool cumulative = false;
            // Example: with x, min, max and TRUE, Count is 4 > 3, so the flag comes from index 3.
            // Only five or six arguments (Count > 4) create extended parameters, because six are
            // declared.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    distrExt = new CDistrExtendedParams(parameters, BaseParametersCount);
                    // If the bounds check fails, its own Error text is returned and the native
                    // code is not called.
                    if (!distrExt.ReflectDistribBounds())
                        return distrExt.Error;
                }
            }

            int[] p_cumul = new int[] { cumulative ? 1 : 0 };
            byte ret = 0;
            double ret_val = 0.0;
            if (distrExt == null)
            {
                ret = LantarioLogUniformProb10_Core(out ret_val, p_x, n_x, min, max, pCumulative: p_cumul, error_bufer: error_buffer);
            }
            else
            {
                // The native call gets bound mode, min and max arrays from the extended object,
                // and shift only when UseShiftValue is true.
                ret = LantarioLogUniformProb10_Core(out ret_val, p_x, n_x, min, max, p_cumul, distrExt.pBoundsMode, distrExt.pMin, distrExt.pMax, distrExt.UseShiftValue ? distrExt.pShift : null, error_bufer: error_buffer);
                distrExt = null;
            }
            // A zero byte means failure, reported from error_buffer. A value matching
            // EVALUATE_RET_ZERO_PROB exactly is replaced by Utils.szero.
            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            else if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }

    }
}
