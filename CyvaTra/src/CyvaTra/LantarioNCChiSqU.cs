/*
 * Exposes a spreadsheet custom function whose value comes from a native library, given two
 * required numbers nu and NCP, an optional U and four optional trailing arguments. Evaluate
 * validates nu and NCP, reads U when present, and builds CDistrExtendedParams only when arguments
 * follow U. It sizes the result to the selected output range and calls the scalar native entry
 * point for one cell and the array entry point for more. Native error text passes through a static
 * buffer common to all instances.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioNCChiSqU : ICustomFunction
    {
        /// <summary>
        /// Scalar native call: a returned 0 signals failure. Otherwise rc holds the value. U is by
        /// reference, and the four arrays are null when no extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNCChiSq_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNCChiSq_Core(out double rc, double nu, double NCP, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                              int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array native call: it fills rc, which Evaluate allocates to exactly rc_len elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNCChiSqArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNCChiSqArray_Core(double[] rc, int rc_len, double nu, double NCP, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                              int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// One buffer serves the whole class, so every evaluation writes into the same bytes.
        /// ReturnErrorStr has to read it right after the failed call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioNCChiSqU";
        /// <summary>
        /// With two base values, U is at index 2 and extended arguments begin at index 3. The same
        /// number tells CDistrExtendedParams where to start.
        /// </summary>
        public static int BaseParametersCount = 2;
        private readonly ParameterInfo[] functionParameters;

        public LantarioNCChiSqU()
        {
            // There are seven slots: nu, NCP, U, then four optional arguments. Empty values are
            // not converted to zero, so a blank argument can still be detected as missing.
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
        /// Not volatile, so it is recalculated only when inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extPars = null;
            double nu = 0;
            // nu is checked before NCP, and a failure in either returns its own named error
            // without reading later arguments.
            if (!Utils.coerce_to_double(parameters[0], ref nu))
                return "Error: nu is not valid";

            double NCP = 0;
            if (!Utils.coerce_to_double(parameters[1], ref NCP))
                return "Error: NCP is not valid";

            // -1 is the U the native call receives when none is supplied.
            double U = -1;
            // At least three arguments means index 2 exists. An empty cell there keeps the -1
            // default.
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // A fourth argument is required to build extended parameters. Otherwise the native
                // calls get null for all four arrays.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    extPars = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extPars.ReflectDistribBounds())
                        return extPars.Error;

                    // A fixed twister with a static value returns GetStaticValue at once. The
                    // native call and the output-range handling are both skipped.
                    if (extPars.IsAllowedFixedTwister())
                        if(extPars.IsStaticValue())
                            return extPars.GetStaticValue();
                }
            }

            // test if client've selected range with more than 1 cell
            int rowCount;
            int columnCount;
            // The number of selected output cells picks the path: one cell gives a scalar, and
            // more gives an array shaped rowCount by columnCount.
            int rc_len = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);
            byte rc = 0;

            if (rc_len == 1)
            {
                double calcedVal = 0;
                if (extPars == null)
                {
                    rc = LantarioNCChiSq_Core(out calcedVal, nu, NCP, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift data goes to native code only when UseShiftValue is set, and the
                    // twister id is fixed at -1. extPars is dropped after the call.
                    rc = LantarioNCChiSq_Core(out calcedVal, nu, NCP, ref U, extPars.pBoundsMode, extPars.pMin, extPars.pMax, extPars.UseShiftValue ? extPars.pShift : null, -1, error_buffer);
                    extPars = null;
                }

                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The exact MaxValue and MinValue sentinels are checked before the general
                    // infinity test, giving the positive and negative markers. Other infinite
                    // results map to INFINITE_ALL, and finite ones are returned unchanged.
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
                    rc = LantarioNCChiSqArray_Core(rc_array, rc_len, nu, NCP, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioNCChiSqArray_Core(rc_array, rc_len, nu, NCP, ref U, extPars.pBoundsMode, extPars.pMin, extPars.pMax, extPars.UseShiftValue ? extPars.pShift : null, -1, error_buffer);
                    extPars = null;
                }
                // On failure the array is discarded and only the error string is returned.
                if (rc == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                CellValue[,] result = new CellValue[rowCount, columnCount];
                int index = 0;
                // Row-major unpacking: in a 2 x 2 range, cell [1,1] reads rc_array[3]. Each value
                // is converted by return_distrib_value, not by the scalar branch's infinity
                // checks.
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < columnCount; j++)
                        result[i, j] = Utils.return_distrib_value(rc_array[index++]);
                }
                return result;
            }
        }

        /// <summary>
        /// The name is the same for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
