/*
 * Exposes a spreadsheet function, LantarioZIGeometric, taking p and pi, an optional U and optional
 * bound and shift arguments, and returns either one sample or a block of samples drawn by
 * ModelRisk_CoreForLIB.dll. Evaluate coerces the arguments, may hand the trailing ones to
 * CDistrExtendedParams and return its static value early, then uses the output cell count from
 * Utils to pick the scalar or the array native function. Failures come back as a 0 return code,
 * with the text in a static error buffer shared by all calls of this class.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioZIGeometric : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // Название функции в ModelRisk_CoreForLIB.dll:
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZIGeometric_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIGeometric_Core(
            out double rc, double p, double pi, ref double U,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array variant: a single native call fills rc_len values into rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZIGeometricArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIGeometricArray_Core(
            double[] rc, int rc_len, double p, double pi, ref double U, 
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, 
            int idTwister = -1, byte[] error_bufer = null);

        //-------------------------------------------------------------------------------------

        private string functionName = "LantarioZIGeometric"; // Название функции при вызове ее из формул Excel
        /// <summary>
        /// Returned as-is by IFunction.Parameters; its order defines the argument indexes used in
        /// Evaluate.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters; // Аргументы пользовательской функции
        /// <summary>
        /// Two required arguments, so U sits at index 2 and the bound and shift arguments start
        /// after it; Evaluate and CDistrExtendedParams both depend on this value.
        /// </summary>
        public static int BaseParametersCount = 2; // p, pi

        public LantarioZIGeometric()
        {
            // Two required scalars are followed by five optional ones; keeping blanks as missing
            // rather than zero lets Evaluate skip an empty U.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // 0 - p
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // 1 - pi
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // 2 - U
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // 3 - left_bound
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // 4 - left_shift
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // 5 - right_bound
                new DevExpress.Spreadsheet.Functions.ParameterInfo(
                    DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  // 6 - right_shift
            };
        }

        //-------------------------------------------------------------------------------------
        /*    Realisation of interface IFunction    */

        public string Name { get { return this.functionName; } }
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return functionParameters; } }
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType { get { return DevExpress.Spreadsheet.Functions.ParameterType.Scalar; } }
        /// <summary>
        /// Volatile forces recomputation on every recalculation, so each recalculation samples
        /// again.
        /// </summary>
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            CDistrExtendedParams DistribExParams = null;
            // p
            double p = 0;
            // Evaluation stops at the first required argument that cannot be coerced, returning an
            // error string that names it.
            if (!Utils.coerce_to_double(parameters[0], ref p))
                return "Error: p is not valid";
            // pi
            double pi = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pi))
                return "Error: pi is not valid";
            // Sent to the native call when U is absent; it is passed by ref, but Evaluate does not
            // read it afterwards.
            double U = -1;
            // Дополнительные параметры:
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Trailing arguments are parsed only when the call has 4 or more arguments (Count
                // > 3); with exactly 3, only U is read.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Параметры распределений
                    DistribExParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result from ReflectDistribBounds turns the cell into the Error text
                    // without calling native code.
                    if (!DistribExParams.ReflectDistribBounds())
                        return DistribExParams.Error;
                    
                    // With both conditions true, the static value is the result and no sampling
                    // happens.
                    if (DistribExParams.IsAllowedFixedTwister())
                        if (DistribExParams.IsStaticValue())
                            return DistribExParams.GetStaticValue();
                }
            }
            //-------------------------------------------------------
            // Выделяем память для сходного массива U:

            int n_cols, n_rows;
            // n_rows and n_cols come from the evaluation context; a len of 1 takes the scalar
            // branch.
            int len = Utils.GetOutputCellsCount(out n_rows, out n_cols, ref context);

            //-------------------------------------------------------
            // Формируем массив возвращаемых значений:
            byte err = 0;
            if (len == 1)
            {
                double rc = 0;
                if (DistribExParams == null)
                {
                    // With no extended parameters the bound arrays go as null, and idTwister is
                    // always -1.
                    err = LantarioZIGeometric_Core(out rc, p, pi, ref U,
                        null, null, null, null,
                        -1, error_buffer);
                }
                else
                {
                    // pShiftValue is null unless UseShiftValue is set; the bounds arrays are sent
                    // either way.
                    err = LantarioZIGeometric_Core(out rc, p, pi, ref U,
                        DistribExParams.pBoundsMode, DistribExParams.pMin, DistribExParams.pMax, DistribExParams.UseShiftValue ? DistribExParams.pShift : null,
                        -1, error_buffer);
                    DistribExParams = null;
                }
                // A return of 0 means failure; the cell then shows the text read from
                // error_buffer.
                if (err == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Double.MaxValue and Double.MinValue are treated as signed infinity markers;
                // other values that is_infinity accepts map to INFINITE_ALL.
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
                // Sized to the cell count and filled entirely by the native array call.
                double[] output = new double[len];

                if (DistribExParams == null)
                {
                    err = LantarioZIGeometricArray_Core(output, len, p, pi, ref U,
                        null, null, null, null,
                        -1, error_buffer);
                }
                else
                {
                    err = LantarioZIGeometricArray_Core(output, len, p, pi, ref U,
                        DistribExParams.pBoundsMode, DistribExParams.pMin, DistribExParams.pMax, DistribExParams.UseShiftValue ? DistribExParams.pShift : null,
                        -1, error_buffer);
                    DistribExParams = null;
                }
                if (err == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                DevExpress.Spreadsheet.CellValue[,] final_res = new DevExpress.Spreadsheet.CellValue[n_rows, n_cols];

                // Fills final_res in row-major order: for 3 rows and 1 column, output[2] goes to
                // final_res[2, 0]. len must cover n_rows × n_cols entries.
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
        /// The name is culture-independent.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }

        /*    data member declaration    */
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
