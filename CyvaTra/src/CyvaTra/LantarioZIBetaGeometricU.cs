/*
 * Computes spreadsheet values by passing alpha, beta, pi, an optional U and optional extended
 * parameters to the native LantarioZIBetaGeometric_Core routines. Evaluate validates the three
 * distribution arguments, then U. If further arguments follow, it builds a CDistrExtendedParams
 * that may return an error or a static value before any native call. Utils.GetOutputCellsCount
 * then decides between a scalar call that returns one number and an array call whose flat result
 * is copied row by row into a grid. Both native routines return 0 on failure, and the error text
 * is read from a static byte buffer that every call shares.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioZIBetaGeometricU : ICustomFunction
    {

        /// <summary>
        /// Because it is static, one buffer serves every instance and call; its contents are read
        /// through Utils.ReturnErrorStr only when a native routine returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Single-value native routine: the result arrives through rc and a 0 return means failure.
        /// Without extended parameters the optional arrays go as null, and idTwister is always -1
        /// here.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaGeometric_Core(out double rc, double alpha, double beta, double pi, ref double U,
            int[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Same arguments as LantarioZIBetaGeometric_Core, except that it fills the
        /// caller-allocated rc with rc_len values, one per output cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaGeometricArray_Core(double[] rc, int rc_len, double alpha, double beta, double pi, ref double U,
            int[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        public LantarioZIBetaGeometricU()
        {
            // There are eight slots: alpha, beta, pi and U are required, then four optional
            // extended arguments. ConvertEmptyValueToZero = false keeps a blank argument from
            // arriving as 0.
            functionParameters = [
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
        /// An array return type lets the formula fill a multi-cell range; a single cell still gets
        /// a plain number.
        /// </summary>
        ParameterType IFunction.ReturnType => ParameterType.Array;

        /// <summary>
        /// Because the function is not volatile, it recalculates only when its inputs change.
        /// </summary>
        bool IFunction.Volatile => false;
        /// <summary>
        /// Position of U: alpha, beta and pi occupy indexes 0 to 2, so U is at 3 and later
        /// arguments are given to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;
        private string functionName = "LantarioZIBetaGeometricU";
        /// <summary>
        /// Each distribution argument is coerced in turn, and the first failure returns its error
        /// string before U or any extended argument is looked at.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: alpha is not valid";
            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta)) return "Error: beta is not valid";
            Double pi = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pi)) return "Error: pi is not valid";

            // Passed to the native routine as -1 when U is omitted or blank.
            Double U = -1;
            CDistrExtendedParams? extendedParams = null;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }
                // Extended parameters are created only if at least one argument follows U. A
                // failing ReflectDistribBounds returns its Error, and an allowed fixed twister
                // with a static value returns that value without native work.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParams.ReflectDistribBounds()) return extendedParams.Error!;

                    if (extendedParams.IsAllowedFixedTwister() && extendedParams.IsStaticValue()) return extendedParams.GetStaticValue()!;
                }
            }
            int RowCount = 1, ColumnCount = 1;
            // Fills RowCount and ColumnCount from the calling range; outputCellsCount decides
            // which native routine runs.
            int outputCellsCount = Utils.GetOutputCellsCount(out RowCount, out ColumnCount, ref context);

            byte bres = 0;

            if (outputCellsCount == 1)
            {
                Double rc = 0;
                if (extendedParams == null)
                    bres = LantarioZIBetaGeometric_Core(out rc, alpha, beta, pi, ref U, null, null,
                        null, null, -1, error_buffer);
                else
                {
                    // The shift array is forwarded only when UseShiftValue is true; otherwise null
                    // goes in its place.
                    bres = LantarioZIBetaGeometric_Core(out rc, alpha, beta, pi, ref U, extendedParams.pBoundsMode, extendedParams.pMin,
                        extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                    extendedParams = null;
                }
                if (bres == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Extreme results become Utils constants: Double.MaxValue becomes
                    // INFINITE_POSITIVE, Double.MinValue becomes INFINITE_NEGATIVE, and any other
                    // infinity becomes INFINITE_ALL.
                    if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                    if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                    if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    return rc;
                }
            }
            else
            {
                // One slot per output cell; its length is also handed to the native routine as
                // rc_len.
                Double[] rc = new Double[outputCellsCount];
                if (extendedParams == null)
                    bres = LantarioZIBetaGeometricArray_Core(rc, outputCellsCount, alpha, beta, pi, ref U, null, null,
                        null, null, -1, error_buffer);
                else
                {
                    bres = LantarioZIBetaGeometricArray_Core(rc, outputCellsCount, alpha, beta, pi, ref U, extendedParams.pBoundsMode, 
                        extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                    extendedParams = null;
                }
                if (bres == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The copy runs in row-major order, so for a 2×2 range arr[1,0] takes rc[2].
                    // The loop relies on RowCount × ColumnCount not exceeding outputCellsCount.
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
        /// Returns the same name whatever the culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
