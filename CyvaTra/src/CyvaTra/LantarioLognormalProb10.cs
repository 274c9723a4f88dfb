/*
 * Exposes a spreadsheet function over an x range with mu and sigma. It turns cell values into
 * native types and lets an external library routine compute the value. Each required argument is
 * checked in order, returning a text error at the first one that fails. An optional cumulative
 * flag comes next. Anything beyond it is handed to CDistrExtendedParams, which supplies bound
 * mode, limits and an optional shift. Errors from the native side are read back from a shared
 * static buffer.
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
    public class LantarioLognormalProb10 : ICustomFunction
    {
        /// <summary>
        /// Three required arguments: x, mu and sigma. Index 3 therefore holds the optional
        /// cumulative flag.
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
        /// Optional values go through arrays so null can mean "not given". The single return byte
        /// is zero when the native call fails.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalProb10_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        /// <summary>
        /// Shared by all instances of this class because it is static, and overwritten on each
        /// failing call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioLognormalProb10";

        public LantarioLognormalProb10() { }
        public string Name { get { return functionName; } }

        // IFunction implementation.
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distrExt = null;
            double[] p_x; int n_x;
            // A failed conversion of x stops evaluation, so mu and sigma are never read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out p_x, out n_x))
                return "Error: x is not valid";

            double mu = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref mu))
                return "Error: mu is not valid";
            double sigma = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref sigma))
                return "Error: sigma is not valid";

            bool cumulative = false;
            // Example: with x, mu, sigma and FALSE, Count is 4, so the flag is read and cumulative
            // stays false. A fifth or sixth argument makes Count > 4, and CDistrExtendedParams is
            // then built.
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

            // A one-element array carries the flag, with 1 for cumulative and 0 otherwise.
            int[] p_cumul = new int[] { cumulative ? 1 : 0 };
            byte ret = 0;
            double ret_val = 0.0;
            if (distrExt == null)
            {
                // With no extended parameters, the bound mode, min, max and shift pointers keep
                // their null defaults.
                ret = LantarioLognormalProb10_Core(out ret_val, p_x, n_x, mu, sigma, pCumulative: p_cumul, error_bufer: error_buffer);
            }
            else
            {
                ret = LantarioLognormalProb10_Core(out ret_val, p_x, n_x, mu, sigma, p_cumul, distrExt.pBoundsMode, distrExt.pMin, distrExt.pMax, distrExt.UseShiftValue ? distrExt.pShift : null, error_bufer: error_buffer);
                distrExt = null;
            }
            // A zero byte returns the error text from error_buffer. A value equal to
            // EVALUATE_RET_ZERO_PROB is mapped to Utils.szero, and anything else is returned as a
            // number.
            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            else if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }

    }
}
