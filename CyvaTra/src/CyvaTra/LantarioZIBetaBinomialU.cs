/*
 * Computes spreadsheet values by sending n, alpha, beta, pi, an optional U and optional extended
 * parameters to the native LantarioZIBetaBinomial_Core routines. Evaluate coerces the four
 * distribution arguments in order and stops at the first bad one. It then reads U and, when more
 * arguments follow, builds a CDistrExtendedParams that can end the call early with an error or a
 * static value. The size of the calling range decides the path: one cell uses the scalar routine,
 * while a range uses the array routine and gets a grid filled row by row. A native return of 0
 * means failure, and the message is taken from a static byte buffer shared by all calls.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioZIBetaBinomialU : ICustomFunction
    {

        /// <summary>
        /// Shared by every instance and every call because it is static; Utils.ReturnErrorStr reads
        /// it only after a native call has returned 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar native routine: the value comes back through rc and the byte return is 0 on
        /// failure. Optional arrays are null when no extended parameters exist, and idTwister is
        /// always -1 from this class.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaBinomial_Core(out double rc, double n, double alpha, double beta, double pi, ref double U,
            int[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array variant of LantarioZIBetaBinomial_Core; it fills the caller-allocated rc with
        /// rc_len values, one per output cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaBinomialArray_Core(double[] rc, int rc_len, double n, double alpha, double beta, double pi, ref double U,
            int[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        public LantarioZIBetaBinomialU()
        {
            // There are nine slots: n, alpha, beta, pi and U are required, followed by four
            // optional extended arguments. ConvertEmptyValueToZero = false stops a blank argument
            // from arriving as 0.
            functionParameters = [
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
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
        /// An array return type allows the result to spill over several cells; a single-cell call
        /// still yields a plain number.
        /// </summary>
        ParameterType IFunction.ReturnType => ParameterType.Array;

        /// <summary>
        /// Because the function is not volatile, it recalculates only when its inputs change, not
        /// on every recalculation.
        /// </summary>
        bool IFunction.Volatile => false;
        /// <summary>
        /// Index of U: n, alpha, beta and pi fill positions 0 to 3, so U sits at 4 and any later
        /// argument belongs to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 4;
        private string functionName = "LantarioZIBetaBinomialU";
        /// <summary>
        /// Arguments are checked in the order n, alpha, beta, pi, then U, and the first one that
        /// cannot be coerced produces its error string.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            Double n = 0;
            if (!Utils.coerce_to_double(parameters[0], ref n)) return "Error: n is not valid";
            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";
            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";
            Double pi = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pi)) return "Error: pi is not valid";

            // Sent to the native routine as -1 whenever U is omitted or blank.
            Double U = -1;
            CDistrExtendedParams? extendedParams = null;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }
                // The extended block runs only when something follows U. A failed
                // ReflectDistribBounds returns Error, and a static value under an allowed fixed
                // twister short-circuits the native call.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParams.ReflectDistribBounds()) return extendedParams.Error!;

                    if (extendedParams.IsAllowedFixedTwister() && extendedParams.IsStaticValue()) return extendedParams.GetStaticValue()!;
                }
            }
            int RowCount = 1, ColumnCount = 1;
            // Sets RowCount and ColumnCount from the calling range; outputCellsCount then picks
            // the scalar or array branch.
            int outputCellsCount = Utils.GetOutputCellsCount(out RowCount, out ColumnCount, ref context);

            byte bres = 0;

            if (outputCellsCount == 1)
            {
                Double rc = 0;
                if (extendedParams == null)
                    bres = LantarioZIBetaBinomial_Core(out rc, n, alpha, beta, pi, ref U, null, null,
                        null, null, -1, error_buffer);
                else
                {
                    // The shift array is forwarded only when UseShiftValue is set; otherwise the
                    // native routine gets null for it.
                    bres = LantarioZIBetaBinomial_Core(out rc, n, alpha, beta, pi, ref U, extendedParams.pBoundsMode, extendedParams.pMin,
                        extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                    extendedParams = null;
                }
                if (bres == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Extremes are translated to Utils constants: Double.MaxValue to
                    // INFINITE_POSITIVE, Double.MinValue to INFINITE_NEGATIVE, and any other
                    // infinity to INFINITE_ALL.
                    if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                    if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                    if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    return rc;
                }
            }
            else
            {
                // Sized to outputCellsCount, which is the length passed to the native routine as
                // rc_len.
                Double[] rc = new Double[outputCellsCount];
                if (extendedParams == null)
                    bres = LantarioZIBetaBinomialArray_Core(rc, outputCellsCount, n, alpha, beta, pi, ref U, null, null,
                        null, null, -1, error_buffer);
                else
                {
                    bres = LantarioZIBetaBinomialArray_Core(rc, outputCellsCount, n, alpha, beta, pi, ref U, extendedParams.pBoundsMode,
                        extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                    extendedParams = null;
                }
                if (bres == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The flat rc is laid out row by row. For example, with 3 rows and 2 columns,
                    // arr[2,1] takes rc[5]. RowCount × ColumnCount must not exceed
                    // outputCellsCount, or rc[k++] would run past the end.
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
        /// The function name is the same for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
