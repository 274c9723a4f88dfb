/*
 * Draws random samples from a native kernel distribution engine that takes one required Data
 * value. Evaluate turns that argument into a double and optionally reads U and extended settings.
 * It then calls either the scalar or the array native entry point, depending on how many cells the
 * formula covers. A zero return from native code becomes an error string taken from a static
 * buffer. Otherwise the sample or samples go back as one cell value or as a two-dimensional block.
 */
using DevExpress.Spreadsheet.Functions;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that draws a sample from the native LantarioKernelCU engine. Data is
    /// the one required argument, followed by an optional U and the extended settings.
    /// </summary>
    public class LantarioKernelCU : ICustomFunction
    {
        /// <summary>
        /// This string is used both as the registered name and as the name for every culture.
        /// </summary>
        string functionName = "LantarioKernelCU";
        readonly ParameterInfo[] functionParameters = null;

        public LantarioKernelCU()
        {
            // Index 0 is Data, index 1 is U, and indexes 2 to 5 are extended settings, so
            // Evaluate's index arithmetic depends on this order. Empty arguments are not turned
            // into zero.
            functionParameters = new ParameterInfo[] {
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
        /// Returning true makes the spreadsheet re-evaluate the function on each recalculation, so
        /// a fresh draw appears every time.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Scalar native call: a return of 0 marks failure and puts text into error_bufer. The
        /// bounds, min, max and shift arrays may be null when no extended settings are given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKernelCU_Core(out double rc, double Data, ref double U, int[] pBoundsMode = null, double[] pMin = null,
                                                              double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1,
                                                              byte[] error_bufer = null);

        /// <summary>
        /// Array native call that writes rc_len samples into rc in a single call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKernelCUArray_Core(double[] rc, int rc_len, double Data, ref double U, int[] pBoundsMode = null, double[] pMin = null,
                                                              double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1,
                                                              byte[] error_bufer = null);

        /// <summary>
        /// This static buffer is shared by every LantarioKernelCU evaluation as the native error
        /// output.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// With one required argument, U is at index 1 and extended settings begin at index 2.
        /// </summary>
        public static int BaseParametersCount = 1;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pDistrExt = null;
            double Data = 0.0;
            // IF distribution parameter is a cell-reference and the value is obtained from it, then 
            // DevExpress library returns principal value, not subset of the range from which
            // calculation can be done
            if (!Utils.coerce_to_double(parameters[0], ref Data))
                return "Error: Data is not valid";
            // -1 is what the native engine receives whenever U is absent or empty.
            double U = -1;
            // Example: with 2 arguments only U is parsed. With 3 or more, the extended settings
            // are also built.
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
                    // If ReflectDistribBounds fails, its Error text is returned and nothing is
                    // sampled.
                    pDistrExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (pDistrExt.ReflectDistribBounds() == false)
                        return pDistrExt.Error;

                    // A static value, when fixed twisters are allowed, short-circuits evaluation
                    // with no native call.
                    if (pDistrExt.IsAllowedFixedTwister())
                        if (pDistrExt.IsStaticValue())
                            return pDistrExt.GetStaticValue();
                }
            }
            int rows = 1, cols = 1;
            // rows and cols receive the shape of the covered range, and the returned count decides
            // which branch below runs.
            int count_array_out_cells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte res_check = 0;
            if (count_array_out_cells == 1)
            {
                double value = 0;

                if (pDistrExt == null)
                {
                    res_check = LantarioKernelCU_Core(out value, Data, ref  U, null, null, null, null, -1,
                                                                             error_bufer: error_buffer);
                }
                else
                {
                    // The shift array goes to native code only if UseShiftValue is true; null is
                    // sent otherwise.
                    res_check = LantarioKernelCU_Core(out value, Data, ref  U, pDistrExt.pBoundsMode, pDistrExt.pMin, pDistrExt.pMax,
                                                                         pDistrExt.UseShiftValue ? pDistrExt.pShift : null, -1, error_bufer: error_buffer);
                    pDistrExt = null;
                }

                // The tests run in this order: failure first, then the two exact double extremes,
                // then general infinity. Only a finite ordinary value comes back unchanged.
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
                // Holds the samples for the whole covered range before they are copied into cells.
                double[] arr_out = new double[count_array_out_cells];
                if (pDistrExt == null)
                {
                    res_check = LantarioKernelCUArray_Core(arr_out, count_array_out_cells, Data, ref U, null, null, null, null,
                                                                    -1, error_buffer);
                }
                else
                {
                    res_check = LantarioKernelCUArray_Core(arr_out, count_array_out_cells, Data, ref U, pDistrExt.pBoundsMode, pDistrExt.pMin, pDistrExt.pMax,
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
                    // The copy runs row-major. For 3 rows by 2 columns, arr_out[2] fills res[1,0]
                    // and arr_out[4] fills res[2,0].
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
