/*
 * Exposes a spreadsheet function, LantarioZIDelaporte, that checks four numeric arguments (alpha,
 * beta, lambda, pi), an optional U and optional bound and shift arguments, then calls
 * ModelRisk_CoreForLIB.dll for either one value or one value per output cell. Evaluate coerces the
 * arguments first. It may then build a CDistrExtendedParams from the trailing arguments and return
 * that object's static value early. Otherwise it asks Utils how many cells the formula fills and
 * uses that to choose the scalar or the array native entry point. Both native calls write error
 * text into one static buffer shared by every call of this class, and Utils.ReturnErrorStr reads
 * that buffer whenever a call returns 0.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioZIDelaporte : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // Название функции в ModelRisk_CoreForLIB.dll:
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZIDelaporte_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIDelaporte_Core(
            out double rc, double alpha, double beta, double lambda, double pi, ref double U,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// The array variant fills rc_len entries of rc in one native call; Evaluate passes its
        /// output buffer together with that buffer's length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZIDelaporteArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIDelaporteArray_Core(
            double[] rc, int rc_len, double alpha, double beta, double lambda, double pi, ref double U,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        //-------------------------------------------------------------------------------------

        private string functionName = "LantarioZIDelaporte"; // Название функции при вызове ее из формул Excel
        /// <summary>
        /// Built once in the constructor and returned unchanged through IFunction.Parameters, so
        /// its order fixes the positions that Evaluate reads by index.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters; // Аргументы пользовательской функции
        /// <summary>
        /// The number of required arguments; Evaluate uses it as the index of U (4) and as the
        /// offset handed to CDistrExtendedParams, so it must match the count of non-optional
        /// entries in functionParameters.
        /// </summary>
        public static int BaseParametersCount = 4; // alpha, beta, lambda, pi

        public LantarioZIDelaporte()
        {
            // Four required scalars come first, then five optional ones; ConvertEmptyValueToZero
            // is false on every entry, so a blank cell reaches Evaluate as missing rather than 0
            // and param_is_missing can tell an omitted U from U = 0.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // 0 - alpha
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // 1 - beta
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // 2 - lambda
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
        /// Volatile makes the spreadsheet recompute the function on every recalculation, so fresh
        /// values are drawn each time instead of cached results being reused.
        /// </summary>
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            CDistrExtendedParams DistribExParams = null;
            // alpha
            double alpha = 0;
            // The required arguments are coerced in order, and the first one that fails ends
            // evaluation with an error string naming it, before any native call is made.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            // beta
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";
            // lambda
            double lambda = 0;
            if (!Utils.coerce_to_double(parameters[2], ref lambda))
                return "Error: lambda is not valid";
            // pi
            double pi = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pi))
                return "Error: pi is not valid";
            // -1 is what the native call receives when U is omitted or blank; it is passed by ref,
            // so the native code may overwrite it, but Evaluate never reads it back.
            double U = -1;
            // Дополнительные параметры:
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    // Only a U that is present but not numeric is an error; a missing U keeps -1.
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extended parameters are built only when something follows U: a call with 6 or
                // more arguments (Count > 5) takes this branch, while a call with exactly 5 stops
                // after reading U.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Параметры распределений
                    DistribExParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // When ReflectDistribBounds returns false, the cell shows the object's Error
                    // text and no sampling is done.
                    if (!DistribExParams.ReflectDistribBounds())
                        return DistribExParams.Error;
                    
                    // When both checks pass, GetStaticValue is returned directly and neither
                    // native entry point is called.
                    if (DistribExParams.IsAllowedFixedTwister())
                        if (DistribExParams.IsStaticValue())
                            return DistribExParams.GetStaticValue();
                }
            }
            //-------------------------------------------------------
            // Выделяем память для сходного массива U:

            int n_cols, n_rows;
            // Fills n_rows and n_cols from the evaluation context and returns the number of cells
            // to produce; a value of 1 selects the scalar path, and any other value selects the
            // array path.
            int len = Utils.GetOutputCellsCount(out n_rows, out n_cols, ref context);

            //-------------------------------------------------------
            // Формируем массив возвращаемых значений:
            byte err = 0;
            if (len == 1)
            {
                double rc = 0;
                if (DistribExParams == null)
                {
                    // Without extended parameters all four bound arrays are passed as null;
                    // idTwister is -1 on every call in this method.
                    err = LantarioZIDelaporte_Core(out rc, alpha, beta, lambda, pi, ref U,
                        null, null, null, null,
                        -1, error_buffer);
                }
                else
                {
                    // Shift values are passed only when UseShiftValue is set; otherwise
                    // pShiftValue is null while the bounds arrays are still sent.
                    err = LantarioZIDelaporte_Core(out rc, alpha, beta, lambda, pi, ref U,
                        DistribExParams.pBoundsMode, DistribExParams.pMin, DistribExParams.pMax, DistribExParams.UseShiftValue ? DistribExParams.pShift : null,
                        -1, error_buffer);
                    DistribExParams = null;
                }
                // The native functions report failure with 0, so a zero return yields the message
                // left in error_buffer instead of rc.
                if (err == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // The exact sentinels Double.MaxValue and Double.MinValue become Utils' positive
                // and negative infinity values; any other result that is_infinity accepts becomes
                // INFINITE_ALL.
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
                // One slot per output cell; the native array call receives this buffer together
                // with len.
                double[] output = new double[len];

                if (DistribExParams == null)
                {
                    err = LantarioZIDelaporteArray_Core(output, len, alpha, beta, lambda, pi, ref U,
                        null, null, null, null,
                        -1, error_buffer);
                }
                else
                {
                    err = LantarioZIDelaporteArray_Core(output, len, alpha, beta, lambda, pi, ref U,
                        DistribExParams.pBoundsMode, DistribExParams.pMin, DistribExParams.pMax, DistribExParams.UseShiftValue ? DistribExParams.pShift : null,
                        -1, error_buffer);
                    DistribExParams = null;
                }
                if (err == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                DevExpress.Spreadsheet.CellValue[,] final_res = new DevExpress.Spreadsheet.CellValue[n_rows, n_cols];

                // Copies output row by row, with k advancing across a row before moving down: for
                // 2 rows and 3 columns, output[4] lands in final_res[1, 1]. The loops read n_rows
                // × n_cols entries, which must not exceed len.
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
        /// Returns the same fixed name for every culture, so formulas use LantarioZIDelaporte
        /// regardless of locale.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }

        /*    data member declaration    */
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
