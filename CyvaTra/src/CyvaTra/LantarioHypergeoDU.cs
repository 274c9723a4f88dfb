/*
 * Provides a spreadsheet function that takes s, n and M plus an optional U and forwards them to
 * native routines in ModelRisk_CoreForLIB.dll. Evaluate parses the three leading values, reads U
 * when present, and hands any further arguments to CDistrExtendedParams for bounds and shift
 * settings. The number of cells the formula occupies decides between a single-value native call
 * and an array call that fills the whole range. Errors from the native side come back through a
 * class-wide byte buffer, and numeric results are converted to spreadsheet cell values.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioHypergeoDU : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Count of leading arguments s, n and M. It doubles as the index of U, so U is read from
        /// index 3 and extended arguments begin at index 4.
        /// </summary>
        public static int BaseParametersCount = 3;

        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Shared by all instances and calls of this class. Each native call receives it to write
        /// error text into, and it is read back only when that call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Single-result entry point: writes the value to rc and returns 0 on failure. Its defaults
        /// for the optional arrays and idTwister match the call Evaluate makes when no extended
        /// arguments are given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHypergeoD_Core(out double rc, double s, double n, double M, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Multi-result entry point: writes rc_len values into rc in one call. It is used for
        /// formulas that span several cells.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHypergeoDArray_Core(double[] rc, int rc_len, double s, double n, double M, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioHypergeoDU";
        public LantarioHypergeoDU()
        {
            // Eight argument slots: four declared without the Optional attribute, followed by four
            // with it. Empty cells are not converted to zero, so Utils.param_is_missing can tell
            // that U was left blank.
            this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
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
        /// Reported as non-volatile, so the engine reruns Evaluate only when an input changes.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Each argument is checked in turn, and the first that fails produces an error string
        /// naming it, such as "Error: s is not valid". Nothing is sent to native code until every
        /// check passes.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double s = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref s)) { return "Error: s is not valid"; }
            double n = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref n)) { return "Error: n is not valid"; }
            double M = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref M)) { return "Error: M is not valid"; }
            // Sent to the native call as -1.0 whenever U is not given or its cell is empty.
            double U = -1.0;

            CDistrExtendedParams additional_params = null;
            // When only s, n and M are supplied, this block is skipped and additional_params stays
            // null. The native calls then get null for all four optional arrays.
            if (parameters.Count > (BaseParametersCount))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) { return "Error: U is not valid"; }
                }
                // Extended arguments exist only when there are more than four arguments.
                // CDistrExtendedParams receives the full list and the base count to locate them.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    additional_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds cannot be applied, the message in additional_params.Error is
                    // returned and no native call happens.
                    if (!additional_params.ReflectDistribBounds()) return additional_params.Error;

                    if (additional_params.IsAllowedFixedTwister())
                        if (additional_params.IsStaticValue()) //if --static is set - return fixed value and don't call function at all
                            return additional_params.GetStaticValue();
                }
            }

            int rows, columns;
            // Reads the dimensions of the range the formula is entered in. A single-cell result
            // takes the scalar path, and anything larger uses cells_count as the array length.
            int cells_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            byte x_func_result = 0;

            if (cells_count == 1)
            {
                double rc;

                if (additional_params == null)
                {
                    x_func_result = LantarioHypergeoD_Core(out rc, s, n, M, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is true. Otherwise null is
                    // passed, so the native code sees no shift.
                    x_func_result = LantarioHypergeoD_Core(out rc, s, n, M, ref U, additional_params.pBoundsMode, additional_params.pMin, additional_params.pMax, additional_params.UseShiftValue ? additional_params.pShift : null, -1, error_buffer);
                }

                // Zero from the native call means failure. The error text it wrote into
                // error_buffer is returned as the cell value.
                if (x_func_result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // double.MaxValue and double.MinValue from the native code are turned into
                // Utils.INFINITE_POSITIVE and INFINITE_NEGATIVE. They are checked before
                // Utils.is_infinity, so only other infinite values fall through to INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;
            }

            // Sized to the number of output cells and filled by the single array call below.
            double[] rcArray = new double[cells_count];

            if (additional_params == null)
            {
                x_func_result = LantarioHypergeoDArray_Core(rcArray, cells_count, s, n, M, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                x_func_result = LantarioHypergeoDArray_Core(rcArray, cells_count, s, n, M, ref U, additional_params.pBoundsMode, additional_params.pMin, additional_params.pMax, additional_params.UseShiftValue ? additional_params.pShift : null, -1, error_buffer);
            }

            if (x_func_result == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Values are placed in row-major order, so in a 3 by 2 range rcArray[0] and rcArray[1]
            // form row 0 and rcArray[4] and rcArray[5] form row 2. The loop consumes rows times
            // columns values, so it assumes cells_count matches that product.
            DevExpress.Spreadsheet.CellValue[,] valueArray = new DevExpress.Spreadsheet.CellValue[rows, columns];
            int cntr = 0;
            for (int i = 0; i < rows; i++)
            {
                // Array elements are converted by Utils.return_distrib_value rather than by the
                // three marker checks used for a single cell.
                for (int j = 0; j < columns; j++) valueArray[i, j] = Utils.return_distrib_value(rcArray[cntr++]);
            }

            return valueArray;
        }

        /// <summary>
        /// The name returned is the same for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
