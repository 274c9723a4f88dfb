/*
 * Wraps the native Prob10 calculation as a non-volatile spreadsheet function that returns one
 * number. Evaluate reads x, the probabilities array, the N array, a required Base, an optional K
 * and an optional cumulative flag, in that order, and returns an error text at the first argument
 * that fails. A single native call then writes one double. A zero byte return makes the text in
 * the static error buffer the result, and a result equal to the zero-probability sentinel is shown
 * as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    /// <summary>
    /// Same as LantarioAggregateDePrilProb, but it calls the ...Prob10 entry point and maps the
    /// core's zero-probability sentinel to a text result.
    /// </summary>
    public class LantarioAggregateDePrilProb10 : ICustomFunction {

        /// <summary>
        /// Index of the cumulative flag and the start of the extended distribution arguments; the
        /// parameter table is sized as this plus three.
        /// </summary>
        public static int BaseParametersCount = 5;

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One buffer shared by all instances and calls, filled by the core on failure and read by
        /// ReturnErrorStr.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region Interop
        
        /// <summary>
        /// J is the probabilities count and M the column count of N, both long; pK may be null, and
        /// a zero return signals failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateDePrilProb10_Core", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, BestFitMapping = false)]
        public static extern byte LantarioAggregateDePrilProb10_Core(out double rc, double[] x, int x_count, double[] prob, double[] n, long J, long M, double Base, int[] pK, int[] pCumulative = null, byte[] error_bufer = null);

        #endregion

        public LantarioAggregateDePrilProb10() {
            // Slots 0 to 3 (x, probabilities, N, Base) are required and slots 4 to 7 optional;
            // none turns a blank cell into 0.
            functionParameters = new ParameterInfo[BaseParametersCount + 3];

            functionParameters[0] = new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false};
            functionParameters[1] = new ParameterInfo(ParameterType.ScalarOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false};
            functionParameters[2] = new ParameterInfo(ParameterType.ScalarOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false};

            functionParameters[3] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.None) { ConvertEmptyValueToZero = false};
            functionParameters[4] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[5] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[6] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[7] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
        }

        public string Name {
            get {
                return functionName;
            }
        }

        private string functionName = "LantarioAggregateDePrilProb10";

        #region ICustomFunction Members

        ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters {
            get {
                return functionParameters;
            }
        }

        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType {
            get {
                return ParameterType.Numeric;
            }
        }

        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile {
            get {
                return false;
            }
        }

        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            CDistrExtendedParams ddp = null;

            double[] x;
            int x_count;

            // x has to resolve to a one-dimensional array; its element count is passed separately
            // as x_count.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }

            double[] prob;
            int prob_count;

            if (!CDigitsArray.InitArray(parameters[1], out prob, out prob_count, false))
            {
                return "Error: {probabilities} array is not valid";
            }
            
            double[] n;
            int n_rows;
            int n_cols;
    		int n_count;

            // N may be a scalar or a range; its column count is the value the core receives as M.
            if (!CDigitsArray.InitArray(parameters[2], out n, out n_rows, out n_cols, out n_count, false))
            {
                return "Error: {N} array is not valid";
            }

            double base_par = 0;

            // Base is checked for absence first, then for a numeric value, so each case has its
            // own message.
            if (Utils.param_is_missing(parameters[3])) return "Error: Base is missing";
            if (!Utils.coerce_to_double(parameters[3], ref base_par)) return "Error: Base is not valid";

            int[] pK = null;

            // Index 4 exists only when Count is at least 5; if K is blank, pK stays null,
            // otherwise K = 2 gives pK = {2}.
            if (parameters.Count >= 5)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    int K = 0;

                    if (!Utils.coerce_to_int(parameters[4], ref K)) return "Error: \"K\" is not valid";

                    pK = new int[] { K };
                }
            }

            bool cummulative = false;

            // With five or fewer arguments this block is skipped and the flag is false.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cummulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built from the argument list at BaseParametersCount; a failed
                    // ReflectDistribBounds ends evaluation with its Error text.
                    ddp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ddp.ReflectDistribBounds()) return ddp.Error;
                }
            }

            // Encoded as a one-element int array, 1 for true and 0 for false.
            int[] pCumulative = new int[] { cummulative ? 1 : 0 };


            byte rc0 = 0;
            double rc = 0;


            // The same static error_buffer is passed on every call, so its content after a failure
            // reflects this call only until the next one.
            rc0 = LantarioAggregateDePrilProb10_Core(out rc, x, x_count, prob, n, prob_count, n_cols, base_par, pK, pCumulative, error_buffer);
            if (rc0 == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // A result equal to the zero-probability sentinel is shown as the szero text rather
            // than as the sentinel number; other values pass through.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;

            return rc;
        }

        string DevExpress.Spreadsheet.Functions.IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        #endregion
    }
}
