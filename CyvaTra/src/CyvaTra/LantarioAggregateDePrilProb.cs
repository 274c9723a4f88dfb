/*
 * Wraps a native probability calculation as a non-volatile spreadsheet function that returns one
 * number. Evaluate turns the cell arguments into an x array, a probabilities array, an N array, a
 * required Base, an optional K and an optional cumulative flag, stopping with an error text at the
 * first argument that fails. It then makes a single call into the native core, which writes one
 * double. A zero byte return means the core failed, and the message it left in the static error
 * buffer becomes the cell result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    public class LantarioAggregateDePrilProb : ICustomFunction {

        /// <summary>
        /// Offset of the cumulative flag in the argument list; the extended distribution arguments
        /// are also read from this index on, and the parameter table holds this plus three, eight
        /// slots.
        /// </summary>
        public static int BaseParametersCount = 5;

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static, so one buffer is shared by every instance and call: the core writes its error
        /// text here and ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region Interop
        
        /// <summary>
        /// J receives the length of the probabilities array and M the column count of N; pK and
        /// pCumulative are one-element arrays, and pK is null when K is omitted.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateDePrilProb_Core", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, BestFitMapping = false)]
        public static extern byte LantarioAggregateDePrilProb_Core(out double rc, double[] x, int x_count, double[] prob, double[] n, long J, long M, double Base, int[] pK, int[] pCumulative = null, byte[] error_bufer = null);

        #endregion

        public LantarioAggregateDePrilProb() {
            // Slots 0 to 3 (x, probabilities, N, Base) are required and 4 to 7 optional;
            // ConvertEmptyValueToZero is false on all of them, so a blank cell is not turned into
            // 0.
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

        private string functionName = "LantarioAggregateDePrilProb";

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

            // x must be one-dimensional, while probabilities and N may be a scalar or an array.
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

            // Of the shape values returned for N, only n_cols reaches the core, as M.
            if (!CDigitsArray.InitArray(parameters[2], out n, out n_rows, out n_cols, out n_count, false))
            {
                return "Error: {N} array is not valid";
            }

            double base_par = 0;

            // A missing Base and a non-numeric Base give different error texts.
            if (Utils.param_is_missing(parameters[3])) return "Error: Base is missing";
            if (!Utils.coerce_to_double(parameters[3], ref base_par)) return "Error: Base is not valid";

            int[] pK = null;

            // Count of 5 or more means index 4 exists; K given as 3 yields pK = {3}, and a blank K
            // leaves pK null.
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

            // Needs six or more arguments; with fewer, cumulative stays false.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cummulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // The helper starts at the same index as the cumulative flag; if its bounds
                    // check fails, its Error text is returned before any native call.
                    ddp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ddp.ReflectDistribBounds()) return ddp.Error;
                }
            }

            // The flag crosses as an int array: true gives {1}, false gives {0}.
            int[] pCumulative = new int[] { cummulative ? 1 : 0 };


            byte rc0 = 0;
            double rc = 0;


            rc0 = LantarioAggregateDePrilProb_Core(out rc, x, x_count, prob, n, prob_count, n_cols, base_par, pK, pCumulative, error_buffer);
            if (rc0 == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return rc;
        }

        string DevExpress.Spreadsheet.Functions.IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        #endregion
    }
}
