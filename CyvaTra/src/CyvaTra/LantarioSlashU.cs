/*
 * Exposes a spreadsheet custom function that returns distribution values from a native core
 * library, using mode and scale plus an optional U and optional extended arguments. Evaluate
 * validates mode and scale, reads U, and passes any trailing arguments to CDistrExtendedParams for
 * bounds, shift or a fixed result. The number of cells the formula covers then picks the scalar or
 * the array native call. A zero return byte is turned into the message left in a static buffer
 * shared by all calls. Single results are checked for infinity sentinels, and array results fill a
 * rows-by-cols grid in row-major order.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioSlashU : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioSlashU";
        public LantarioSlashU()
        {
            // Declares seven float parameters. Three lack UseDefaultValue and four have it, all
            // with ConvertEmptyValueToZero off, so empty cells reach Evaluate as empty rather than
            // zero.
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo( ParameterType.Float ) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Float) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.Float ) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.Float, ParameterAttributes.UseDefaultValue ) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.Float, ParameterAttributes.UseDefaultValue ) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.Float, ParameterAttributes.UseDefaultValue ) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.Float, ParameterAttributes.UseDefaultValue ) { ConvertEmptyValueToZero = false }

              };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }

        /// <summary>
        /// One buffer for all instances and calls. Native calls get it for error text, and
        /// ReturnErrorStr reads it back right after a zero return from the same call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Counts the arguments before U, here 2, so U is argument index 2 and extended arguments
        /// begin after it.
        /// </summary>
        static public int BaseParametersCount = 2;
        /// <summary>
        /// Returns a single value through rc and takes U by reference. The four optional arrays are
        /// null when no extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioSlash_Core")]
        static public extern byte LantarioSlash_Core(out double rc, double mode, double scale, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Fills rc with rc_len values, and the caller owns and sizes the array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioSlashArray_Core")]
        static public extern byte LantarioSlashArray_Core(double[] rc, int rc_len, double mode, double scale, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        ParameterType IFunction.ReturnType { get { return ParameterType.Float; } }

        /// <summary>
        /// Non-volatile, so the result is reused until an input changes.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }


        /// <summary>
        /// Argument checks run in order and return at the first invalid one, before any native work
        /// or output sizing.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extended_params = null;
            double mode = 0;
            if (!Utils.coerce_to_double(parameters[0], ref mode))
                return "Error: mode is not valid";

            double scale = 0;
            if (!Utils.coerce_to_double(parameters[1], ref scale))
                return "Error: scale is not valid";

            // Stays -1 for a missing or empty U, and that -1 is what reaches the native call.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1) //default value of twister is declared
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1) //extended distribution parameters declared also
                {
                    // Created only when more than three arguments are given. A failed bounds check
                    // returns its Error text.
                    extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extended_params.ReflectDistribBounds())
                        return extended_params.Error;

                    // Returns a static value directly when the twister is fixed, without touching
                    // the native code.
                    if (extended_params.IsAllowedFixedTwister()) //if twister declared as const value
                        if (extended_params.IsStaticValue())
                            return extended_params.GetStaticValue();
                }
            }

            int rows = 1;
            int cols = 1;
            // Takes rows and cols from the output range, and 1 cell selects the scalar branch.
            int n_cells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte rc = 0;

            if (n_cells == 1) //we should return one value
            {
                double time = 0;
                if (extended_params == null)
                {
                    rc = LantarioSlash_Core(out time, mode, scale, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Forwards the shift array only when UseShiftValue is set. idTwister is passed
                    // as -1.
                    rc = LantarioSlash_Core(out time, mode, scale, ref U, extended_params.pBoundsMode,
                          extended_params.pMin, extended_params.pMax, extended_params.UseShiftValue ? extended_params.pShift : null, -1, error_buffer);
                    extended_params = null;
                }
                // A zero return code is failure, and the text comes from error_buffer as filled by
                // this call.
                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                //check whether time is INFINITE_POSITIVE, INFINITE_NEGATIVE or INFINITE_UNDEFINED
                if (time == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                // Extreme doubles stand for infinity. Double.MaxValue gives INFINITE_POSITIVE and
                // Double.MinValue gives INFINITE_NEGATIVE, and any other infinite value gives
                // INFINITE_ALL.
                if (time == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(time))
                    return Utils.INFINITE_ALL;
                return time;
            }//we should return array

            // Has the same length as the rc_len argument below.
            double[] rc_array = new double[n_cells];
            if (extended_params == null)
            {
                rc = LantarioSlashArray_Core(rc_array, n_cells, mode, scale, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                rc = LantarioSlashArray_Core(rc_array, n_cells, mode, scale, ref U, extended_params.pBoundsMode, extended_params.pMin,
                      extended_params.pMax, extended_params.UseShiftValue ? extended_params.pShift : null, -1, error_buffer);
                extended_params = null;
            }
            if (rc == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            CellValue[,] vals = new CellValue[rows, cols];
            int ind = 0;
            // Copies row by row. For 2 rows by 2 cols the order is [0,0], [0,1], [1,0], [1,1],
            // taking rc_array[0] to rc_array[3].
            for (int i = 0; i < rows; ++i)
            {
                for (int j = 0; j < cols; ++j)
                    vals[i, j] = Utils.return_distrib_value(rc_array[ind++]);
            }
            return vals;
        }

        /// <summary>
        /// Gives the same fixed name whatever the culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
