/*
 * Exposes a volatile spreadsheet function that samples from a native core, built from three
 * required numbers (mu, sigma, excesskurt), by calling into a native library through P/Invoke.
 * Evaluate first coerces the arguments. It then optionally reads U and the trailing bound and
 * shift arguments into CDistrExtendedParams, and asks Utils how many output cells the formula
 * covers. A single cell goes through the scalar native entry point, and its extreme results are
 * mapped to infinity markers. A range goes through the array entry point and is laid out row by
 * row into a CellValue grid. Both entry points signal failure by returning 0 and write their
 * message into one static buffer shared by the class.
 */
using System;
using System.Runtime.InteropServices;  // for DllImport - needed to call external DLL-s
using System.Globalization;
using System.Reflection;
using System.Collections;

using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that draws samples from the native LantarioNormalMix core. It returns
    /// one value for a single cell, or a rows-by-cols array when entered over a range.
    /// </summary>
    public class LantarioNormalMix : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Scalar entry point: it writes one sample to rc and returns 0 on failure, with the
        /// message left in error_bufer. Evaluate passes null for the four trailing arrays when no
        /// extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNormalMix_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalMix_Core(out double rc, double mu, double sigma, double excesskurt, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: it fills rc_len samples into rc in one native call. The trailing
        /// arguments and the 0-on-failure result match the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNormalMixArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalMixArray_Core(double[] rc, int rc_len, double mu, double sigma, double excesskurt, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Static, so one buffer is shared by every instance and every call of this function.
        /// Evaluate reads it only right after a native call has returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region Implementation of ICustomFunction
        /// <summary>
        /// Name under which the function is registered. Both Name and GetName return it, whatever
        /// the culture.
        /// </summary>
        private string functionName = "LantarioNormalMix";

        /// <summary>
        /// Eight value slots: mu, sigma and excesskurt are required, followed by U and four more
        /// optional arguments.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Number of required arguments, which is also the index of U, so the arguments after U
        /// start at BaseParametersCount + 1. It must stay in step with the required slots in the
        /// constructor and the coercions in Evaluate.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioNormalMix()
        {
            // ConvertEmptyValueToZero is false on every slot, so an empty argument arrives as
            // empty rather than 0. This lets param_is_missing tell an omitted U from a U of zero.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.None){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.None){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.None){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}
                 };
        }

        // Implement ICustomFunction
        public string Name { get { return functionName; } }

        // Implement IFunction.Parameters
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        // Implement IFunction.ReturnType
        DevExpress.Spreadsheet.Functions.ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        // Implement IFunction.Volatile
        bool IFunction.Volatile { get { return true; } }

        // Implement IFunction.Evaluate()
        DevExpress.Spreadsheet.Functions.ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null unless arguments beyond U are present. Later null checks use it to choose
            // between the plain native call and the bounded one.
            CDistrExtendedParams pDistrExtendedParams = null;

            double mu = 0;

            // A required argument that cannot be coerced ends evaluation at once, with an error
            // string shown in the cell instead of a number.
            if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: mu is not valid";

            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[1], ref sigma))
                return "Error: sigma is not valid";

            double excesskurt = 0;
            if (!Utils.coerce_to_double(parameters[2], ref excesskurt))
                return "Error: excesskurt is not valid";

            // U keeps -1 when the fourth argument is absent or empty. It is passed by ref, so the
            // native core may write to it, but nothing here reads it back.
            double U = -1;
            // A Count of at least 4 means a U slot exists; with exactly 3 arguments all optional
            // handling is skipped.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";

                // Only a fifth argument or more (Count > 4) brings in the extended bound and shift
                // parameters. CDistrExtendedParams receives the whole list together with
                // BaseParametersCount.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    pDistrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result aborts with the object's Error text before any sampling
                    // happens.
                    if (!pDistrExtendedParams.ReflectDistribBounds())
                        return pDistrExtendedParams.Error;

                    // When both checks pass, the call returns GetStaticValue directly and never
                    // reaches the native library.
                    if (pDistrExtendedParams.IsAllowedFixedTwister())
                        if (pDistrExtendedParams.IsStaticValue())
                            return pDistrExtendedParams.GetStaticValue();
                }
            }

            int rows = 1, cols = 1;
            // rows and cols describe the range the formula covers, and count picks the branch:
            // exactly 1 gives a single value, and anything else takes the array path.
            int count = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte result = 0;

            if (count == 1)
            {
                double rc;

                if (pDistrExtendedParams == null)
                {
                    // No extended parameters, so the bound, min, max and shift arrays are all null
                    // and the twister id is -1.
                    result = LantarioNormalMix_Core(out rc, mu, sigma, excesskurt, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is passed only when UseShiftValue is set; otherwise null takes its
                    // place.
                    result = LantarioNormalMix_Core(out rc, mu, sigma, excesskurt, ref U, pDistrExtendedParams.pBoundsMode, pDistrExtendedParams.pMin, pDistrExtendedParams.pMax
                                                , pDistrExtendedParams.UseShiftValue ? pDistrExtendedParams.pShift : null
                                                , -1, error_buffer);
                    pDistrExtendedParams = null;
                }

                if (result == 0)
                {
                    // A 0 result means the native call failed, and ReturnErrorStr turns the shared
                    // error buffer into the value returned to the cell.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Double.MaxValue becomes INFINITE_POSITIVE, Double.MinValue becomes
                    // INFINITE_NEGATIVE, and any other value that is_infinity accepts becomes
                    // INFINITE_ALL. The two exact comparisons run first, so those two values never
                    // reach is_infinity.
                    if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                        else if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                    // A finite sample is returned as a plain number, converted implicitly to
                    // ParameterValue.
                    return rc;
                }
            }
            else
            {
                // Sized to count so that the native array call can fill it in a single pass.
                double[] rc = new double[count];

                if (pDistrExtendedParams == null)
                {
                    result = LantarioNormalMixArray_Core(rc, count, mu, sigma, excesskurt, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result = LantarioNormalMixArray_Core(rc, count, mu, sigma, excesskurt, ref U, pDistrExtendedParams.pBoundsMode, pDistrExtendedParams.pMin, pDistrExtendedParams.pMax
                                , pDistrExtendedParams.UseShiftValue ? pDistrExtendedParams.pShift : null
                                , -1, error_buffer);
                    pDistrExtendedParams = null;
                }
                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Each element goes through return_distrib_value, not through the sentinel
                    // checks of the scalar branch.
                    var retVal = new CellValue[rows, cols];
                    // Populate the array to pass back
                    int count2 = 0;
                    // Row-major fill: for a 2-by-3 range, rc[0..2] go to row 0 and rc[3..5] to row
                    // 1. The loop reads rows*cols elements, so it relies on count being at least
                    // rows*cols.
                    for (int i = 0; i < rows; i++)
                        for (int j = 0; j < cols; j++)
                            retVal[i, j] = Utils.return_distrib_value(rc[count2++]);
                    // Returned as a two-dimensional CellValue array with the rows-by-cols shape of
                    // the output range.
                    return retVal;
                }
            }
        }

        // Implement IFunction.GetName()
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // culture is not used, so every locale gets the same name.
            return functionName;
        }
        #endregion
    }
}
