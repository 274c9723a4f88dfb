/*
 * Exposes a volatile spreadsheet function that takes a min, a max, a values range and a weights
 * range, and gets its result from a native library. Evaluate reads min and max as numbers and
 * flattens both ranges into double arrays with their counts through CDigitsArray.InitArray. It
 * rejects the call when the two counts differ. Then, as in the other functions, it reads an
 * optional U, optionally builds extended bound and shift settings, and calls the scalar or array
 * native entry based on the output cell count. The flattened arrays and their counts go unchanged
 * to whichever entry is used.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    #region  LantarioRelative
    public class LantarioRelative : ICustomFunction
    {
        // The custom function description.
        string functionName = "LantarioRelative";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// U sits at index 4, after the four required arguments, and the extended arguments fill
        /// indices 5 to 8.
        /// </summary>
        public static int BaseParametersCount = 4;

        /// <summary>
        /// Parameters 2 and 3 are declared as Array so that whole ranges reach Evaluate; the rest
        /// are numeric.
        /// </summary>
        public LantarioRelative()
        {
            // Describe function parameters.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }
        /// <summary>
        /// The scalar native entry takes each array together with its element count, because the
        /// native side receives only the array contents.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioRelative_Core(out double rc,
                        double min,
                        double max,
                        double[] values,
                        int values_count,
                        double[] weights,
                        int weights_count,
                        ref double U,
                        int[] pBoundsMode = null,
                        double[] pMin = null,
                        double[] pMax = null,
                        double[] pShiftValue = null,
                        int idTwister = -1,
                        byte[] error_bufer = null);

        /// <summary>
        /// The array entry takes the same inputs as the scalar entry and fills rc_len results.
        /// Evaluate passes the weights array and its count in the probabilities slots.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioRelativeArray_Core(double[] rc,
                        int rc_len,
                        double min,
                        double max,
                        double[] values,
                        int values_count,
                        double[] probabilities,
                        int probabilities_count,
                        ref double U,
                        int[] pBoundsMode = null,
                        double[] pMin = null,
                        double[] pMax = null,
                        double[] pShiftValue = null,
                        int idTwister = -1,
                        byte[] error_bufer = null);

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Numeric; } }
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// All calls to this class share this static buffer for native error text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtParams = null;
            double min = 0.0;
            if (Utils.coerce_to_double(parameters[0], ref min) == false)
                return "Error: min is not valid";

            double max = 0.0;
            if (Utils.coerce_to_double(parameters[1], ref max) == false)
                return "Error: max is not valid";

            double[] values;
            int values_count;
            // InitArray turns the values argument into a double array and reports its count. A
            // false result ends evaluation with an error string.
            if (CDigitsArray.InitArray(parameters[2], out values, out values_count, false) == false)
            {
                return "Error: values is not valid";
            }

            double[] weights;
            int weights_count;
            if (CDigitsArray.InitArray(parameters[3], out weights, out weights_count, false) == false)
            {
                return "Error: weights is not valid";
            }

            // The pairs must line up one to one. For example, three values with two weights return
            // this error before any native call is made.
            if (values_count != weights_count)
                return "Error: Values and weights arrays must be same size";

            // -1 is sent as U when the U argument is missing or blank.
            double U = -1;
            // U is read only when Count is at least 5. With just the four required arguments,
            // Count is 4 and U stays -1.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (Utils.coerce_to_double(parameters[BaseParametersCount], ref U) == false)
                        return "Error: U is not valid";
                }
                // Extended settings need Count of 6 or more, which means something follows U.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Extended Parameters
                    pExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pExtParams.ReflectDistribBounds())
                        return pExtParams.Error;

                    // A static value allowed under a fixed twister is returned at once, and the
                    // native entries are skipped.
                    if (pExtParams.IsAllowedFixedTwister())
                        if (pExtParams.IsStaticValue())
                            return pExtParams.GetStaticValue();

                }
            }

            int rows = 1, cols = 1;
            // The host's output shape decides between one scalar result and an array of rows by
            // cols.
            int cells_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte status = 0;

            if (cells_count == 1)
            {
                double rc = 0.0;
                if (pExtParams == null)
                    status = LantarioRelative_Core(out rc, min, max, values, values_count, weights, weights_count, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    // In this call the bounds, minimums and maximums always come from pExtParams,
                    // while the shift is passed only when UseShiftValue is set.
                    status = LantarioRelative_Core(out rc, min, max, values, values_count, weights, weights_count, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, (pExtParams.UseShiftValue)? pExtParams.pShift : null, -1, error_buffer);
                    pExtParams = null;
                }

                if (status == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // These checks map the double range extremes and true infinities to the library's
                // infinity markers.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;
            }
            else
            {    // Array Functions
                // The result array is named rcArr so that it does not clash with the values input
                // array, which is still passed in this call.
                double[] rcArr = new double[cells_count];
                if (pExtParams == null)
                    status = LantarioRelativeArray_Core(rcArr, cells_count, min, max, values, values_count, weights, weights_count, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    status = LantarioRelativeArray_Core(rcArr, cells_count, min, max, values, values_count, weights, weights_count, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, (pExtParams.UseShiftValue) ? pExtParams.pShift : null, -1, error_buffer);
                    pExtParams = null;
                }

                if (status == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Results are copied row by row: for a 3 by 1 range, rcArr[0], rcArr[1] and
                // rcArr[2] go down the single column.
                CellValue[,] cellValues = new CellValue[rows, cols];
                int arr_idx = 0;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                        cellValues[i, j] = Utils.return_distrib_value(rcArr[arr_idx++]);
                }
                return cellValues;
            }
        }

    }

    #endregion LantarioRelative
}
