/*
 * Wraps a native routine as a volatile spreadsheet function with three required arguments, s, D
 * and M, followed by optional U, bounds mode, minimum, maximum and shift. After conversion,
 * trailing arguments go to CDistrExtendedParams, which may return an error or a static value
 * without reaching the native code. The calling range's cell count then selects the scalar or the
 * array native entry point. A native return of 0 means failure, and its message is read from the
 * class-wide error buffer.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioInvHypergeo : ICustomFunction {

        #region Dll Import
        [DllImport(GlobalParams.CoreDLLName, CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvHypergeo_Core(out double rc, double s, double D, double M, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        [DllImport(GlobalParams.CoreDLLName, CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvHypergeoArray_Core(double[] rc, int rc_len, double s, double D, double M, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// One buffer for all instances and calls; it is only meaningful right after a native call
        /// has returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioInvHypergeo";
        /// <summary>
        /// Three required arguments, so U is read from index 3 and the extended slots begin at
        /// index 4.
        /// </summary>
        public static int BaseParametersCount = 3;
        readonly ParameterInfo[]  functionParameters;

        public LantarioInvHypergeo()
        {
            // Eight slots in the order Evaluate expects: s, D, M, then U, bounds, minimum, maximum
            // and shift. Keeping empty values unconverted lets a blank U count as missing instead
            // of as 0.
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false }, 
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
        /// Marked volatile, so every recalculation of the sheet calls the native routine again.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(System.Collections.Generic.IList<ParameterValue> parameters, EvaluationContext context)
        {
			CDistrExtendedParams pExtendParams = null;
			
			double s = 0.0;
			// The three required values are converted in order; the first failure returns its own
			// message and skips everything after it.
			if (!Utils.coerce_to_double(parameters[0], ref s))
			return "Error: s is not valid";
			double D = 0.0;
			if (!Utils.coerce_to_double(parameters[1], ref D))
			return "Error: D is not valid";
			double M = 0.0;
			if (!Utils.coerce_to_double(parameters[2], ref M))
			return "Error: M is not valid";
            // check all parameters    
            double U = -1;
            // Needs Count of at least 4, so that the U slot exists; a blank or absent U leaves the
            // default of -1, which is passed through unchanged.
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
                    // Runs only with five or more arguments, that is, when something after U was
                    // given; a failure in ReflectDistribBounds returns the helper's Error text.
                    pExtendParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pExtendParams.ReflectDistribBounds())
                    return pExtendParams.Error;
                    // The nested ifs mean both conditions must hold before the static value
                    // replaces the native result.
                    if (pExtendParams.IsAllowedFixedTwister()) if (pExtendParams.IsStaticValue())
                    return pExtendParams.GetStaticValue();
                }
            }
    
            int nOuterRows = 1, nOuterColumns = 1;
            // A single-cell caller gets a scalar, while a multi-cell array formula gets one native
            // value per cell.
            int nCellsCount = Utils.GetOutputCellsCount(out nOuterRows, out nOuterColumns, ref context);
            byte nRes = 0;
            if (nCellsCount == 1)
            { // one cell
                double value = 0.0;
                if (pExtendParams == null)
                {
                    // Plain call: the bounds, minimum, maximum and shift arrays are all null.
                    nRes = LantarioInvHypergeo_Core(out value, s, D, M, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift is forwarded only when UseShiftValue is true, even if the helper holds
                    // a shift array.
                    nRes = LantarioInvHypergeo_Core(out value, s, D, M, ref U, pExtendParams.pBoundsMode, pExtendParams.pMin,
                    pExtendParams.pMax, pExtendParams.UseShiftValue ? pExtendParams.pShift : null, -1, error_buffer);
                    // Clears the local reference after use; no later code reads it.
                    pExtendParams = null;
                }
                // Zero is the native failure code, and the text comes from error_buffer.
                if (nRes == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Sentinels are matched exactly before the generic infinity test: Double.MaxValue
                // yields INFINITE_POSITIVE, Double.MinValue yields INFINITE_NEGATIVE, and other
                // infinities yield INFINITE_ALL.
                if (value == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (value == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(value)) return Utils.INFINITE_ALL;
                return value; // rc
            }
            else
            {
                // One slot per output cell; the native array call fills exactly nCellsCount
                // entries.
                double[] rc = new double[nCellsCount];
                if (pExtendParams == null)
                {
                    nRes = LantarioInvHypergeoArray_Core(rc, nCellsCount, s, D, M, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    nRes = LantarioInvHypergeoArray_Core(rc, nCellsCount, s, D, M, ref U, pExtendParams.pBoundsMode, pExtendParams.pMin,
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
                // Row-major copy; for example, in a 3 by 2 range, rc[4] goes to row 2, column 0.
                // Utils.return_distrib_value converts each entry.
                for (int i = 0; i < nOuterRows; i++)
                {
                    for (int j = 0; j < nOuterColumns; j++)
                    resultValues[i, j] = Utils.return_distrib_value(rc[nkk++]);
                }

                return resultValues;

            }
        }
        /// <summary>
        /// The culture is ignored, and the fixed function name is returned.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
