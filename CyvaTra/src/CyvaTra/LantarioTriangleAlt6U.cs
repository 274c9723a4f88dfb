/*
 * Exposes a spreadsheet custom function built on three value and probability pairs, with an
 * optional U and extended bound or shift arguments, and computes its result through a native entry
 * point. Evaluate converts the six pair arguments in order, returning a named error string at the
 * first that fails. It then reads U from index BaseParametersCount and builds CDistrExtendedParams
 * when arguments follow U; those can end evaluation with an error or a static value. Otherwise one
 * native call fills a single double or an array sized to the formula's output cells. The result
 * becomes a double, a Utils infinity marker or a row-major CellValue grid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioTriangleAlt6U : ICustomFunction
    {
        /// <summary>
        /// Argument descriptors created once in the constructor and exposed through
        /// IFunction.Parameters.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Single-value native call taking the six pair values in order; a returned byte of 0 means
        /// failure, with text expected in error_bufer. U is passed by reference, so the native side
        /// may write to it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        unsafe public static extern byte LantarioTriangleAlt6_Core(out double rc, double value1, double probability1, double value2, double probability2, double value3, double probability3, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array counterpart that fills rc, sized rc_len, in one call, with the same failure
        /// convention and optional arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        unsafe public static extern byte LantarioTriangleAlt6Array_Core(double[] rc, int rc_len, double value1, double probability1, double value2, double probability2, double value3, double probability3, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        private string functionName = "LantarioTriangleAlt6U";
        /// <summary>
        /// Static buffer shared by every instance and evaluation; Evaluate reads it only right
        /// after a native call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Six pair arguments come first, so U is index 6 and extended arguments occupy indices 7
        /// to 10.
        /// </summary>
        public static Int32 BaseParametersCount = 6;

        /// <summary>
        /// Initializes a new instance of the <see cref="LantarioTriangleAlt6U"/> class.
        /// </summary>
        public LantarioTriangleAlt6U()
        {
            // Eleven slots: six pair values, U, then four optional extended ones.
            // ConvertEmptyValueToZero is false so an empty U cell stays empty and param_is_missing
            // can detect it.
            functionParameters = new[]
            {
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                };
        }

        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Double; }
        }

        /// <summary>
        /// false marks the function as non-volatile to the spreadsheet engine.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        unsafe ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? pExtendedParams = null;

            double value1 = 0.0;

            // The pairs are read strictly in order; value1 failing returns its message without
            // looking at probability1 or later arguments.
            if (!Utils.coerce_to_double(parameters[0], ref value1))
                return "Error: value1 is not valid";

            double probability1 = 0.0;

            if (!Utils.coerce_to_double(parameters[1], ref probability1))
                return "Error: probability1 is not valid";

            double value2 = 0.0;

            if (!Utils.coerce_to_double(parameters[2], ref value2))
                return "Error: value2 is not valid";

            double probability2 = 0.0;

            if (!Utils.coerce_to_double(parameters[3], ref probability2))
                return "Error: probability2 is not valid";

            double value3 = 0.0;

            if (!Utils.coerce_to_double(parameters[4], ref value3))
                return "Error: value3 is not valid";

            double probability3 = 0.0;

            if (!Utils.coerce_to_double(parameters[5], ref probability3))
                return "Error: probability3 is not valid";

            // Default U of -1.0 reaches the native call when only the six pair arguments are given
            // or the seventh is missing.
            double U = -1.0;
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid"; ;
                }

                // Extended handling needs at least one argument past U. With 8 arguments, 8 > 7,
                // so CDistrExtendedParams is built; with exactly 7 it stays null and null bounds
                // and shift are passed.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    pExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // On failure the object's Error text is returned as the formula result and no
                    // native call happens.
                    if (!pExtendedParams.ReflectDistribBounds())
                        return pExtendedParams.Error;

                    // The early return needs both conditions; GetStaticValue then bypasses output
                    // cell counting and the native routines.
                    if (pExtendedParams.IsAllowedFixedTwister())
                    {
                        if (pExtendedParams.IsStaticValue())
                        {
                            return pExtendedParams.GetStaticValue();
                        }
                    }
                }
            }

            Int32 rows = 1, columns = 1;
            // Returns the count of cells covered by the formula and sets rows and columns to
            // match; the single-value path is taken only when the count is 1.
            Int32 rc_len = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            byte ret = 0;
            if (rc_len == 1)
            {
                double rc = 0;
                if (pExtendedParams == null)
                {
                    // Bounds, minima, maxima and shift are all null on this path, and idTwister is
                    // -1 as in every call in this class.
                    ret = LantarioTriangleAlt6_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is set; otherwise null
                    // is passed.
                    ret = LantarioTriangleAlt6_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U, pExtendedParams.pBoundsMode, pExtendedParams.pMin, pExtendedParams.pMax, pExtendedParams.UseShiftValue ? pExtendedParams.pShift : null, -1, error_buffer);
                    pExtendedParams = null;
                }

                // A 0 return means the native side failed; the message comes from the shared
                // static buffer.
                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Exact double.MaxValue and double.MinValue are tested before is_infinity, so they
                // yield the signed markers and only other infinite values become INFINITE_ALL.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                else
                    return rc;
            }
            else
            {
                // Array length equals the cell count from GetOutputCellsCount.
                double[] rc = new double[rc_len];

                if (pExtendedParams == null)
                {
                    ret = LantarioTriangleAlt6Array_Core(rc, rc_len, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Same arguments as the single-value call, with the output array and its
                    // length in front.
                    ret = LantarioTriangleAlt6Array_Core(rc, rc_len, value1, probability1, value2, probability2, value3, probability3, ref U, pExtendedParams.pBoundsMode, pExtendedParams.pMin, pExtendedParams.pMax, pExtendedParams.UseShiftValue ? pExtendedParams.pShift : null, -1, error_buffer);
                    pExtendedParams = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Row-major fill from rc: uu counts across the columns of a row before moving
                // down. For 2 rows by 2 columns, rc[0] and rc[1] fill row 0 and rc[2] and rc[3]
                // fill row 1, each through Utils.return_distrib_value.
                var result = new DevExpress.Spreadsheet.CellValue[rows, columns];
                int uu = 0;
                for (int ee = 0; ee < rows; ++ee)
                {
                    for (int ii = 0; ii < columns; ++ii)
                        result[ee, ii] = Utils.return_distrib_value(rc[uu++]);
                }
                return result;
            }
        }

        /// <summary>
        /// Gets the name in the specific culture.
        /// </summary>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        string IFunction.GetName(CultureInfo culture)
        {
            // The name does not vary with culture; the argument is not read.
            return functionName;
        }
    }
}
