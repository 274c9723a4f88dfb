/*
 * Provides a spreadsheet function that takes s, n, M and max plus an optional U and passes them to
 * native routines in ModelRisk_CoreForLIB.dll. Evaluate parses the four leading values in order,
 * reads U if it is present, and uses CDistrExtendedParams to interpret any arguments that follow.
 * It may return a static value without any native call. Otherwise it chooses between a one-value
 * and a whole-range native call based on the size of the calling range. Native errors are read
 * from a class-wide buffer, and results are mapped to spreadsheet cell values.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioHypergeoMU : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Number of required leading values: s, n, M and max. It is also where U is looked up, at
        /// index 4, with extended arguments from index 5 on.
        /// </summary>
        public static int BaseParametersCount = 4;

        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// A single error buffer used by all instances of this class. The native routines fill it
        /// on failure, and Utils.ReturnErrorStr turns its contents into the returned text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Computes one value into rc and returns 0 if it fails. The optional arrays default to
        /// null and idTwister to -1, as used by the call without extended arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHypergeoM_Core(out double rc, double s, double n, double M, double max, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Fills rc with rc_len values at once. It is chosen when the formula covers more than one
        /// cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHypergeoMArray_Core(double[] rc, int rc_len, double s, double n, double M, double max, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioHypergeoMU";
        public LantarioHypergeoMU()
        {
            // Nine argument slots: five declared without the Optional attribute and four with it.
            // ConvertEmptyValueToZero is false, so an empty U cell stays empty and is recognised
            // by Utils.param_is_missing instead of being read as 0.
            this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.None){ConvertEmptyValueToZero = false},
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.None){ConvertEmptyValueToZero = false},
                                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.None){ConvertEmptyValueToZero = false},
                                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.None){ConvertEmptyValueToZero = false},
                                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.None){ConvertEmptyValueToZero = false},
                                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional){ConvertEmptyValueToZero = false}
            };
        }

        public string Name { get { return this.functionName; } }

        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Non-volatile: the cell is recalculated only when one of its inputs changes.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Validation stops at the first bad argument and returns a message naming it. The native
        /// routines are called only after s, n, M, max and any U have all converted to numbers.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double s = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref s)) { return "Error: s is not valid"; }
            double n = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref n)) { return "Error: n is not valid"; }
            double M = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref M)) { return "Error: M is not valid"; }
            double max = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref max)) { return "Error:  max is not valid"; }
            // Default handed to the native call when U is absent or blank.
            double U = -1.0;

            CDistrExtendedParams additional_params = null;
            // If only s, n, M and max are given, this block is skipped and additional_params
            // remains null. The native calls then receive null bound, min, max and shift arrays.
            if (parameters.Count > (BaseParametersCount))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) { return "Error: U is not valid"; }
                }
                // Extended arguments are parsed only when something follows U.
                // CDistrExtendedParams gets the full list and the base count so it can locate
                // them.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    additional_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // When the bounds cannot be reflected, evaluation stops with the text from
                    // additional_params.Error.
                    if (!additional_params.ReflectDistribBounds()) return additional_params.Error;

                    if (additional_params.IsAllowedFixedTwister())
                        if (additional_params.IsStaticValue()) //if --static is set - return fixed value and don't call function at all
                            return additional_params.GetStaticValue();
                }
            }

            int rows, columns;
            // Reads the height and width of the range the formula is entered in. cells_count
            // selects the scalar path when it is 1 and otherwise sizes the result array.
            int cells_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            byte x_func_result = 0;

            if (cells_count == 1)
            {
                double rc;

                if (additional_params == null)
                {
                    x_func_result = LantarioHypergeoM_Core(out rc, s, n, M, max, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The extended arrays are passed straight from additional_params. pShift goes
                    // in only when UseShiftValue is set, and null otherwise.
                    x_func_result = LantarioHypergeoM_Core(out rc, s, n, M, max, ref U, additional_params.pBoundsMode, additional_params.pMin, additional_params.pMax, additional_params.UseShiftValue ? additional_params.pShift : null, -1, error_buffer);
                }

                // A zero result means the native call failed. Its message is read from
                // error_buffer and returned instead of a number.
                if (x_func_result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The native code signals out-of-range results with double.MaxValue and
                // double.MinValue. These are tested first, so each maps to its own Utils constant,
                // and only other infinite values reach INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;
            }

            // Holds one value per cell of the range. The native array call writes all of them in
            // one pass.
            double[] rcArray = new double[cells_count];

            if (additional_params == null)
            {
                // With no extended arguments, the array call gets null for the bound, min, max and
                // shift arrays and -1 for idTwister, the same defaults as the scalar path.
                x_func_result = LantarioHypergeoMArray_Core(rcArray, cells_count, s, n, M, max, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                x_func_result = LantarioHypergeoMArray_Core(rcArray, cells_count, s, n, M, max, ref U, additional_params.pBoundsMode, additional_params.pMin, additional_params.pMax, additional_params.UseShiftValue ? additional_params.pShift : null, -1, error_buffer);
            }

            // Failure of the array call is handled like the scalar case: error_buffer text is
            // returned, and rcArray is not used.
            if (x_func_result == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The values are copied row by row. For a 2 by 2 range, rcArray[0] and rcArray[1] fill
            // row 0, and rcArray[2] and rcArray[3] fill row 1. The loop reads rows times columns
            // entries, so cells_count must equal that product.
            DevExpress.Spreadsheet.CellValue[,] valueArray = new DevExpress.Spreadsheet.CellValue[rows, columns];
            int cntr = 0;
            for (int i = 0; i < rows; i++)
            {
                // Each element is passed through Utils.return_distrib_value. This differs from the
                // single-cell path, which applies the marker checks itself.
                for (int j = 0; j < columns; j++) valueArray[i, j] = Utils.return_distrib_value(rcArray[cntr++]);
            }

            return valueArray;
        }

        /// <summary>
        /// The same name is returned regardless of the culture passed in.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
