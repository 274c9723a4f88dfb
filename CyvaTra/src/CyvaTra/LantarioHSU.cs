/*
 * Provides a spreadsheet function that reads mu, sigma and an optional U from its cell arguments
 * and passes them to native routines in ModelRisk_CoreForLIB.dll. Evaluate checks each argument in
 * order and lets CDistrExtendedParams parse anything after U. It then calls the scalar or the
 * array native entry point, depending on how many cells the formula covers. A native failure is
 * reported through a byte buffer shared by the whole class and turned into text, and successful
 * results are mapped to spreadsheet values before they are returned.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioHSU : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Number of leading arguments before U. It is also the index of U in the argument list, so
        /// with 2 here U sits at index 2 and any extended arguments start at index 3.
        /// </summary>
        public static int BaseParametersCount = 2;

        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// One buffer shared by every instance and every call of this class. The native routines
        /// write their error text into it, and Utils.ReturnErrorStr reads it back when a call
        /// returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Scalar entry point: writes one result to rc and returns 0 on failure. The bound, min,
        /// max and shift arrays default to null and idTwister defaults to -1, which matches the
        /// call Evaluate makes when there are no extended arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHS_Core(out double rc, double mu, double sigma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: fills rc with rc_len values in a single native call. It is used when
        /// the formula spans more than one cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHSArray_Core(double[] rc, int rc_len, double mu, double sigma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioHSU";
        public LantarioHSU()
        {
            // Seven argument slots: the first three are declared without the Optional attribute
            // and the last four with it. ConvertEmptyValueToZero is off so that an empty cell
            // reaches Evaluate as empty rather than 0, which lets Utils.param_is_missing detect an
            // omitted U.
            this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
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
        /// Not volatile, so the engine recalculates the cell only when its inputs change, not on
        /// every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Returns an error string as soon as an argument fails to parse, so the native code is
        /// never reached with partly parsed input.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double mu = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref mu)) { return "Error: mu is not valid"; }
            double sigma = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref sigma)) { return "Error: sigma is not valid"; }
            // -1.0 is what the native call receives when U is not supplied or its cell is empty.
            double U = -1.0;

            CDistrExtendedParams additional_params = null;
            // With exactly two arguments this block is skipped and additional_params stays null.
            // That selects the native calls that receive null bound, min, max and shift arrays.
            if (parameters.Count > (BaseParametersCount))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) { return "Error: U is not valid"; }
                }
                // Extended arguments are parsed only when something follows U. The whole list and
                // the base count are passed so that CDistrExtendedParams can find them itself.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    additional_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result ends evaluation with the message held in
                    // additional_params.Error.
                    if (!additional_params.ReflectDistribBounds()) return additional_params.Error;

                    if (additional_params.IsAllowedFixedTwister())
                        if (additional_params.IsStaticValue()) //if --static is set - return fixed value and don't call function at all
                            return additional_params.GetStaticValue();
                }
            }

            int rows, columns;
            // rows and columns describe the range the formula occupies. cells_count both chooses
            // the scalar path and sizes the result array below.
            int cells_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            byte x_func_result = 0;

            if (cells_count == 1)
            {
                double rc;

                if (additional_params == null)
                {
                    x_func_result = LantarioHS_Core(out rc, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set. Otherwise null
                    // goes in its place, as in the call without extended arguments.
                    x_func_result = LantarioHS_Core(out rc, mu, sigma, ref U, additional_params.pBoundsMode, additional_params.pMin, additional_params.pMax, additional_params.UseShiftValue ? additional_params.pShift : null, -1, error_buffer);
                }

                // A return of 0 signals failure. The message is read from error_buffer, which was
                // handed to this same call.
                if (x_func_result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The native result uses double.MaxValue and double.MinValue as markers. These are
                // tested before the general infinity check so that each maps to its own Utils
                // constant, and any other infinite value becomes INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;
            }

            // One slot per output cell, filled by one native call.
            double[] rcArray = new double[cells_count];

            if (additional_params == null)
            {
                x_func_result = LantarioHSArray_Core(rcArray, cells_count, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                x_func_result = LantarioHSArray_Core(rcArray, cells_count, mu, sigma, ref U, additional_params.pBoundsMode, additional_params.pMin, additional_params.pMax, additional_params.UseShiftValue ? additional_params.pShift : null, -1, error_buffer);
            }

            if (x_func_result == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The flat result is laid out row by row: for a 2 by 3 range, rcArray[0..2] fill row 0
            // and rcArray[3..5] fill row 1. The loop reads rows times columns entries, so it
            // relies on cells_count equalling that product.
            DevExpress.Spreadsheet.CellValue[,] valueArray = new DevExpress.Spreadsheet.CellValue[rows, columns];
            int cntr = 0;
            for (int i = 0; i < rows; i++)
            {
                // Each value goes through Utils.return_distrib_value instead of the marker checks
                // used on the single-cell path.
                for (int j = 0; j < columns; j++) valueArray[i, j] = Utils.return_distrib_value(rcArray[cntr++]);
            }

            return valueArray;
        }

        /// <summary>
        /// Returns the same name whatever culture is requested.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
