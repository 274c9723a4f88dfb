/*
 * Exposes a spreadsheet custom function that takes one required value a, an optional U and four
 * optional trailing arguments, and computes its result in a native library. Evaluate validates a,
 * reads U, and lets CDistrExtendedParams handle anything beyond U. It then asks the spreadsheet
 * how many output cells the call covers and uses either the scalar or the array native entry
 * point. Errors from native code are read back from a class-wide static buffer.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioMaxwellU : ICustomFunction
    {
        /// <summary>
        /// Single-value native call: a nonzero returned byte is taken as success, with the result
        /// in rc. U is passed by reference, and all four arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMaxwell_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMaxwell_Core(out double rc, double a, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                              int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array form: it fills rc, which the caller sizes to rc_len elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMaxwellArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMaxwellArray_Core(double[] rc, int rc_len, double a, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                              int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// This buffer is shared by every instance and every evaluation, and the native calls write
        /// their error text into it. ReturnErrorStr reads it straight after a failed call, before
        /// anything else can overwrite it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioMaxwellU";
        /// <summary>
        /// Here U lives at index 1 and extended arguments begin at index 2. CDistrExtendedParams
        /// also receives this value as its offset.
        /// </summary>
        public static int BaseParametersCount = 1;
        private readonly ParameterInfo[] functionParameters;

        public LantarioMaxwellU()
        {
            // There are six slots: a, U, then four optional arguments. With empty-to-zero
            // conversion turned off, a blank cell stays distinguishable as missing rather than
            // reading as 0.
            functionParameters = new ParameterInfo[] {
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
        /// False means the spreadsheet recomputes this function only when an input changes.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extPars = null;
            double a = 0;
            // Coercion failure on a returns a text error at once, before U or any later argument
            // is examined.
            if (!Utils.coerce_to_double(parameters[0], ref a))
                return "Error: a is not valid";

            // -1 is what reaches the native call when U is not given or is blank.
            double U = -1;
            // Two or more arguments means index 1 exists. Only a non-missing value there replaces
            // the default U.
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // A third argument is needed before extended parameters are built. Otherwise
                // extPars stays null and null arrays go to native code.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    extPars = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extPars.ReflectDistribBounds())
                        return extPars.Error;

                    // With a fixed twister and a static value, GetStaticValue is returned
                    // directly. This skips the native computation and also ignores the size of the
                    // selected range.
                    if (extPars.IsAllowedFixedTwister())
                        if(extPars.IsStaticValue())
                            return extPars.GetStaticValue();
                }
            }

            // test if client've selected range with more than 1 cell
            int rowCount;
            int columnCount;
            // The output range decides the path: one cell gives a scalar, and anything larger
            // gives a rowCount by columnCount array.
            int rc_len = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);
            byte rc = 0;

            if (rc_len == 1)
            {
                double calcedVal = 0;
                if (extPars == null)
                {
                    rc = LantarioMaxwell_Core(out calcedVal, a, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift values are forwarded only when UseShiftValue is true, and -1 is always
                    // sent as the twister id. The cleared extPars is not used again.
                    rc = LantarioMaxwell_Core(out calcedVal, a, ref U, extPars.pBoundsMode, extPars.pMin, extPars.pMax, extPars.UseShiftValue ? extPars.pShift : null, -1, error_buffer);
                    extPars = null;
                }

                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The checks run in order: MaxValue gives INFINITE_POSITIVE, then MinValue
                    // gives INFINITE_NEGATIVE, and only then does is_infinity get a chance. A
                    // finite result is returned unchanged.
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
                    rc = LantarioMaxwellArray_Core(rc_array, rc_len, a, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioMaxwellArray_Core(rc_array, rc_len, a, ref U, extPars.pBoundsMode, extPars.pMin, extPars.pMax, extPars.UseShiftValue ? extPars.pShift : null, -1, error_buffer);
                    extPars = null;
                }
                // On failure no array is built, and the range receives just the error string.
                if (rc == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                CellValue[,] result = new CellValue[rowCount, columnCount];
                int index = 0;
                // Values are laid out row by row; for a 3 x 2 range, cell [2,1] gets rc_array[5].
                // Each value passes through return_distrib_value, not the scalar infinity checks.
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < columnCount; j++)
                        result[i, j] = Utils.return_distrib_value(rc_array[index++]);
                }
                return result;
            }
        }

        /// <summary>
        /// The name does not vary with culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
