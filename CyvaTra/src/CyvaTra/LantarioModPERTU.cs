/*
 * Exposes a spreadsheet custom function whose result comes from a native library, given four
 * required values (minimum, mode, maximum and gamma), an optional U and four optional trailing
 * arguments. Evaluate coerces the four values in order and stops at the first failure. It reads U
 * if one is present, and hands any later arguments to CDistrExtendedParams, whose bounds and shift
 * arrays are forwarded to native code. The number of output cells selects the scalar or the array
 * native call. Errors come back through a static buffer shared by all instances.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioModPERTU : ICustomFunction
    {
        /// <summary>
        /// Scalar native call: a return of 0 is treated as failure and anything else as success,
        /// with the result in rc. U is by reference; the four trailing arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioModPERT_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioModPERT_Core(out double rc, double minimum, double mode, double maximum, double gamma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                              int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array version: it receives a buffer of rc_len doubles allocated by Evaluate and fills it
        /// in one call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioModPERTArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioModPERTArray_Core(double[] rc, int rc_len, double minimum, double mode, double maximum, double gamma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                              int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// This is static, so all instances and evaluations write into the same bytes. The text of
        /// a failed call is converted by ReturnErrorStr immediately after that call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioModPERTU";
        /// <summary>
        /// With four base values, U sits at index 4 and extended arguments start at index 5. This
        /// is also the offset CDistrExtendedParams uses to find them.
        /// </summary>
        public static int BaseParametersCount = 4;
        private readonly ParameterInfo[] functionParameters;

        public LantarioModPERTU()
        {
            // There are nine slots: minimum, mode, maximum, gamma, U, then four optional
            // arguments. ConvertEmptyValueToZero is off on each one, so a blank argument arrives
            // as empty and param_is_missing can recognise it instead of seeing 0.
            functionParameters = new ParameterInfo[] {
           new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
           new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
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
        /// Non-volatile: the cell is recomputed only when one of its inputs changes.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extPars = null;
            double minimum = 0;
            // The four required values are checked in declaration order, and the first one that
            // fails to coerce returns its named error. Later values are not examined, so only one
            // message appears even if several are invalid.
            if (!Utils.coerce_to_double(parameters[0], ref minimum))
                return "Error: minimum is not valid";

            double mode = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mode))
                return "Error: mode is not valid";

            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[2], ref maximum))
                return "Error: maximum is not valid";

            double gamma = 0;
            if (!Utils.coerce_to_double(parameters[3], ref gamma))
                return "Error: gamma is not valid";

            // -1 is the value passed on when U is absent or blank.
            double U = -1;
            // Five or more arguments means a U slot exists. A blank U leaves the -1 default in
            // place.
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extended parameters are built only from a sixth argument onward. With five or
                // fewer, extPars stays null.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    extPars = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extPars.ReflectDistribBounds())
                        return extPars.Error;

                    // When a fixed twister is allowed and the value is static, GetStaticValue is
                    // returned with no native call. The result is one value even if a multi-cell
                    // range was selected.
                    if (extPars.IsAllowedFixedTwister())
                        if(extPars.IsStaticValue())
                            return extPars.GetStaticValue();
                }
            }

            // test if client've selected range with more than 1 cell
            int rowCount;
            int columnCount;
            // rc_len is the count of selected output cells, split into rowCount and columnCount.
            // Exactly one cell leads to the scalar branch.
            int rc_len = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);
            byte rc = 0;

            if (rc_len == 1)
            {
                double calcedVal = 0;
                if (extPars == null)
                {
                    rc = LantarioModPERT_Core(out calcedVal, minimum, mode, maximum, gamma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is omitted unless UseShiftValue is set, and -1 is always
                    // sent as the twister id. extPars is cleared because nothing afterwards reads
                    // it.
                    rc = LantarioModPERT_Core(out calcedVal, minimum, mode, maximum, gamma, ref U, extPars.pBoundsMode, extPars.pMin, extPars.pMax, extPars.UseShiftValue ? extPars.pShift : null, -1, error_buffer);
                    extPars = null;
                }

                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // double.MaxValue and double.MinValue are checked exactly before the broader
                    // is_infinity test, so they map to INFINITE_POSITIVE and INFINITE_NEGATIVE
                    // rather than INFINITE_ALL. Any other finite value is returned as a number.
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
                    rc = LantarioModPERTArray_Core(rc_array, rc_len, minimum, mode, maximum, gamma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioModPERTArray_Core(rc_array, rc_len, minimum, mode, maximum, gamma, ref U, extPars.pBoundsMode, extPars.pMin, extPars.pMax, extPars.UseShiftValue ? extPars.pShift : null, -1, error_buffer);
                    extPars = null;
                }
                // A failed array call returns one error string in place of the whole range.
                if (rc == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                CellValue[,] result = new CellValue[rowCount, columnCount];
                int index = 0;
                // The flat array is unpacked row-major, so index equals i * columnCount + j; in a
                // 4 x 2 range, cell [3,0] reads rc_array[6]. The loop consumes rowCount *
                // columnCount values, matching rc_len as reported by GetOutputCellsCount.
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < columnCount; j++)
                        result[i, j] = Utils.return_distrib_value(rc_array[index++]);
                }
                return result;
            }
        }

        /// <summary>
        /// Always returns the fixed function name, whatever the culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
