/*
 * Implements the LantarioHypergeoU spreadsheet function by handing the n, D and M arguments, an
 * optional U, and optional bounds and twister arguments to a native library. Evaluate first turns
 * the arguments into doubles, then builds a CDistrExtendedParams from any trailing arguments,
 * which may reject them or answer with a static value before native code runs. Next it asks the
 * evaluation context how many output cells the formula covers and calls either the scalar or the
 * array native entry point. A failure is read back from the class-wide error_buffer. A success
 * becomes a number, an infinity marker string, or a CellValue grid filled row by row.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using HelpMarkup;

namespace CyvaTra
{
    /// <summary>
    /// DEVEXPRESS FUNCTION - LantarioHypergeoU(n, D, M [, U] [, Bounds] [, twister])
    /// </summary>
    public class LantarioHypergeoU : ICustomFunction
    {
        /// <summary>
        /// Count of leading numeric arguments (n, D, M), so index 3 is where U sits, and
        /// CDistrExtendedParams gets this offset to locate the bounds and twister arguments; it is
        /// public, static and writable, so changing it shifts every index Evaluate uses.
        /// </summary>
        public static int BaseParametersCount = 3;
        string functionName = "LantarioHypergeoU";
        private readonly ParameterInfo[] functionParameters;
        public LantarioHypergeoU()
        {
            // Argument slots are in the order Evaluate reads them; ConvertEmptyValueToZero = false
            // keeps blank cells from becoming 0, so Utils.param_is_missing can still tell an
            // omitted U from a zero.
            functionParameters = new ParameterInfo[]
            {
                 new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},

                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},

                 new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                  new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                  new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                  new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        /// <summary>
        /// Scalar entry point: a returned byte of 0 means failure with the message written into
        /// error_bufer, any other value means rc holds the result; passing null for the bound
        /// arrays and -1 for idTwister gives an unbounded call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioHypergeo_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHypergeo_Core(out double rc, double n, double D, double M, ref double U,
                                    int[] pBoundsMode = null,
                                    double[] pMin = null,
                                    double[] pMax = null,
                                    double[] pShiftValue = null,
                                    int idTwister = -1,
                                    byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: writes rc_len results into the caller-allocated rc array, with the
        /// same status byte and error buffer rules as the scalar call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioHypergeoArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHypergeoArray_Core(double[] rc, int rc_len, double n, double D, double M, ref double U,
                                    int[] pBoundsMode = null,
                                    double[] pMin = null,
                                    double[] pMax = null,
                                    double[] pShiftValue = null,
                                    int idTwister = -1,
                                    byte[] error_bufer = null);

        /// <summary>
        /// Static, so all instances and all calls of this function reuse one buffer; each native
        /// call may overwrite it, which is why the message is read immediately after the failing
        /// call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        /// <summary>
        /// Array return type lets Evaluate return a single number, an error string or a
        /// CellValue[,] from the same function.
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null unless more than four arguments arrive; null selects the native calls
            // with no bound or shift arrays.
            CDistrExtendedParams pe = null;

            double p1 = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref p1))
                return "Error: n is not valid";

            double p2 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref p2))
                return "Error: D is not valid";

            double p3 = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref p3))
                return "Error: M is not valid";

            // -1.0 is what U holds when it is absent or left blank; it goes to native code by ref.
            double p4 = -1.0;

            if (parameters.Count >= BaseParametersCount + 1) // there are optional parameters
            {
                // A blank U is skipped rather than rejected, so a caller can leave U empty and
                // still supply bounds or a twister after it.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref p4))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1) // <--- bounds or twister are used
                {
                    // Argument count is greater than four here, so index 4 onward holds bounds or
                    // twister data; a failed ReflectDistribBounds returns pe.Error as the cell
                    // result without touching native code.
                    pe = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pe.ReflectDistribBounds())
                        return pe.Error;

                    // Both checks must pass for the shortcut: the value from pe is returned
                    // directly and no native call is made.
                    if (pe.IsAllowedFixedTwister())
                        if (pe.IsStaticValue())
                            return pe.GetStaticValue();
                }
            }

            int rows;
            int columns;
            // calc_count is the number of cells the formula fills and also sets rows and columns
            // for the grid built below; 1 takes the scalar path.
            int calc_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            byte return_code = 0;

            if (calc_count == 1)
            {
                double retv;
                if (pe == null)
                {
                    return_code = LantarioHypergeo_Core(out retv, p1, p2, p3, ref p4, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when pe.UseShiftValue is set, otherwise null;
                    // idTwister is always -1 in these calls.
                    return_code = LantarioHypergeo_Core(out retv, p1, p2, p3, ref p4, pe.pBoundsMode, pe.pMin, pe.pMax, (pe.UseShiftValue ? pe.pShift : null), -1, error_buffer);
                    pe = null;
                }

                // A status of 0 turns error_buffer into the returned message; on success,
                // double.MaxValue and double.MinValue become the positive and negative infinity
                // markers and other infinities become INFINITE_ALL, checked in that order.
                if (return_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (retv == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (retv == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(retv))
                    return Utils.INFINITE_ALL;
                else
                    return retv;
            }
            else // array function output
            {
                // Sized to calc_count, which is also passed as rc_len, so the native call gets
                // exactly this many slots.
                double[] rc = new double[calc_count];

                if (pe == null)
                {
                    return_code = LantarioHypergeoArray_Core(rc, calc_count, p1, p2, p3, ref p4, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    return_code = LantarioHypergeoArray_Core(rc, calc_count, p1, p2, p3, ref p4, pe.pBoundsMode, pe.pMin, pe.pMax, (pe.UseShiftValue ? pe.pShift : null), -1, error_buffer);
                    pe = null;
                }

                if (return_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Filled row-major: rc[k] goes to cell (k / columns, k % columns), e.g. with 2
                    // rows and 3 columns rc[4] lands in [1,1]; the loop reads rows*columns values,
                    // so it relies on calc_count equalling that product.
                    CellValue[,] retv = new CellValue[rows, columns];

                    int k = 0;
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < columns; j++)
                            retv[i, j] = Utils.return_distrib_value(rc[k++]);

                    }

                    return retv;
                }

            }
        }

        /// <summary>
        /// The culture is ignored; the same name is returned for every locale.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

    }
}
