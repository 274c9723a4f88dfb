/*
 * Samples a combination of up to ten distribution arguments through a native core. The first
 * argument is coerced to a number and passed to the core as N after truncation to int. The
 * arguments that follow are read as distribution expressions until one is blank or numeric, and a
 * numeric one supplies the value passed as Timeout. The result fills one cell or the whole output
 * range, and failures return the text read from a static error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra {

    public class LantarioSumProduct : ICustomFunction {

        /// <summary>
        /// Distributions holds DistributionsCount expression strings, and rc receives rc_len
        /// samples. A zero return byte makes the caller read the message from error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSumProduct_LIBCore", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern Byte LantarioSumProduct_LIBCore(
            double[] rc, int rc_len,
            Int32 N,
            Int32 DistributionsCount,
            String[] Distributions,
            Double Timeout = 0.0,
            Int32 idTwister = -1,
            Byte[] error_bufer = null);

        /// <summary>
        /// Eleven numeric slots: the first argument, then up to ten distributions, or a number that
        /// ends the list.
        /// </summary>
        public LantarioSumProduct() {

            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Numeric, 0) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false}
            };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType {
            get { return ParameterType.Numeric; }
        }

        bool IFunction.Volatile {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            double timeout = 0.0;

            if (Utils.param_is_missing(parameters[0]))
                return "Error: n is missing";

            // The value lands in timeout but is passed as N through an int cast, which truncates
            // toward zero, so 10.7 becomes 10.
            if (!Utils.coerce_to_double(parameters[0], ref timeout))
                return "Error: n must be a value";

            int DistributionsCount = 0;
            double timeoutCheck = 0.0;
            // Has a fixed ten slots; slots past DistributionsCount stay null, and the whole array
            // is passed together with the count.
            String[] Distributions = new String[10];

            // Scans at most ten arguments after the first; when only the first argument is given,
            // parameters.Count - 1 is 0 and no distribution is read.
            var ParametersCount = Math.Min(10, parameters.Count - 1);
            for (int j = 0; j < ParametersCount; j++) {
                // A blank argument ends the list, and the distributions read before it are kept.
                if (Utils.param_is_missing(parameters[j + 1])) {
                    break; //no more distributions
                }
                // A numeric argument also ends the list; its value stays in timeoutCheck, which is
                // passed to the core as Timeout.
                if (Utils.coerce_to_double(parameters[j + 1], ref timeoutCheck)) {
                    break;
                }
                // Any other argument must yield expression text, which is written straight into
                // the next slot.
                if (!Utils.GetDistributionExpressionOnly(parameters[j + 1], out Distributions[j])) {
                    return "Error: Distribution object is not valid. Please refer to the help file for allowed options";
                }
                DistributionsCount++;
            }

            int rows = 1, cols = 1;
            // nCountCells sizes the result array; a count of 1 selects the scalar return below.
            var nCountCells = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte bCustomFn = 0;
            Double[] array_of_variates = new Double[nCountCells];

            bCustomFn = LantarioSumProduct_LIBCore(array_of_variates, nCountCells, (int)timeout, DistributionsCount, Distributions, timeoutCheck, -1, error_buffer);

            if (bCustomFn == 0) {
                return Utils.ReturnErrorStr(ref error_buffer);
            } else {
                // On a single cell, MaxValue, MinValue and other infinite values map to the same
                // sentinels as in the aggregate sampling function.
                if (nCountCells == 1)
                    if (array_of_variates[0] == Double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (array_of_variates[0] == Double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(array_of_variates[0]))
                        return Utils.INFINITE_ALL;
                    else
                        return array_of_variates[0];
                else {
                    // Row-major fill: k runs fastest, so with rows 2 and cols 2, element 2 goes to
                    // [1,0].
                    CellValue[,] distrib_values = new CellValue[rows, cols];
                    int nCell = 0;
                    for (int j = 0; j < rows; j++)
                        for (int k = 0; k < cols; k++)
                            distrib_values[j, k] = Utils.return_distrib_value(array_of_variates[nCell++]);
                    return distrib_values;
                }
            }
        }

        String IFunction.GetName(System.Globalization.CultureInfo culture) {
            return functionName;
        }

        /// <summary>
        /// Static, so every instance and every evaluation of this class shares one buffer for
        /// messages from failed native calls.
        /// </summary>
        private static byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        private String functionName = "LantarioSumProduct";
    }
}
