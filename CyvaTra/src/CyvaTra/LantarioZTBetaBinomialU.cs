/*
 * Wraps a native core library routine as a spreadsheet function taking n, alpha and beta, an
 * optional U and optional extended settings. Evaluate validates the inputs in order, builds a
 * CDistrExtendedParams only when arguments follow U, and sizes its result from the evaluation
 * context. One cell goes through the scalar entry point and several cells through the array entry
 * point. A zero return from either means failure, and the message is read from a static buffer
 * that all instances share.
 */
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioZTBetaBinomialU : ICustomFunction
    {
        /// <summary>
        /// Built once in the constructor and exposed unchanged through IFunction.Parameters.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        // [DEPENDENT PROPERTIES OF BaseParametersCount = 3]

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBetaBinomial_Core(out double rc, double n, double alpha, double beta, ref double U,
            int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, 
            int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Same arguments as the scalar import, except that results land in the caller's rc array
        /// of length rc_len; a zero return means failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBetaBinomialArray_Core(double[] rc, int rc_len, double n, double alpha, double beta, ref double U,
            int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// A single static array, reused by every call to receive native error text, so it holds
        /// whatever the most recent call wrote.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three base inputs (n, alpha, beta); U is read at index 3, and Evaluate treats anything
        /// past it as extended settings.
        /// </summary>
        public static int BaseParametersCount = 3;

        private string functionName = "LantarioZTBetaBinomialU";
        public LantarioZTBetaBinomialU()
        {
            // n, alpha, beta and U are declared required and four further slots are optional.
            // Empty cells are not converted to zero, which lets Evaluate tell a missing U from 0.
            functionParameters = new ParameterInfo[]  // for 1(!) base parameter add one more row
                {
                    new ParameterInfo (ParameterType.Scalar, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                    new ParameterInfo (ParameterType.Scalar, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                    new ParameterInfo (ParameterType.Scalar, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                    new ParameterInfo (ParameterType.Scalar, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                    new ParameterInfo (ParameterType.Scalar, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                    new ParameterInfo (ParameterType.Scalar, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                    new ParameterInfo (ParameterType.Scalar, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                    new ParameterInfo (ParameterType.Scalar, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                };
        } //~~LantarioZTBetaBinomial

        /// <summary>
        /// Returns functionName, the same string GetName gives for any culture.
        /// </summary>
        public string Name
        {
            get
            {
                return functionName;
            }
        } //~~Name

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        } //~~Parameters

        /// <summary>
        /// Declares a scalar result, although the multi-cell path of Evaluate returns a CellValue
        /// grid.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Scalar;
            }
        } //~~ReturnType

        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        } //~~Volatile

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Non-null only when more than four arguments are given; it then supplies the bounds
            // and shift arrays to the native call.
            CDistrExtendedParams? cdex = null;
            double n = 0.0;
            // n, alpha and beta are checked in that order, and the first that cannot be coerced
            // returns its named error string.
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";
            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";
            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            // Left at -1 when U is not given or is missing, and passed by reference to the native
            // entry point.
            double U = -1;
            // Equivalent to Count >= 4. For example, a call with four arguments reads only U,
            // while one with six also builds cdex.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                { if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid"; }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // The constructor receives the whole list and the base count; a false result
                    // from ReflectDistribBounds returns cdex.Error immediately.
                    cdex = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!cdex.ReflectDistribBounds()) return cdex.Error;
                    // If both checks pass, the static value is returned and no native library call
                    // is made for this evaluation.
                    if (cdex.IsAllowedFixedTwister()) if (cdex.IsStaticValue()) return cdex.GetStaticValue();
                }
            }

            int nrows = 1, ncols = 1;
            // Gets the row and column counts of the output range together with the total cell
            // count that selects the branch below.
            int cellsCount = Utils.GetOutputCellsCount(out nrows, out ncols, ref context);
            byte success = 0;

            // Exactly one cell uses the scalar entry point; a larger range needs one value per
            // cell from the array entry point.
            if (cellsCount == 1)
            {
                double rc = 0;
                if (cdex == null)
                {
                    success = LantarioZTBetaBinomial_Core(out rc, n, alpha, beta, ref U,
                       null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is true; bounds mode,
                    // min and max are always taken from cdex.
                    success = LantarioZTBetaBinomial_Core(out rc, n, alpha, beta, ref U,
                       cdex.pBoundsMode, cdex.pMin, cdex.pMax, cdex.UseShiftValue ? cdex.pShift : null,
                       -1, error_buffer);
                    cdex = null;
                }
                // A zero result means the call failed, and the text comes from the shared
                // error_buffer.
                if (success == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The two exact extremes are tested first, so they map to INFINITE_POSITIVE or
                // INFINITE_NEGATIVE; only other values that is_infinity flags become INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;  // cell value
            }
            else
            { // many cells
                // One slot per output cell, filled by the native array call.
                double[] rcs = new double[cellsCount];
                if (cdex == null)
                {
                    success = LantarioZTBetaBinomialArray_Core(rcs, cellsCount, n, alpha, beta, ref U,
                     null, null, null, null, -1, error_buffer);
                }
                else
                {
                    success = LantarioZTBetaBinomialArray_Core(rcs, cellsCount, n, alpha, beta, ref U,
                      cdex.pBoundsMode, cdex.pMin, cdex.pMax, cdex.UseShiftValue ? cdex.pShift : null, -1, error_buffer);
                    cdex = null;
                }
                if (success == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Copies the flat results into the grid in row-major order. A 3 by 2 range takes
                // rcs[0] and rcs[1] for row 0, rcs[2] and rcs[3] for row 1, and so on, each
                // converted by return_distrib_value.
                CellValue[,] rcl = new CellValue[nrows, ncols];
                int ind = 0;
                for (int i = 0; i < nrows; ++i)
                    for (int j = 0; j < ncols; ++j) rcl[i, j] = Utils.return_distrib_value(rcs[ind++]);
                return rcl;
            }
        } //~Evaluate

        /// <summary>
        /// The culture argument is not used; the name is always functionName.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        } //~~GetName

    } //~~class LantarioZTBetaBinomialU

} //~~namespace CyvaTra
