/*
 * Wraps a native sampler for LantarioZIPolya as a volatile DevExpress custom spreadsheet function.
 * Evaluate checks alpha, beta and pi, reads an optional U at index 3, and passes any later
 * arguments to CDistrExtendedParams. That object may return a bounds error or a fixed value before
 * any native call. The size of the calling range then chooses between a single-value native call
 * and an array native call. A zero return from either call sends the text in the shared static
 * error_buffer back to the cell instead of a number.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// This is the spreadsheet-facing class; DevExpress uses Name and GetName to resolve the
    /// formula and calls Evaluate to compute it.
    /// </summary>
    public class LantarioZIPolya: ICustomFunction
    {
        /// <summary>
        /// Writes one sampled value into rc and returns 0 on failure. The message then sits in
        /// error_bufer, and U may be updated through its reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIPolya_Core(out double rc, double alpha, double beta, double pi, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Fills the first rc_len slots of the caller-owned rc array, so the array length must be
        /// at least rc_len.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIPolyaArray_Core(double[] rc, int rc_len, double alpha, double beta, double pi, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioZIPolya";

        /// <summary>
        /// One buffer is shared by all instances and calls of this class, because it is static. It
        /// holds a message only after a native call returned 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three required arguments (alpha, beta, pi), so U sits at index 3 and the extended
        /// arguments begin at index 4.
        /// </summary>
        public static int BaseParametersCount = 3;

        private readonly ParameterInfo[] functionParameters;
        public LantarioZIPolya()
        {
            // Three required numbers are followed by five optional ones. Setting
            // ConvertEmptyValueToZero to false lets a blank optional argument stay blank instead
            // of becoming 0.
            functionParameters = new ParameterInfo[] {
             new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// Marked volatile, so every recalculation of the sheet produces new values.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extended_prms = null;
            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: alpha is not valid";
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta)) return "Error: beta is not valid";
            double pi = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pi)) return "Error: pi is not valid";
            // Stays -1 when U is not supplied or is supplied as an empty argument.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1) //U is set
            {
                // A blank U is accepted and leaves -1 in place; a present but non-numeric U stops
                // evaluation with an error text.
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) { if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid"; }
                if (parameters.Count > BaseParametersCount + 1) //static value is possible only if there are other (more than zero) parameters
                {
                    // Constructed only when at least one argument follows U, that is, when
                    // parameters.Count is 5 or more here.
                    extended_prms = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Invalid bound arguments end evaluation with the error text held by the
                    // extended parameters.
                    if (!extended_prms.ReflectDistribBounds()) return extended_prms.Error;
                    // Both checks must pass before the fixed value replaces sampling; if either
                    // fails, the native call below runs.
                    if (extended_prms.IsAllowedFixedTwister())
                        if (extended_prms.IsStaticValue())
                            return extended_prms.GetStaticValue();
                }
            }

            int rows_no = 1;
            int columns_no = 1;
            // Supplies the row and column count of the calling range, with cells_no being 1 for an
            // ordinary single-cell formula.
            int cells_no = Utils.GetOutputCellsCount(out rows_no, out columns_no, ref context);
            byte is_distribAr = 0;

            // handle the case with only one cell
            if (cells_no == 1)
            {
                double rc = 0;
                if (extended_prms == null)
                {
                    is_distribAr = LantarioZIPolya_Core(out rc, alpha, beta, pi, ref U, error_bufer: error_buffer);
                }
                else
                {
                    // Passes the extended arrays, substituting null for the shift array unless
                    // UseShiftValue is set.
                    is_distribAr = LantarioZIPolya_Core(out rc, alpha, beta, pi, ref U, extended_prms.pBoundsMode, extended_prms.pMin, extended_prms.pMax, extended_prms.UseShiftValue ? extended_prms.pShift: null, error_bufer: error_buffer);
                    extended_prms = null; //set to release (dotnet reference to these value, does not increase underlying reference count)
                }
                
                if (is_distribAr == 0) //error occurred
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Sentinel doubles from the core stand for infinities. The exact MaxValue and
                    // MinValue matches are checked before is_infinity, so signed cases are not
                    // reported as the general marker.
                    if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE; //positive infinity
                    else if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE; //negative infinity
                    else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL; //all infinity
                    else return rc;
                }     
            }
            else //array formula supported by DevExpress
            {
                // The buffer is sized to the output range and filled in one native call rather
                // than one call per cell.
                double[] rc = new double[cells_no];
                if(extended_prms == null)
                {
                   is_distribAr= LantarioZIPolyaArray_Core(rc, cells_no, alpha, beta, pi, ref U, error_bufer: error_buffer);
                }
                else
                {
                   is_distribAr = LantarioZIPolyaArray_Core(rc, cells_no, alpha, beta, pi, ref U, extended_prms.pBoundsMode, extended_prms.pMin, extended_prms.pMax, extended_prms.UseShiftValue ? extended_prms.pShift : null, error_bufer: error_buffer);
                   extended_prms = null; //set to release (dotnet reference to these value, does not increase underlying reference count)
                }
                    

                // On failure, no partial array is returned; the whole formula result becomes the
                // error text.
                if (is_distribAr == 0) //error occurred
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Values land in row-major order. For 3 rows by 2 columns, rc[2] goes to
                    // results[1,0] and rc[5] to results[2,1].
                    CellValue[,] results = new CellValue[rows_no, columns_no];
                    int count = 0;
                    for (int row = 0; row < rows_no; row++)
                        for (int column = 0; column < columns_no; column++)
                            results[row, column] = Utils.return_distrib_value(rc[count++]);

                    return results;
                }              
            }
        }

        /// <summary>
        /// Returns the fixed name whatever culture is asked for.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
