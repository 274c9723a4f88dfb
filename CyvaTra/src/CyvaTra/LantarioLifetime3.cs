/*
 * Wraps the LantarioLifetime3 function for DevExpress spreadsheets: the arguments are checked in
 * managed code and the numeric work is done by native entry points in ModelRisk_CoreForLIB.dll.
 * Evaluate coerces a, b and c first, then an optional U, and gives any further arguments to
 * CDistrExtendedParams, which can end the call early with a static value. It then asks Utils how
 * many output cells the calling formula covers. It calls the scalar entry point for one cell or
 * the array entry point for several. Both native calls report failures through one static error
 * buffer that every evaluation of this class shares.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// DevExpress registers this as a custom function. Each instance holds only its parameter
    /// descriptors and name, while the native error buffer is static.
    /// </summary>
    public class LantarioLifetime3 : ICustomFunction
    {
        /// <summary>
        /// Scalar native entry point: it writes one value to rc. Evaluate treats a zero return as
        /// failure and then reads the message from error_bufer. U goes by reference, so the native
        /// side receives its address rather than a copy.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioLifetime3_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLifetime3_Core(out double rc,
                                  double a,
                                  double b,
                                  double c,
                                  ref double U,
                                  int[] pBoundsMode = null,
                                  double[] pMin = null,
                                  double[] pMax = null,
                                  double[] pShiftValue = null,
                                  int idTwister = -1,
                                  byte[] error_bufer = null);


        /// <summary>
        /// Array variant: it fills rc_len slots of rc, and Evaluate always allocates rc with
        /// exactly numel elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioLifetime3Array_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLifetime3Array_Core(double[] rc,
                                  int rc_len,
                                  double a,
                                  double b,
                                  double c,
                                  ref double U,
                                  int[] pBoundsMode = null,
                                  double[] pMin = null,
                                  double[] pMax = null,
                                  double[] pShiftValue = null,
                                  int idTwister = -1,
                                  byte[] error_bufer = null);

        /// <summary>
        /// There is one buffer per class, shared by every instance and every evaluation, and its
        /// size is set by Utils.ERROR_BUFFERS_SIZE. The error text is read from it right after the
        /// failing call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Number of required arguments (a, b, c). It is also the index of U and the offset handed
        /// to CDistrExtendedParams for the trailing arguments.
        /// </summary>
        public static int BaseParametersCount = 3;

        private readonly ParameterInfo[] functionParameters;

        private string functionName = "LantarioLifetime3";

        public LantarioLifetime3()
        {
            // Eight slots: a, b and c are required, followed by U and four more optional ones that
            // CDistrExtendedParams reads. ConvertEmptyValueToZero = false keeps an empty cell from
            // arriving at the checks below as 0.
            functionParameters =
                new ParameterInfo[]
                {
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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
        /// Volatile, so DevExpress recomputes the cell on every recalculation, not only when an
        /// argument changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(System.Collections.Generic.IList<ParameterValue> parameters,
                                          EvaluationContext context)
        {
            // Stays null unless more than four arguments are given. A null value selects the
            // native calls with no bounds, limit or shift arrays.
            CDistrExtendedParams extractor = null;

            double _a = 0, _b = 0, _c = 0;

            // Each required argument must coerce to a double. Otherwise the cell shows a named
            // error string instead of a number.
            if (!Utils.coerce_to_double(parameters[0], ref _a))
                return "Error: a is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref _b))
                return "Error: b is not valid";
            if (!Utils.coerce_to_double(parameters[2], ref _c))
                return "Error: c is not valid";

            // Keeps -1 when U is absent or missing, and that value is passed to the native code
            // unchanged.
            double _U = -1;

            // With three arguments this block is skipped entirely. With four arguments U is read
            // but no extractor is built. With five or more, both happen.
            if (!(parameters.Count < (LantarioLifetime3.BaseParametersCount + 1)))
            {
                // U is coerced only when the fourth argument is present and Utils.param_is_missing
                // does not flag it. A blank U slot therefore still lets the trailing arguments
                // take effect.
                if (parameters.Count < (LantarioLifetime3.BaseParametersCount + 1)
                     || !Utils.param_is_missing(parameters[LantarioLifetime3.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioLifetime3.BaseParametersCount], ref _U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > (LantarioLifetime3.BaseParametersCount + 1))
                {
                    extractor = new CDistrExtendedParams(parameters, LantarioLifetime3.BaseParametersCount, false);
                    // A false result ends evaluation, and the extractor's own Error text is
                    // returned.
                    if (!extractor.ReflectDistribBounds())
                        return extractor.Error;
                    // When both checks hold, the static value is returned at once, with no
                    // output-range lookup and no native call.
                    if (extractor.IsAllowedFixedTwister())
                        if (extractor.IsStaticValue())
                            return extractor.GetStaticValue();
                }
            }

            int nrows = 1, ncols = 1;

            // nrows and ncols receive the shape of the calling range, and numel selects between
            // the scalar path and the array path.
            int numel = Utils.GetOutputCellsCount(out nrows, out ncols, ref context);

            byte rc = 0;

            if (numel == 1)
            {
                double result = 0;

                // Without an extractor, the four optional array arguments are passed as null.
                if (extractor == null)
                {
                    rc = LantarioLifetime3_Core(out result, _a, _b, _c, ref _U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is forwarded only when UseShiftValue is set; otherwise null goes in
                    // that slot.
                    rc = LantarioLifetime3_Core(out result, _a, _b, _c, ref _U,
                                    extractor.pBoundsMode,
                                    extractor.pMin,
                                    extractor.pMax,
                                    extractor.UseShiftValue ? extractor.pShift : null,
                                    -1, error_buffer);
                    extractor = null;
                }

                // A zero status means failure, and the text comes from the shared error_buffer
                // that this call just filled.
                if (rc == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // The exact values Double.MaxValue and Double.MinValue are tested first, so they
                // get the signed Utils markers. Any other value that is_infinity accepts gets
                // INFINITE_ALL.
                if (result == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;

                if (result == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;

                if (Utils.is_infinity(result))
                    return Utils.INFINITE_ALL;

                // A finite double is returned as is and becomes a numeric ParameterValue.
                return result;
            }
            else
            {
                // Array path: a single native call fills every cell of the output range.
                double[] _result = new double[numel];

                if (extractor == null)
                {
                    rc = LantarioLifetime3Array_Core(_result, numel, _a, _b, _c, ref _U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioLifetime3Array_Core(_result, numel, _a, _b, _c, ref _U,
                        extractor.pBoundsMode,
                        extractor.pMin,
                        extractor.pMax,
                        extractor.UseShiftValue ? extractor.pShift : null,
                        -1, error_buffer);
                    extractor = null;
                }

                if (rc == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Values are laid out row by row: cell (ir, ic) takes _result[ir * ncols + ic].
                // For a 2x3 range, _result[4] lands in row 1, column 1.
                DevExpress.Spreadsheet.CellValue[,] output_cellvalue = new DevExpress.Spreadsheet.CellValue[nrows, ncols];

                int index = 0;

                // The loops read nrows * ncols entries, so numel must be at least that product for
                // index to stay in range.
                for (int ir = 0; ir < nrows; ir++)
                {
                    // Each array element goes through Utils.return_distrib_value, whereas the
                    // scalar path applies its own infinity checks above.
                    for (int ic = 0; ic < ncols; ic++)
                        output_cellvalue[ir, ic] = Utils.return_distrib_value(_result[index++]);
                }

                return output_cellvalue;
            }
        }

        /// <summary>
        /// Returns the same name for every culture, so the formula name is not localized.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
