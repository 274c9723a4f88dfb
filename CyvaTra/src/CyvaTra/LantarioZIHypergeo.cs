/*
 * Exposes a spreadsheet function, LantarioZIHypergeo, that takes n, d, m and pi, an optional U and
 * optional bound and shift arguments, and fills one cell or a whole output range with values from
 * ModelRisk_CoreForLIB.dll. Evaluate validates the four required numbers in order and reads U if
 * given. It then either builds a CDistrExtendedParams from the remaining arguments, possibly
 * returning its static value, or goes on with no extended parameters. The number of output cells
 * reported by Utils decides between the scalar and the array native call, and both calls share a
 * static error buffer that is read when they return 0.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioZIHypergeo : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // Название функции в ModelRisk_CoreForLIB.dll:
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZIHypergeo_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIHypergeo_Core(
            out double rc, double n, double d, double m, double pi, ref double U, 
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, 
            int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Fills rc_len values of rc in one call; Evaluate uses it whenever the formula covers more
        /// than one cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZIHypergeoArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIHypergeoArray_Core(
            double[] rc, int rc_len, double n, double d, double m, double pi, ref double U,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        //-------------------------------------------------------------------------------------

        private string functionName = "LantarioZIHypergeo"; // Название функции при вызове ее из формул Excel
        /// <summary>
        /// Exposed through IFunction.Parameters; Evaluate reads arguments by the positions this
        /// array defines.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters; // Аргументы пользовательской функции
        /// <summary>
        /// Four required arguments: U is read at index 4, and the same value tells
        /// CDistrExtendedParams where the required arguments end.
        /// </summary>
        public static int BaseParametersCount = 4; // n, d, m, pi

        public LantarioZIHypergeo()
        {
            // Four required and five optional scalars; ConvertEmptyValueToZero = false keeps blank
            // cells distinguishable from 0, which the missing-U check in Evaluate relies on.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // 0 - n
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // 1 - d
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // 2 - m
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // 3 - pi
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // 4 - U
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // 5 - left_bound
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // 6 - left_shift
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // 7 - right_bound
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  // 8 - right_shift
            };
        }

        //-------------------------------------------------------------------------------------
        /*    Realisation of interface IFunction    */

        public string Name { get { return this.functionName; } }
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return functionParameters; } }
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType { get { return DevExpress.Spreadsheet.Functions.ParameterType.Scalar; } }
        /// <summary>
        /// Volatile means the spreadsheet reevaluates the function on each recalculation rather
        /// than keeping a cached result.
        /// </summary>
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            CDistrExtendedParams DistribExParams = null;
            // n
            double n = 0;
            // The first required argument that fails coercion decides the returned error string;
            // later arguments are not examined.
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";
            // d
            double d = 0;
            if (!Utils.coerce_to_double(parameters[1], ref d))
                return "Error: d is not valid";
            // m
            double m = 0;
            if (!Utils.coerce_to_double(parameters[2], ref m))
                return "Error: m is not valid";
            // pi
            double pi = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pi))
                return "Error: pi is not valid";
            // Passed to the native call when U is missing or blank; the ref result is not read
            // afterwards.
            double U = -1;
            // Дополнительные параметры:
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    // Only a U that is present but not numeric is rejected; an absent U keeps -1.
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Runs only when at least one bound or shift argument follows U, that is with 6 or
                // more arguments (Count > 5); with 5 arguments evaluation goes straight to the
                // output sizing.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Параметры распределений
                    DistribExParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failure here returns DistribExParams.Error as the result and skips all
                    // native calls.
                    if (!DistribExParams.ReflectDistribBounds())
                        return DistribExParams.Error;
                    
                    // Both checks must hold before GetStaticValue replaces sampling.
                    if (DistribExParams.IsAllowedFixedTwister())
                        if (DistribExParams.IsStaticValue())
                            return DistribExParams.GetStaticValue();
                }
            }
            //-------------------------------------------------------
            // Выделяем память для сходного массива U:

            int n_cols, n_rows;
            // Sets n_rows and n_cols for the output range; a len of 1 means a single cell and
            // selects the scalar branch.
            int len = Utils.GetOutputCellsCount(out n_rows, out n_cols, ref context);

            //-------------------------------------------------------
            // Формируем массив возвращаемых значений:
            byte err = 0;
            if (len == 1)
            {
                double rc = 0;
                if (DistribExParams == null)
                {
                    // Plain call: every bound array is null and idTwister is -1.
                    err = LantarioZIHypergeo_Core(out rc, n, d, m, pi, ref U,
                        null, null, null, null,
                        -1, error_buffer);
                }
                else
                {
                    // pShift is forwarded only when UseShiftValue is true; otherwise pShiftValue
                    // is null while pBoundsMode, pMin and pMax are still passed.
                    err = LantarioZIHypergeo_Core(out rc, n, d, m, pi, ref U,
                        DistribExParams.pBoundsMode, DistribExParams.pMin, DistribExParams.pMax, DistribExParams.UseShiftValue ? DistribExParams.pShift : null,
                        -1, error_buffer);
                    DistribExParams = null;
                }
                // Zero signals failure from the native side, and the cell gets the message stored
                // in error_buffer.
                if (err == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Exact Double.MaxValue and Double.MinValue results become Utils' positive and
                // negative infinity values; any other infinite value yields INFINITE_ALL.
                if (rc == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }
            else
            {
                // Holds len values written by the native array call.
                double[] output = new double[len];

                if (DistribExParams == null)
                {
                    err = LantarioZIHypergeoArray_Core(output, len, n, d, m, pi, ref U,
                        null, null, null, null,
                        -1, error_buffer);
                }
                else
                {
                    err = LantarioZIHypergeoArray_Core(output, len, n, d, m, pi, ref U,
                        DistribExParams.pBoundsMode, DistribExParams.pMin, DistribExParams.pMax, DistribExParams.UseShiftValue ? DistribExParams.pShift : null,
                        -1, error_buffer);
                    DistribExParams = null;
                }
                if (err == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                DevExpress.Spreadsheet.CellValue[,] final_res = new DevExpress.Spreadsheet.CellValue[n_rows, n_cols];

                // Row-major copy: with 2 rows and 2 columns, output[3] becomes final_res[1, 1].
                // The loops read n_rows × n_cols entries, so that product must not exceed len.
                int k = 0;
                for (int i = 0; i < n_rows; i++)
                {
                    for (int j = 0; j < n_cols; j++)
                        final_res[i, j] = Utils.return_distrib_value(output[k++]);
                }
                return final_res;
            }
        }

        /// <summary>
        /// Gives the same name for any culture.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }

        /*    data member declaration    */
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
