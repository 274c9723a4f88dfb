/*
 * Turns a worksheet call with four distribution parameters into random samples from a native
 * engine, returning either one value or a block of values. Evaluate reads each required argument
 * as a double, then reads an optional U, then builds extended settings when more arguments follow.
 * It asks the evaluation context how many cells the formula covers. With one cell it calls the
 * scalar entry point and maps extreme results to special markers. With several cells it calls the
 * array entry point and lays the results out over the covered rows and columns. Native failures
 * come back as text read from a static error buffer that every call shares.
 */
using DevExpress.Spreadsheet.Functions;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that draws a sample from the native LantarioJohnsonU engine. Four
    /// required arguments (alpha1, alpha2, beta, gamma), then an optional U and further optional
    /// extended settings.
    /// </summary>
    public class LantarioJohnsonU : ICustomFunction
    {
        /// <summary>
        /// Name and GetName both return this string, whatever culture is passed in, so the function
        /// is registered and shown under one fixed name.
        /// </summary>
        string functionName = "LantarioJohnsonU";
        readonly ParameterInfo[] functionParameters = null;

        public LantarioJohnsonU()
        {
            // The order here must match the indexes Evaluate reads: 0 to 3 are the required
            // alpha1, alpha2, beta and gamma, 4 is U, and 5 to 8 are extended settings.
            // ConvertEmptyValueToZero is false on each one, so an empty argument reaches Evaluate
            // as it is and not as zero.
            functionParameters = new ParameterInfo[] {
                   new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                   new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                   new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                   new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                   new ParameterInfo(ParameterType.Value, ParameterAttributes.IsOptional){ ConvertEmptyValueToZero = false },
                   new ParameterInfo(ParameterType.Value, ParameterAttributes.IsOptional){ ConvertEmptyValueToZero = false },
                   new ParameterInfo(ParameterType.Value, ParameterAttributes.IsOptional){ ConvertEmptyValueToZero = false },
                   new ParameterInfo(ParameterType.Value, ParameterAttributes.IsOptional){ ConvertEmptyValueToZero = false },
                   new ParameterInfo(ParameterType.Value, ParameterAttributes.IsOptional){ ConvertEmptyValueToZero = false }
            };
        }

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
            get { return ParameterType.Value; }
        }

        /// <summary>
        /// Because the function is volatile, the spreadsheet recalculates it on every
        /// recalculation, so a new sample is drawn each time even when no input has changed.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// This is the scalar native entry point. A return of 0 means failure, and Evaluate then
        /// reads the message from error_bufer. U is passed by reference, but Evaluate never reads
        /// it after the call. Every shown call passes -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonU_Core(out double rc, double alpha1, double alpha2, double beta,
                                                              double gamma, ref double U, int[] pBoundsMode = null, double[] pMin = null,
                                                              double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1,
                                                              byte[] error_bufer = null);

        /// <summary>
        /// This is the array variant. It fills rc with rc_len samples drawn from the same
        /// parameters, and it reports failure the same way as the scalar call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonUArray_Core(double[] rc, int rc_len, double alpha1, double alpha2, double beta,
                                                              double gamma, ref double U, int[] pBoundsMode = null, double[] pMin = null,
                                                              double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1,
                                                              byte[] error_bufer = null);

        /// <summary>
        /// This buffer is static, so every instance and every evaluation writes native error text
        /// into the same array.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Gives the number of required arguments, so U sits at this index and the extended
        /// settings start after it.
        /// </summary>
        public static int BaseParametersCount = 4;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pDistrExt = null;
            double alpha1 = 0.0;
            // IF distribution parameter is a cell-reference and the value is obtained from it, then 
            // DevExpress library returns principal value, not subset of the range from which
            // calculation can be done
            if (!Utils.coerce_to_double(parameters[0], ref alpha1))
                return "Error: alpha1 is not valid";
            double alpha2 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha2))
                return "Error: alpha2 is not valid";
            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";
            double gamma = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref gamma))
                return "Error: gamma is not valid";
            // A value of -1 is sent to the native engine whenever U is omitted or left empty.
            double U = -1;
            // Example: with 5 arguments only U is examined. With 6 to 9 arguments the extended
            // settings are parsed as well.
            if (parameters.Count >= (BaseParametersCount + 1
            ))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (Utils.coerce_to_double(parameters[BaseParametersCount], ref U) == false)
                        return "Error: U is not valid";
                }
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // The extended settings are built from the full argument list and the base
                    // count. A failed bounds check returns that object's Error text before any
                    // sampling happens.
                    pDistrExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (pDistrExt.ReflectDistribBounds() == false)
                        return pDistrExt.Error;

                    // When a fixed twister is allowed and the settings describe a static value,
                    // that value is returned directly and the native engine is never called.
                    if (pDistrExt.IsAllowedFixedTwister())
                        if (pDistrExt.IsStaticValue())
                            return pDistrExt.GetStaticValue();
                }
            }
            int rows = 1, cols = 1;
            // Reports the size of the range the formula covers. Any result other than 1 selects
            // the array branch below.
            int count_array_out_cells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte res_check = 0;
            if (count_array_out_cells == 1)
            {
                double value = 0;

                if (pDistrExt == null)
                {
                    res_check = LantarioJohnsonU_Core(out value, alpha1, alpha2, beta, gamma, ref  U, null, null, null, null, -1,
                                                                             error_bufer: error_buffer);
                }
                else
                {
                    // Bounds, minimum and maximum are passed on as they are. The shift array is
                    // passed only when UseShiftValue is set; otherwise null goes in its place.
                    res_check = LantarioJohnsonU_Core(out value, alpha1, alpha2, beta, gamma, ref  U, pDistrExt.pBoundsMode, pDistrExt.pMin, pDistrExt.pMax,
                                                                         pDistrExt.UseShiftValue ? pDistrExt.pShift : null, -1, error_bufer: error_buffer);
                    pDistrExt = null;
                }

                // The order of checks matters. double.MaxValue and double.MinValue are tested
                // before is_infinity, so these two extremes get their own markers instead of the
                // general infinity marker.
                if (res_check == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (value == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (value == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(value))
                    return Utils.INFINITE_ALL;
                else
                    return value;
            }
            else
            {
                // One buffer receives every sample for the covered range, filled in a single
                // native call.
                double[] arr_out = new double[count_array_out_cells];
                if (pDistrExt == null)
                {
                    res_check = LantarioJohnsonUArray_Core(arr_out, count_array_out_cells, alpha1, alpha2, beta, gamma, ref U, null, null, null, null,
                                                                    -1, error_buffer);
                }
                else
                {
                    res_check = LantarioJohnsonUArray_Core(arr_out, count_array_out_cells, alpha1, alpha2, beta, gamma, ref U, pDistrExt.pBoundsMode, pDistrExt.pMin, pDistrExt.pMax,
                                                                        pDistrExt.UseShiftValue ? pDistrExt.pShift : null, -1,
                                                                        error_bufer: error_buffer);
                    pDistrExt = null;
                }

                if (res_check == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    DevExpress.Spreadsheet.CellValue[,] res = new DevExpress.Spreadsheet.CellValue[rows, cols];
                    int count = 0;
                    // The range is filled row by row. With 2 rows and 3 columns, arr_out[3] goes
                    // to res[1,0] and arr_out[5] goes to res[1,2]. Each value passes through
                    // return_distrib_value rather than the scalar branch's checks.
                    for (int row = 0; row < rows; row++)
                        for (int col = 0; col < cols; col++)
                            res[row, col] = Utils.return_distrib_value(arr_out[count++]);

                    return res;
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
