/*
 * Computes values for a spreadsheet function through a native routine that takes three required
 * numbers (alpha, beta, pi), an optional U, and optional bounds, min, max and shift arguments.
 * Evaluate converts each argument to a double and, when arguments follow U, builds a
 * CDistrExtendedParams from them. It then calls the scalar or the array native entry point,
 * depending on how many cells the formula fills. Both entry points signal failure by returning 0
 * and writing text into the static error buffer, which is turned back into an error string. Scalar
 * results map the extreme double values to infinity markers, and array results are laid out row by
 * row.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioZIBetaGeometric : ICustomFunction
    {
        /// <summary>
        /// Position of the optional U argument and the offset handed to CDistrExtendedParams: with
        /// 3, U is parameters[3] and the extended arguments start at parameters[4].
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// One buffer shared by every instance and every call of this class, sized by
        /// Utils.ERROR_BUFFERS_SIZE; each native call receives it, and after a 0 return
        /// Utils.ReturnErrorStr reads the message back from it.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Filled once in the constructor; the order of entries fixes the argument positions that
        /// Evaluate reads by index.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar entry point: Evaluate treats a nonzero return as success and reads the value from
        /// rc; U goes by reference. Evaluate passes null for the four arrays when no extended
        /// arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaGeometric_Core(
            out double rc, 
            double alpha, 
            double beta, 
            double pi, 
            ref double U, 
            [In] int[] pBoundsMode = null, 
            [In] double[] pMin = null, 
            [In] double[] pMax = null, 
            [In] double[] pShiftValue = null, 
            int idTwister = -1, 
            [In] [Out] byte[] error_bufer = null);

        /// <summary>
        /// Array form: fills the caller-allocated rc with rc_len values in one call rather than one
        /// call per cell, with the same return and error-buffer convention as the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaGeometricArray_Core(
            [In][Out] double[] rc,
            int rc_len,
            double alpha,
            double beta, 
            double pi, 
            ref double U, 
            [In] int[] pBoundsMode = null, 
            [In] double[] pMin = null, 
            [In] double[] pMax = null, 
            [In] double[] pShiftValue = null, 
            int idTwister = -1, 
            [In] [Out] byte[] error_bufer = null);

        /// <summary>
        /// Both Name and GetName return this text.
        /// </summary>
        string functionName = "LantarioZIBetaGeometric";

        public LantarioZIBetaGeometric()
        {
            // ConvertEmptyValueToZero is false on every entry, so an empty cell is not turned into
            // 0 before Evaluate reads it.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // alpha
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // beta
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // pi

                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // U
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // bounds
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // min
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // max
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // shift
            };
        }

        public string Name { get { return functionName; } }

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        /// <summary>
        /// Marked volatile, so the spreadsheet recalculates it on every recalculation, not only
        /// when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Reads arguments strictly by position and returns an error string at the first invalid
        /// required input; later arguments are then never examined.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xCDistrExtendedParams = null;

            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            double pi = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref pi))
                return "Error: pi is not valid";

            // -1 is what the native code receives when U is omitted or blank.
            double U = -1.0;
            // U and the extended arguments are examined only when at least BaseParametersCount + 1
            // arguments were passed; with just the three required ones, U stays -1 and
            // xCDistrExtendedParams stays null.
            if (!(parameters.Count < LantarioZIBetaGeometric.BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[LantarioZIBetaGeometric.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioZIBetaGeometric.BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // Extended parameters are built only when something follows U, for example with
                // five or more arguments; a call with exactly four keeps the null path.
                if (parameters.Count > LantarioZIBetaGeometric.BaseParametersCount + 1)
                {
                    xCDistrExtendedParams = new CDistrExtendedParams(parameters, LantarioZIBetaGeometric.BaseParametersCount, /*isDiscrete*/ false);
                    // Invalid bounds end the call with the CDistrExtendedParams error text before
                    // any native call.
                    if (!xCDistrExtendedParams.ReflectDistribBounds())
                        return xCDistrExtendedParams.Error;
                    // When both checks pass, the result comes from GetStaticValue and neither
                    // native entry point is called.
                    if (xCDistrExtendedParams.IsAllowedFixedTwister())
                    {
                        if (xCDistrExtendedParams.IsStaticValue())
                            return xCDistrExtendedParams.GetStaticValue();
                    }
                }
            }

            int rows, cols;
            // rows and cols describe the formula's output range; n decides between the scalar and
            // the array path.
            int n = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte res = 0;

            if (n == 1)
            {
                // scalar result
                double cx;
                if (xCDistrExtendedParams == null)
                {
                    // Without extended arguments, all four arrays go as null; idTwister is -1 on
                    // every call in this class.
                    res = LantarioZIBetaGeometric_Core(out cx, alpha, beta, pi, ref U, null, null, null, null, /*idTwister=*/-1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; bounds, min and
                    // max are passed as built.
                    res = LantarioZIBetaGeometric_Core(out cx, alpha, beta, pi, ref U, xCDistrExtendedParams.pBoundsMode, xCDistrExtendedParams.pMin, xCDistrExtendedParams.pMax, xCDistrExtendedParams.UseShiftValue ? xCDistrExtendedParams.pShift : null, /*idTwister=*/-1, error_buffer);
                    xCDistrExtendedParams = null;
                }
                // A 0 return means failure. double.MaxValue and double.MinValue are tested before
                // Utils.is_infinity, so each gets its own signed marker; any other value for which
                // is_infinity holds becomes INFINITE_ALL.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (cx == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (cx == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(cx))
                    return Utils.INFINITE_ALL;
                else
                    return cx;
            }
            else
            {
                // array result
                double[] cx = new double[n];
                if (xCDistrExtendedParams == null)
                {
                    // The native routine writes n values into cx, using the same U reference and
                    // shared error buffer as the scalar path.
                    res = LantarioZIBetaGeometricArray_Core(cx, n, alpha, beta, pi, ref U, null, null, null, null, /*idTwister=*/-1, error_buffer);
                }
                else
                {
                    res = LantarioZIBetaGeometricArray_Core(cx, n, alpha, beta, pi, ref U, xCDistrExtendedParams.pBoundsMode, xCDistrExtendedParams.pMin, xCDistrExtendedParams.pMax, xCDistrExtendedParams.UseShiftValue ? xCDistrExtendedParams.pShift : null, /*idTwister=*/-1, error_buffer);
                    xCDistrExtendedParams = null;
                }
                // On failure no partial array is returned; the message comes from the shared
                // buffer.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Copies cx into the grid row by row: for rows = 2 and cols = 3, cx[0..2] fill
                    // row 0 and cx[3..5] fill row 1, each passed through
                    // Utils.return_distrib_value.
                    CellValue[,] xCellValues = new CellValue[rows, cols];
                    int i = 0;
                    for (int rr = 0; rr < rows; rr++)
                    {
                        for (int cc = 0; cc < cols; cc++)
                            xCellValues[rr, cc] = Utils.return_distrib_value(cx[i++]);
                    }
                    return xCellValues;
                }
            }
        }

        /// <summary>
        /// Ignores culture and returns the same name in every case.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

    }
}
