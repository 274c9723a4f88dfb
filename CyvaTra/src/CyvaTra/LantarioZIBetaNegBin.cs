/*
 * Exposes a spreadsheet function backed by a native routine with four required inputs (s, alpha,
 * beta, pi), an optional U, and optional bounds, min, max and shift arguments. Evaluate coerces
 * each argument to a double, optionally builds a CDistrExtendedParams from the arguments after U,
 * and picks the scalar or the array native call from the size of the output range. A 0 return from
 * either call is turned into an error string through the class-wide error buffer. Single results
 * map extreme doubles to infinity markers, and range results fill the grid row by row.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioZIBetaNegBin : ICustomFunction
    {
        /// <summary>
        /// With 4 required arguments, U is read from parameters[4], and CDistrExtendedParams
        /// receives this value as the point where its own arguments begin.
        /// </summary>
        public static int BaseParametersCount = 4;

        /// <summary>
        /// Static, so every instance and call of this class writes into the same buffer;
        /// Utils.ReturnErrorStr reads the native error text from it after a failed call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Order matters: Evaluate indexes parameters by position, so entries here must stay
        /// aligned with that code.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Single-value entry point with s ahead of alpha, beta and pi; Evaluate reads a nonzero
        /// return as success, with the result in rc and U passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaNegBin_Core(
            out double rc, 
            double s, 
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
        /// Multi-value form: rc is allocated by the caller with rc_len slots and filled in a single
        /// call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaNegBinArray_Core(
            [In][Out] double[] rc,
            int rc_len,
            double s, 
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
        /// Returned by both Name and GetName.
        /// </summary>
        string functionName = "LantarioZIBetaNegBin";

        public LantarioZIBetaNegBin()
        {
            // None of the entries converts empty cells to zero, so blanks reach Evaluate as blanks
            // rather than as 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // s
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
        /// Volatile: recomputed on every spreadsheet recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Validates required inputs in order and stops at the first that cannot be coerced,
        /// returning a message naming that input instead of throwing.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xCDistrExtendedParams = null;

            double s = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";

            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            double pi = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref pi))
                return "Error: pi is not valid";

            // Stays -1 unless a usable U is supplied.
            double U = -1.0;
            // Entered when at least five arguments are present; with only s, alpha, beta and pi,
            // the defaults above are used.
            if (!(parameters.Count < LantarioZIBetaNegBin.BaseParametersCount + 1))
            {
                // A blank U is skipped rather than rejected, leaving -1 in place.
                if (!Utils.param_is_missing(parameters[LantarioZIBetaNegBin.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioZIBetaNegBin.BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // More than five arguments means at least one of bounds, min, max or shift follows
                // U.
                if (parameters.Count > LantarioZIBetaNegBin.BaseParametersCount + 1)
                {
                    xCDistrExtendedParams = new CDistrExtendedParams(parameters, LantarioZIBetaNegBin.BaseParametersCount, /*isDiscrete*/ false);
                    // A false result here returns the CDistrExtendedParams error text and skips
                    // the native code.
                    if (!xCDistrExtendedParams.ReflectDistribBounds())
                        return xCDistrExtendedParams.Error;
                    // Both conditions must hold for the static shortcut; otherwise evaluation
                    // continues to the native call.
                    if (xCDistrExtendedParams.IsAllowedFixedTwister())
                    {
                        if (xCDistrExtendedParams.IsStaticValue())
                            return xCDistrExtendedParams.GetStaticValue();
                    }
                }
            }

            int rows, cols;
            // Number of cells the formula covers; rows and cols are reused to shape an array
            // result.
            int n = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte res = 0;

            if (n == 1)
            {
                // scalar result
                double cx;
                if (xCDistrExtendedParams == null)
                {
                    // Plain call: every bound array is null and idTwister is -1.
                    res = LantarioZIBetaNegBin_Core(out cx, s, alpha, beta, pi, ref U, null, null, null, null, /*idTwister=*/-1, error_buffer);
                }
                else
                {
                    // pShift is sent only when UseShiftValue is true; otherwise that argument is
                    // null.
                    res = LantarioZIBetaNegBin_Core(out cx, s, alpha, beta, pi, ref U, xCDistrExtendedParams.pBoundsMode, xCDistrExtendedParams.pMin, xCDistrExtendedParams.pMax, xCDistrExtendedParams.UseShiftValue ? xCDistrExtendedParams.pShift : null, /*idTwister=*/-1, error_buffer);
                    xCDistrExtendedParams = null;
                }
                // Zero means the native side failed. The sentinel tests come before
                // Utils.is_infinity, so double.MaxValue and double.MinValue return their signed
                // markers and other infinite values return INFINITE_ALL.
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
                    // Fills all n slots of cx in one native call, sharing U and the error buffer
                    // with the single-value path.
                    res = LantarioZIBetaNegBinArray_Core(cx, n, s, alpha, beta, pi, ref U, null, null, null, null, /*idTwister=*/-1, error_buffer);
                }
                else
                {
                    res = LantarioZIBetaNegBinArray_Core(cx, n, s, alpha, beta, pi, ref U, xCDistrExtendedParams.pBoundsMode, xCDistrExtendedParams.pMin, xCDistrExtendedParams.pMax, xCDistrExtendedParams.UseShiftValue ? xCDistrExtendedParams.pShift : null, /*idTwister=*/-1, error_buffer);
                    xCDistrExtendedParams = null;
                }
                // A failed array call returns only the error text.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Row-major copy: with rows = 3 and cols = 2, cx[0], cx[1] fill row 0, cx[2],
                    // cx[3] row 1 and cx[4], cx[5] row 2, each via Utils.return_distrib_value.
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
        /// The culture argument is not used.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

    }
}
