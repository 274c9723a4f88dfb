/*
 * Exposes a spreadsheet function that takes an x range plus mu and sigma and forwards them to a
 * native routine for the actual computation. Arguments are validated in order, and the first bad
 * one produces a text error instead of an exception. An optional cumulative flag may follow. More
 * arguments after it are gathered by CDistrExtendedParams into bound and shift arrays for the
 * native call. A failed call returns the message from a static error buffer.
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
    public class LantarioLognormalEProb10 : ICustomFunction
    {
        /// <summary>
        /// Two distribution arguments plus x make three. The same value also indexes the cumulative
        /// flag.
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
        /// Nullable arrays carry the optional inputs, so any that are absent are passed as null. A
        /// zero byte return signals failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalEProb10_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        /// <summary>
        /// Static: every instance of this class writes its native errors into this one shared
        /// buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioLognormalEProb10";

        public LantarioLognormalEProb10() { }
        public string Name { get { return functionName; } }

        // IFunction implementation.
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distrExt = null;
            double[] p_x; int n_x;
            // On success p_x holds the x values and n_x their count.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out p_x, out n_x))
                return "Error: x is not valid";

            double mu = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref mu))
                return "Error: mu is not valid";
            double sigma = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref sigma))
                return "Error: sigma is not valid";

            bool cumulative = false;
            // Example: four arguments give Count 4 > 3, so only the flag at index 3 is read. A
            // fifth or sixth argument also triggers extended parameters, and six is the declared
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

            // The flag is encoded as {1} or {0} and sent on every call.
            int[] p_cumul = new int[] { cumulative ? 1 : 0 };
            byte ret = 0;
            double ret_val = 0.0;
            if (distrExt == null)
            {
                // p_cumul is passed by position here, which fills the same pCumulative slot;
                // bounds and shift stay null.
                ret = LantarioLognormalEProb10_Core(out ret_val, p_x, n_x, mu, sigma, p_cumul, error_bufer: error_buffer);
            }
            else
            {
                ret = LantarioLognormalEProb10_Core(out ret_val, p_x, n_x, mu, sigma, p_cumul, distrExt.pBoundsMode, distrExt.pMin, distrExt.pMax, distrExt.UseShiftValue ? distrExt.pShift : null, error_bufer: error_buffer);
                distrExt = null;
            }
            // Failure returns the text held in error_buffer. An exact match with the
            // EVALUATE_RET_ZERO_PROB sentinel yields Utils.szero rather than the raw number.
            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            else if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
