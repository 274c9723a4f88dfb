/*
 * Exposes a spreadsheet custom function that checks min and max, an optional U value and four
 * optional trailing arguments, then passes them to a native entry point that computes the result.
 * Evaluate uses the scalar native call when the output covers one cell and the array call
 * otherwise, spreading the array across the selected range row by row. A zero return byte from
 * native code means failure; the message is then read from a static buffer that every instance
 * shares.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioLogUniformU : ICustomFunction
    {
        /// <summary>
        /// Scalar entry point: the caller treats a nonzero return byte as success with the value in
        /// rc. U goes by reference, and the bounds, min, max and shift arrays are null when no
        /// extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioLogUniform_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogUniform_Core(out double rc, double min, double max, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                              int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array variant of the call above. It writes into rc, which Evaluate allocates with
        /// exactly rc_len elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioLogUniformArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogUniformArray_Core(double[] rc, int rc_len, double min, double max, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                              int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// There is one buffer for the whole class, not one per call. Any native call may overwrite
        /// it, so the error text has to be read before another evaluation runs.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioLogUniformU";
        /// <summary>
        /// Serves as the index of the U argument and as the offset given to CDistrExtendedParams.
        /// With 2, U sits at index 2 and extended arguments start at index 3.
        /// </summary>
        public static int BaseParametersCount = 2;
        private readonly ParameterInfo[] functionParameters;

        public LantarioLogUniformU()
        {
            // There are seven slots: min, max, U, then four optional arguments that
            // CDistrExtendedParams reads. ConvertEmptyValueToZero is off so an empty cell is not
            // passed as 0, which lets param_is_missing still detect it.
            functionParameters = new ParameterInfo[] {
           new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
           new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
           new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
           new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
           new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
           new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
           new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }};
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }
        /// <summary>
        /// Not volatile, so the cell is recomputed only when its inputs change, not on every
        /// recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extPars = null;
            double min = 0;
            // Both required bounds are coerced first. The first one that fails stops evaluation
            // and puts a text error in the cell.
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: min is not valid";

            double max = 0;
            if (!Utils.coerce_to_double(parameters[1], ref max))
                return "Error: max is not valid";

            // The native call receives -1 whenever U is absent or left empty.
            double U = -1;
            // A count of 3 or more means a U slot exists. That slot may still be empty, and then U
            // keeps -1.
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Only a fourth or later argument creates extPars. With exactly three arguments it
                // stays null and both native calls get null arrays.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    extPars = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extPars.ReflectDistribBounds())
                        return extPars.Error;

                    // A fixed twister with a static value short-circuits: GetStaticValue is
                    // returned as is, with no native call and no range fill, even when several
                    // cells are selected.
                    if (extPars.IsAllowedFixedTwister())
                        if(extPars.IsStaticValue())
                            return extPars.GetStaticValue();
                }
            }

            // test if client've selected range with more than 1 cell
            int rowCount;
            int columnCount;
            // rc_len is the number of output cells, and rowCount and columnCount give their shape.
            // A single cell takes the scalar branch.
            int rc_len = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);
            byte rc = 0;

            if (rc_len == 1)
            {
                double calcedVal = 0;
                if (extPars == null)
                {
                    rc = LantarioLogUniform_Core(out calcedVal, min, max, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is sent only when UseShiftValue is set, and the twister id
                    // is always -1. Nothing later reads extPars, so the reference is dropped.
                    rc = LantarioLogUniform_Core(out calcedVal, min, max, ref U, extPars.pBoundsMode, extPars.pMin, extPars.pMax, extPars.UseShiftValue ? extPars.pShift : null, -1, error_buffer);
                    extPars = null;
                }

                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Exact double.MaxValue and double.MinValue results become the positive and
                    // negative infinity markers before the general is_infinity test. Those two
                    // values therefore never reach the cell as plain numbers.
                    if (calcedVal == double.MaxValue) return Utils.INFINITE_POSITIVE;
                    if (calcedVal == double.MinValue) return Utils.INFINITE_NEGATIVE;
                    if (Utils.is_infinity(calcedVal)) return Utils.INFINITE_ALL;
                    return calcedVal;
                }
            }
            else
            {
                // use array functions
                double[] rc_array = new double[rc_len];
                if (extPars == null)
                {
                    rc = LantarioLogUniformArray_Core(rc_array, rc_len, min, max, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioLogUniformArray_Core(rc_array, rc_len, min, max, ref U, extPars.pBoundsMode, extPars.pMin, extPars.pMax, extPars.UseShiftValue ? extPars.pShift : null, -1, error_buffer);
                    extPars = null;
                }
                // If the array call fails, the whole range is dropped and the single error string
                // is returned instead.
                if (rc == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                CellValue[,] result = new CellValue[rowCount, columnCount];
                int index = 0;
                // Fills row-major, so index equals i * columnCount + j; in a 2 x 3 range, cell
                // [1,0] takes rc_array[3]. The loop reads rowCount * columnCount entries and
                // relies on rc_len being that product.
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < columnCount; j++)
                        result[i, j] = Utils.return_distrib_value(rc_array[index++]);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the same fixed name for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
