/*
 * Exposes a native sampling routine as a volatile spreadsheet function that takes mu and lambda,
 * plus optional U, bounds mode, minimum, maximum and shift. Evaluate converts the two required
 * arguments and reads U if it is present. It hands any trailing arguments to CDistrExtendedParams,
 * which can reject them or supply a static value that skips the native call. Otherwise the size of
 * the calling range picks either the scalar or the array entry point. Both native calls signal
 * failure by returning 0 and writing a message into the static error buffer, which
 * Utils.ReturnErrorStr turns into the returned text.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioInvGauss : ICustomFunction {

        #region Dll Import
        [DllImport(GlobalParams.CoreDLLName, CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvGauss_Core(out double rc, double mu, double lambda, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        [DllImport(GlobalParams.CoreDLLName, CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvGaussArray_Core(double[] rc, int rc_len, double mu, double lambda, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// Shared by every instance and every call of this class; the native side writes its
        /// message here, and it is read back only after a call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioInvGauss";
        /// <summary>
        /// Number of required arguments, and also the index of the U slot: with 2, U sits at index
        /// 2 and the bounds slot at index 3.
        /// </summary>
        public static int BaseParametersCount = 2;
        readonly ParameterInfo[]  functionParameters;

        public LantarioInvGauss()
        {
            // Seven slots in the fixed order Evaluate indexes into: two required scalars, then U,
            // bounds, minimum, maximum and shift. With ConvertEmptyValueToZero off, an empty cell
            // is not turned into 0, so Utils.param_is_missing can tell a blank U from a real zero.
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false }, 
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },    // U
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },    // bounds
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },    // minimum
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },    // maximum
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }     // shift
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Scalar; }
        }

        /// <summary>
        /// Volatile, so the native routine is called again on every recalculation rather than only
        /// when an argument changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(System.Collections.Generic.IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtendParams = null;
            double mu = 0.0;
            // Each required argument is checked in turn, and the first one that fails to convert
            // returns its own error text before any later step runs.
            if (!Utils.coerce_to_double(parameters[0], ref mu))
            return "Error: mu is not valid";
            double lambda = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref lambda))
            return "Error: lambda is not valid";
            // check all parameters    
            double U = -1;
            // True once the list reaches index 2; for example, (mu, lambda, U) gives Count 3. When
            // the slot is absent or blank, U keeps -1 and that value is still passed to the native
            // call by reference.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                    return "Error: U is not valid";
                }
                // extendsparams
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Reached only when Count exceeds 3, that is, when at least the bounds slot
                    // was supplied; the helper is given the whole list and the base count to
                    // locate those slots.
                    pExtendParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pExtendParams.ReflectDistribBounds())
                    return pExtendParams.Error;
                    // When both checks pass, the static value is returned at once and neither
                    // native entry point is called.
                    if (pExtendParams.IsAllowedFixedTwister()) if (pExtendParams.IsStaticValue())
                    return pExtendParams.GetStaticValue();
                }
            }
    
            int nOuterRows = 1, nOuterColumns = 1;
            // Reports the rows and columns of the calling range; a count of 1 selects the scalar
            // entry point, and any other count selects the array one.
            int nCellsCount = Utils.GetOutputCellsCount(out nOuterRows, out nOuterColumns, ref context);
            byte nRes = 0;
            if (nCellsCount == 1)
            { // one cell
                double value = 0.0;
                if (pExtendParams == null)
                {
                    // Without extended arguments, all four bounds arrays go to the native side as
                    // null.
                    nRes = LantarioInvGauss_Core(out value, mu, lambda, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise null
                    // goes in its place.
                    nRes = LantarioInvGauss_Core(out value, mu, lambda, ref U, pExtendParams.pBoundsMode, pExtendParams.pMin,
                    pExtendParams.pMax, pExtendParams.UseShiftValue ? pExtendParams.pShift : null, -1, error_buffer);
                    // Drops the local reference; nothing later in this method reads it.
                    pExtendParams = null;
                }
                if (nRes == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // The exact sentinel comparisons run before the general infinity test, so
                // Double.MaxValue maps to INFINITE_POSITIVE and Double.MinValue to
                // INFINITE_NEGATIVE; any other value that Utils.is_infinity flags becomes
                // INFINITE_ALL.
                if (value == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (value == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(value)) return Utils.INFINITE_ALL;
                return value; // rc
            }
            else
            {
                // Sized from the cell count; the fill loop below reads rows times columns entries,
                // so it relies on the two agreeing.
                double[] rc = new double[nCellsCount];
                if (pExtendParams == null)
                {
                    nRes = LantarioInvGaussArray_Core(rc, nCellsCount, mu, lambda, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    nRes = LantarioInvGaussArray_Core(rc, nCellsCount, mu, lambda, ref U, pExtendParams.pBoundsMode, pExtendParams.pMin,
                    pExtendParams.pMax, pExtendParams.UseShiftValue ? pExtendParams.pShift : null, -1, error_buffer);
                    pExtendParams = null;
                }
                if (nRes == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Return an array formula result set.
                CellValue[,] resultValues = new CellValue[nOuterRows, nOuterColumns];
                int nkk = 0;
                // Fills row by row: for a 2 by 3 range, rc[0..2] land in row 0 and rc[3..5] in row
                // 1. Each value goes through Utils.return_distrib_value instead of the sentinel
                // checks used for a single cell.
                for (int i = 0; i < nOuterRows; i++)
                {
                    for (int j = 0; j < nOuterColumns; j++)
                    resultValues[i, j] = Utils.return_distrib_value(rc[nkk++]);
                }

                return resultValues;

            }
        }
        /// <summary>
        /// Returns the same fixed name for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
