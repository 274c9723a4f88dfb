/*
 * Turns a native routine into a volatile spreadsheet function with four required arguments:
 * alpha1, alpha2, minimum and maximum. These are followed by optional U, bounds mode, minimum,
 * maximum and shift. The optional minimum and maximum are separate from the required pair: they
 * travel into CDistrExtendedParams and reach the native side as pMin and pMax. That helper may
 * also answer with an error or a static value. Otherwise the caller's cell count routes to the
 * scalar or the array native call, and failures are read back from the shared error buffer.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioJohnsonB : ICustomFunction {

        #region Dll Import
        [DllImport(GlobalParams.CoreDLLName, CharSet = CharSet.Unicode)]
         public static extern byte LantarioJohnsonB_Core(out double rc, double alpha1, double alpha2, double minimum, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        [DllImport(GlobalParams.CoreDLLName, CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonBArray_Core(double[] rc, int rc_len, double alpha1, double alpha2, double minimum, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// Static, so every instance and call writes into the same buffer; the code reads it only
        /// after a native call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioJohnsonB";
        /// <summary>
        /// Four required arguments; U lives at index 4 and the optional bounds slot at index 5.
        /// </summary>
        public static int BaseParametersCount = 4;
        readonly ParameterInfo[]  functionParameters;

        public LantarioJohnsonB()
        {
            // Nine slots: four required scalars, then U, bounds, minimum, maximum and shift.
            // Entries 2 and 3 are the required minimum and maximum, while entries 7 and 8 are the
            // optional bounds values. Turning off ConvertEmptyValueToZero keeps a blank cell
            // distinguishable from 0.
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false }, 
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
        /// Volatile: the native routine runs again on every recalculation, even when no argument
        /// changed.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(System.Collections.Generic.IList<ParameterValue> parameters, EvaluationContext context)
        {
			CDistrExtendedParams pExtendParams = null;
			
			double alpha1 = 0.0;
			// The four required arguments are converted in order, and the first that fails returns
			// an error naming it.
			if (!Utils.coerce_to_double(parameters[0], ref alpha1))
			return "Error: alpha1 is not valid";
			double alpha2 = 0.0;
			if (!Utils.coerce_to_double(parameters[1], ref alpha2))
			return "Error: alpha2 is not valid";
			double minimum = 0.0;
			if (!Utils.coerce_to_double(parameters[2], ref minimum))
			return "Error: minimum is not valid";
			double maximum = 0.0;
			if (!Utils.coerce_to_double(parameters[3], ref maximum))
			return "Error: maximum is not valid";
            // check all parameters    
            double U = -1;
            // With Count of at least 5, the U slot exists; if it is blank, U stays at -1 and is
            // passed by reference as is.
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
                    // Entered only when Count exceeds 5, meaning bounds or later slots were
                    // supplied; the helper receives the full list and the base count.
                    pExtendParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // An error from ReflectDistribBounds ends evaluation with the helper's Error
                    // text.
                    if (!pExtendParams.ReflectDistribBounds())
                    return pExtendParams.Error;
                    // Both checks must pass; then the static value is returned, and no native
                    // entry point is called.
                    if (pExtendParams.IsAllowedFixedTwister()) if (pExtendParams.IsStaticValue())
                    return pExtendParams.GetStaticValue();
                }
            }
    
            int nOuterRows = 1, nOuterColumns = 1;
            // Returns the range size through nOuterRows and nOuterColumns; for a single cell,
            // nCellsCount is 1 and the scalar path runs.
            int nCellsCount = Utils.GetOutputCellsCount(out nOuterRows, out nOuterColumns, ref context);
            byte nRes = 0;
            if (nCellsCount == 1)
            { // one cell
                double value = 0.0;
                if (pExtendParams == null)
                {
                    // The required minimum and maximum are passed as plain values here, while the
                    // optional bounds arrays are null.
                    nRes = LantarioJohnsonB_Core(out value, alpha1, alpha2, minimum, maximum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The optional bounds arrays come from the helper, and shift is included only
                    // when UseShiftValue is set.
                    nRes = LantarioJohnsonB_Core(out value, alpha1, alpha2, minimum, maximum, ref U, pExtendParams.pBoundsMode, pExtendParams.pMin,
                    pExtendParams.pMax, pExtendParams.UseShiftValue ? pExtendParams.pShift : null, -1, error_buffer);
                    // Releases the local reference; nothing after this point uses it.
                    pExtendParams = null;
                }
                // A return of 0 means the native call failed, and the message is taken from
                // error_buffer.
                if (nRes == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Exact matches against Double.MaxValue and Double.MinValue are tested first and
                // map to the positive and negative infinity markers; only then does
                // Utils.is_infinity catch any remaining infinite result as INFINITE_ALL.
                if (value == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (value == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(value)) return Utils.INFINITE_ALL;
                return value; // rc
            }
            else
            {
                // Holds nCellsCount results, which the loop later reads as rows times columns.
                double[] rc = new double[nCellsCount];
                if (pExtendParams == null)
                {
                    nRes = LantarioJohnsonBArray_Core(rc, nCellsCount, alpha1, alpha2, minimum, maximum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    nRes = LantarioJohnsonBArray_Core(rc, nCellsCount, alpha1, alpha2, minimum, maximum, ref U, pExtendParams.pBoundsMode, pExtendParams.pMin,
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
                // Copies in row-major order: in a 2 by 2 range, rc[0], rc[1] fill row 0 and rc[2],
                // rc[3] fill row 1. Utils.return_distrib_value handles each cell's conversion.
                for (int i = 0; i < nOuterRows; i++)
                {
                    for (int j = 0; j < nOuterColumns; j++)
                    resultValues[i, j] = Utils.return_distrib_value(rc[nkk++]);
                }

                return resultValues;

            }
        }
        /// <summary>
        /// Gives the same fixed name regardless of culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
