/*
 * Samples from a native two-parameter engine driven by alpha and beta, for either one cell or a
 * range of cells. Evaluate checks that both required arguments convert to doubles. It then reads
 * an optional U and, when further arguments are present, builds extended bounds and shift settings
 * that may also supply a static value without any sampling. The covered cell count chooses between
 * the scalar and array native calls. Failures are reported through a static error buffer that all
 * calls share, and results go back as a single value or a rows by columns array.
 */
using DevExpress.Spreadsheet.Functions;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that draws a sample from the native LantarioKumaraswamy engine. alpha
    /// and beta are required, followed by an optional U and the extended settings.
    /// </summary>
    public class LantarioKumaraswamy : ICustomFunction
    {
        /// <summary>
        /// Name and GetName both return this fixed string, whatever the culture.
        /// </summary>
        string functionName = "LantarioKumaraswamy";
        readonly ParameterInfo[] functionParameters = null;

        public LantarioKumaraswamy()
        {
            // alpha and beta are indexes 0 and 1, U is index 2, and extended settings take indexes
            // 3 to 6. ConvertEmptyValueToZero false keeps empty cells from being read as zero.
            functionParameters = new ParameterInfo[] {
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
        /// Being volatile, the function is recalculated on every sheet recalculation and produces a
        /// new sample each time.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Scalar entry point: a return of 0 signals failure, with the message written into
        /// error_bufer. U is passed by reference and is not used again after the call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKumaraswamy_Core(out double rc, double alpha, double beta, ref double U,
                                                              int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1,
                                                              byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: it fills rc_len elements of rc in one call and uses the same failure
        /// convention as the scalar call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKumaraswamyArray_Core(double[] rc, int rc_len, double alpha, double beta, ref double U,
                                                              int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1,
                                                              byte[] error_bufer = null);

        /// <summary>
        /// Static, so a single error buffer is reused by every instance and call of this function.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Two required parameters place U at index 2, which Evaluate reads through this count.
        /// </summary>
        public static int BaseParametersCount = 2;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pDistrExt = null;
            double alpha = 0.0;
            // IF distribution parameter is a cell-reference and the value is obtained from it, then 
            // DevExpress library returns principal value, not subset of the range from which
            // calculation can be done
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";
            // If U is omitted or empty, -1 is what reaches the native engine.
            double U = -1;
            // Example: with 3 arguments only U is checked. With 4 to 7, CDistrExtendedParams is
            // built as well.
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
                    // The constructor receives the whole argument list and the base count. A
                    // failed ReflectDistribBounds returns its Error text at once.
                    pDistrExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (pDistrExt.ReflectDistribBounds() == false)
                        return pDistrExt.Error;

                    // When a fixed twister is permitted and a static value is set, that value is
                    // returned and sampling is skipped.
                    if (pDistrExt.IsAllowedFixedTwister())
                        if (pDistrExt.IsStaticValue())
                            return pDistrExt.GetStaticValue();
                }
            }
            int rows = 1, cols = 1;
            // The covered range's shape is written into rows and cols. Only a count of exactly 1
            // takes the scalar path.
            int count_array_out_cells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte res_check = 0;
            if (count_array_out_cells == 1)
            {
                double value = 0;

                if (pDistrExt == null)
                {
                    res_check = LantarioKumaraswamy_Core(out value, alpha, beta, ref  U, null, null, null, null, -1,
                                                                             error_bufer: error_buffer);
                }
                else
                {
                    // Bounds arrays are passed through directly. The shift array is included only
                    // when UseShiftValue is set.
                    res_check = LantarioKumaraswamy_Core(out value, alpha, beta, ref  U, pDistrExt.pBoundsMode, pDistrExt.pMin, pDistrExt.pMax,
                                                                         pDistrExt.UseShiftValue ? pDistrExt.pShift : null, -1, error_bufer: error_buffer);
                    pDistrExt = null;
                }

                // The exact extremes double.MaxValue and double.MinValue are matched before the
                // general infinity test, so each gets its own marker. Any other finite value is
                // returned as it is.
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
                // One array of count_array_out_cells doubles receives every sample for the range.
                double[] arr_out = new double[count_array_out_cells];
                if (pDistrExt == null)
                {
                    res_check = LantarioKumaraswamyArray_Core(arr_out, count_array_out_cells, alpha, beta, ref U, null, null, null, null,
                                                                    -1, error_buffer);
                }
                else
                {
                    res_check = LantarioKumaraswamyArray_Core(arr_out, count_array_out_cells, alpha, beta, ref U, pDistrExt.pBoundsMode, pDistrExt.pMin, pDistrExt.pMax,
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
                    // Results are written row by row. For 2 rows by 2 columns, arr_out[1] fills
                    // res[0,1] and arr_out[2] fills res[1,0]. Each passes through
                    // return_distrib_value.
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
