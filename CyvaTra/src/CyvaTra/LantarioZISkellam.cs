/*
 * Connects a native LantarioZISkellam sampler to DevExpress spreadsheets as a volatile custom
 * function. Evaluate validates Lambda1, Lambda2 and P, takes an optional U from index 3, and hands
 * the remaining arguments to CDistrExtendedParams. Those extended arguments can end evaluation
 * early with a bounds error or a fixed value. If they do not, the calling range's size selects the
 * scalar or array native entry point. A zero return from the entry point turns the message in the
 * class-wide static error_buffer into the cell result.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// DevExpress binds this class to formulas by name and calls Evaluate to produce the cell or
    /// array result.
    /// </summary>
    public class LantarioZISkellam: ICustomFunction
    {
        /// <summary>
        /// The single-value native call puts its result in rc and returns 0 when it fails. U
        /// travels by reference, and the optional bound, shift and twister arguments fall back to
        /// null or -1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZISkellam_Core(out double rc, double Lambda1, double Lambda2, double P, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// The multi-value native call writes rc_len results into the supplied rc, which therefore
        /// must be at least that long.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZISkellamArray_Core(double[] rc, int rc_len, double Lambda1, double Lambda2, double P, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioZISkellam";

        /// <summary>
        /// Static, so every LantarioZISkellam instance and call writes to the same buffer. It is
        /// read only straight after a failed native call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Lambda1, Lambda2 and P are required, which places U at index 3 and the extended
        /// arguments from index 4 on.
        /// </summary>
        public static int BaseParametersCount = 3;

        private readonly ParameterInfo[] functionParameters;
        public LantarioZISkellam()
        {
            // Three mandatory numbers come first, then five optional ones starting with U. With
            // ConvertEmptyValueToZero = false, an omitted argument is not silently read as 0.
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
        /// Volatile: the function runs again at each recalculation instead of keeping its last
        /// value.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extended_prms = null;

            double lambda1 = 0;
            if (!Utils.coerce_to_double(parameters[0], ref lambda1)) return "Error: Lambda1 is not valid";
            double lambda2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref lambda2)) return "Error:  Lambda2 is not valid";
            double P = 0;
            if (!Utils.coerce_to_double(parameters[2], ref P)) return "Error:  P is not valid";
            // -1 is passed to the native core whenever no usable U is given.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1) //U is set
            {
                // Leaving U empty keeps -1; only a U that is present but cannot be converted
                // produces the error text.
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) { if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid"; }
                if (parameters.Count > BaseParametersCount + 1) //static value is possible only if there are other (more than zero) parameters
                {
                    // Only reached when something follows U. For example, five arguments give
                    // parameters.Count = 5 > 4.
                    extended_prms = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result means the bound arguments were rejected, and their error text
                    // becomes the cell value.
                    if (!extended_prms.ReflectDistribBounds()) return extended_prms.Error;
                    // The fixed value is returned only when the twister setting allows it and the
                    // arguments describe a static value; otherwise sampling goes ahead.
                    if (extended_prms.IsAllowedFixedTwister())
                        if (extended_prms.IsStaticValue())
                            return extended_prms.GetStaticValue();
                }
            }

            int rows_no = 1;
            int columns_no = 1;
            // The caller's range shape decides the path: a single cell uses the scalar call, and
            // anything larger uses the array call.
            int cells_no = Utils.GetOutputCellsCount(out rows_no, out columns_no, ref context);
            byte is_distribAr = 0;

            // handle the case with only one cell
            if (cells_no == 1)
            {
                double rc = 0;
                if (extended_prms == null)
                {
                    is_distribAr = LantarioZISkellam_Core(out rc, lambda1, lambda2, P, ref U, error_bufer: error_buffer);
                }
                else
                {
                    // Forwards the bound arrays, and the shift array only when UseShiftValue is
                    // true, so an unused shift reaches the core as null.
                    is_distribAr = LantarioZISkellam_Core(out rc, lambda1, lambda2, P, ref U, extended_prms.pBoundsMode, extended_prms.pMin, extended_prms.pMax, extended_prms.UseShiftValue ? extended_prms.pShift : null, error_bufer: error_buffer);
                    extended_prms = null; //set to release (dotnet reference to these value, does not increase underlying reference count)
                }
                
                if (is_distribAr == 0) //error occurred
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The core encodes infinite results as sentinel doubles. The two exact
                    // comparisons run before is_infinity, so a signed infinity gets its own marker
                    // rather than the general one.
                    if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE; //positive infinity
                    else if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE; //negative infinity
                    else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL; //all infinity
                    else return rc;
                }     
            }
            else //array formula supported by DevExpress
            {
                // One buffer is allocated for the whole range. The loop below consumes rows_no *
                // columns_no entries, so cells_no has to be at least that.
                double[] rc = new double[cells_no];
                if (extended_prms == null)
                {
                    is_distribAr = LantarioZISkellamArray_Core(rc, cells_no, lambda1, lambda2, P, ref U, error_bufer: error_buffer);
                }
                else
                {
                    is_distribAr = LantarioZISkellamArray_Core(rc, cells_no, lambda1, lambda2, P, ref U, extended_prms.pBoundsMode, extended_prms.pMin, extended_prms.pMax, extended_prms.UseShiftValue ? extended_prms.pShift : null, error_bufer: error_buffer);
                    extended_prms = null; //set to release (dotnet reference to these value, does not increase underlying reference count)
                }
                    

                // Any failure returns only the error text; none of the values drawn into rc are
                // shown.
                if (is_distribAr == 0) //error occurred
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Filled in row-major order. For a 1-by-4 range, rc[0] through rc[3] fill row
                    // 0 left to right, each converted by return_distrib_value.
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
        /// Returns the same function name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
