/*
 * Computes spreadsheet values by passing alpha, beta, an optional U and optional extended
 * parameters to the native LantarioWeibull_Core routines. Evaluate first coerces the arguments. It
 * may then build a CDistrExtendedParams, which can return its own static value or an error before
 * any native call. Utils.GetOutputCellsCount sizes the calling range: one cell goes through the
 * scalar routine and returns a number, while a larger range goes through the array routine and
 * returns a grid filled row by row. Both native routines signal failure by returning 0 and leave
 * the message in a shared byte buffer, which Utils turns into the returned string.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioWeibullU : ICustomFunction
    {

        /// <summary>
        /// Static, so every instance and every call share this one buffer; Utils.ReturnErrorStr
        /// reads it only after a native call has returned 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar entry point: the result comes back through rc and the byte return is 0 on
        /// failure. Without extended parameters the four optional arrays are null, and this class
        /// always passes -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibull_Core(out double rc, double alpha, double beta, ref double U,
            int[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Takes the same distribution arguments as LantarioWeibull_Core but fills the
        /// caller-allocated rc with rc_len values, one per output cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullArray_Core(double[] rc, int rc_len, double alpha, double beta, ref double U,
            int[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        public LantarioWeibullU()
        {
            // There are seven slots: alpha, beta and U, then four optional extended arguments.
            // ConvertEmptyValueToZero = false keeps a blank argument from arriving as 0.
            functionParameters = [
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            ];
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        /// <summary>
        /// An array return type lets the formula spill over a multi-cell range; a single-cell call
        /// still returns a plain number.
        /// </summary>
        ParameterType IFunction.ReturnType => ParameterType.Array;

        /// <summary>
        /// Because the function is not volatile, the engine recalculates it only when its inputs
        /// change, not on every recalculation.
        /// </summary>
        bool IFunction.Volatile => false;
        /// <summary>
        /// Position of U in the argument list: alpha and beta sit at 0 and 1, so U is read from
        /// index 2 and everything after it is handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;
        private string functionName = "LantarioWeibullU";
        /// <summary>
        /// Validation stops at the first argument that cannot be coerced and returns its error
        /// string, checking alpha, then beta, then U.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: alpha is not valid";
            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta)) return "Error: beta is not valid";
            // When U is omitted or blank, the native call receives -1.
            Double U = -1;
            CDistrExtendedParams? extendedParams = null;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }
                // Extended parameters are built only when at least one argument follows U. If
                // ReflectDistribBounds fails, its Error is returned. A static value allowed under
                // a fixed twister is returned without touching native code.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParams.ReflectDistribBounds()) return extendedParams.Error!;

                    if (extendedParams.IsAllowedFixedTwister() && extendedParams.IsStaticValue()) return extendedParams.GetStaticValue()!;
                }
            }
            int RowCount = 1, ColumnCount = 1;
            // Fills RowCount and ColumnCount from the calling range; outputCellsCount then chooses
            // between the scalar path and the array path.
            int outputCellsCount = Utils.GetOutputCellsCount(out RowCount, out ColumnCount, ref context);

            byte bres = 0;

            if (outputCellsCount == 1)
            {
                Double rc = 0;
                if (extendedParams == null)
                    bres = LantarioWeibull_Core(out rc, alpha, beta, ref U, null, null,
                        null, null, -1, error_buffer);
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise the
                    // native side receives null in that slot.
                    bres = LantarioWeibull_Core(out rc, alpha, beta, ref U, extendedParams.pBoundsMode, extendedParams.pMin,
                        extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                    extendedParams = null;
                }
                if (bres == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Extreme results map to Utils constants: Double.MaxValue becomes
                    // INFINITE_POSITIVE, Double.MinValue becomes INFINITE_NEGATIVE, and any
                    // remaining infinity becomes INFINITE_ALL.
                    if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                    if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                    if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    return rc;
                }
            }
            else
            {
                Double[] rc = new Double[outputCellsCount];
                if (extendedParams == null)
                    bres = LantarioWeibullArray_Core(rc, outputCellsCount, alpha, beta, ref U, null, null,
                        null, null, -1, error_buffer);
                else
                {
                    bres = LantarioWeibullArray_Core(rc, outputCellsCount, alpha, beta, ref U, extendedParams.pBoundsMode,
                        extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                    extendedParams = null;
                }
                if (bres == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Values are copied in row-major order. For example, in a 2×3 range k runs
                    // from 0 to 5 and arr[1,0] takes rc[3]. RowCount × ColumnCount must not exceed
                    // outputCellsCount, which is the length of rc.
                    CellValue[,] arr = new CellValue[RowCount, ColumnCount];
                    int k = 0;
                    for (int i = 0; i < RowCount; i++)
                    {
                        for (int j = 0; j < ColumnCount; j++) arr[i, j] = Utils.return_distrib_value(rc[k++]);
                    }
                    return arr;
                }
            }
        }

        /// <summary>
        /// The culture is ignored, so every locale sees the same function name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
