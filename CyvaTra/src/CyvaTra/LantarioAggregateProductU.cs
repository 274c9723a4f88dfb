/*
 * Wraps a native aggregate calculation as a volatile spreadsheet function over three distribution
 * expressions (frequency, exposure, loss fraction), an optional U value and optional extended
 * bound arguments. After validation, Evaluate asks the context how many cells the formula covers
 * and picks one of two native entry points: the scalar one when the result fills one cell, the
 * array one otherwise. The extended-argument object can end the calculation early by returning a
 * static value. Native failures are reported through the byte return value and the shared static
 * error buffer, whose message replaces the numeric result.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;

namespace CyvaTra
{

    public class LantarioAggregateProductU : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Count of required distribution arguments. U is read at this index, and the same value is
        /// the offset passed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;
        // Define an array that describes the function's parameters.
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]
      {
            // Information about the first function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },

            // Information about the second function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },
            // Information about the third function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },
            // Information about the 4th function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },

            // Information about the 5th function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false },

            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false },
      
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false }
    
      };

        /// <summary>
        /// Static buffer shared by all instances. Evaluate reads it only after a native call
        /// returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioAggregateProductU";

        public LantarioAggregateProductU()
        {
        }

        /// <summary>
        /// Single-result entry point that writes one value to rc and returns 0 on failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", ExactSpelling = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregateProduct_LIBCore(out double rc,
                                                    string lpstrFrequency,
                                                    string lpstrExposure,
                                                    string lpstrLossFraction,
                                                    double[] pU = null,
                                                    int[] pBoundsMode = null,
                                                    double[] pMin = null,
                                                    double[] pMax = null,
                                                    double[] pShiftValue = null,
                                                    int idTwister = -1,
                                                    byte[] error_bufer = null);

        /// <summary>
        /// Array entry point that takes the same arguments as the scalar one but fills the
        /// caller-allocated rc with rc_len values.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", ExactSpelling = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregateProduct_Array_LIBCore(double[] rc, int rc_len,
                                                    string lpstrFrequency,
                                                    string lpstrExposure,
                                                    string lpstrLossFraction,
                                                    double[] pU = null,
                                                    int[] pBoundsMode = null,
                                                    double[] pMin = null,
                                                    double[] pMax = null,
                                                    double[] pShiftValue = null,
                                                    int idTwister = -1,
                                                    byte[] error_bufer = null);


        // This function's name.
        public string Name
        {
            get { return functionName; }
        }

        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            // Return the function's parameters.
            get { return functionParameters; }
        }

        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            // Declare that the function returns a numerical value.
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Value; }
        }

        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            // Declare that the result must be recalculated every time.
            get { return true; }
        }

        // Perform the function's calculations, and return the result as a parameter value.
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
         
            // Stays null unless more than four arguments are passed. While it is null, every bound
            // array goes to the native call as null.
            CDistrExtendedParams dstExAogs = null;

            //Frequency
            string lpstrFrequency = "";
            // The three distributions are checked in argument order, and the first one rejected
            // decides which message is returned.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out lpstrFrequency)) return ("Error: Frequency Distribution is not valid");
            //Exposure
            string lpstrExposure = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out lpstrExposure)) return ("Error: Exposure Distribution is not valid");
            //LossFraction
            string lpstrLossFraction = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[2], out lpstrLossFraction)) return ("Error: LossFraction Distribution is not valid");

            // The native call receives -1 when U is omitted or its argument is missing. A supplied
            // U that cannot be converted to a number ends the evaluation with an error.
            double U = -1;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return ("Error: U is not valid");
                }

                //there are extended parameters
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    //bounds
                    dstExAogs = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!dstExAogs.ReflectDistribBounds()) return (dstExAogs.Error);

                    // When the extended arguments allow a fixed twister and describe a static
                    // value, that value is returned at once and no native call is made.
                    if (dstExAogs.IsAllowedFixedTwister())
                        if (dstExAogs.IsStaticValue()) return (dstExAogs.GetStaticValue());
                }
            }

            int rows_count = 1;
            int columns_count = 1;
            // The size of the range the formula is entered into decides the path. For example, a 2
            // by 3 range gives rows_count 2, columns_count 3 and total_items 6, which takes the
            // array branch.
            int total_items = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);

            // U goes to the native side as a one-element array.
            double[] pU = new double[] { U };

            byte result = 0;
            if (total_items == 1)
            {
                //if we have 1 value resulted, used non array version
                
                double rc = 0;
                // Bounds, limits and shift are forwarded only when extended arguments exist, and
                // the shift array only if UseShiftValue is set.
                if (dstExAogs == null)
                {
                    result = LantarioAggregateProduct_LIBCore(out rc, lpstrFrequency, lpstrExposure, lpstrLossFraction, pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result = LantarioAggregateProduct_LIBCore(out rc, lpstrFrequency, lpstrExposure, lpstrLossFraction, pU,
                       dstExAogs.pBoundsMode, dstExAogs.pMin, dstExAogs.pMax, dstExAogs.UseShiftValue ? dstExAogs.pShift : null, -1, error_buffer);
                    dstExAogs = null;
                }

                pU = null;
                if (result == 0)
                {
                    return (Utils.ReturnErrorStr(ref error_buffer));
                }
                else
                {
                    // Extreme doubles from the native result are mapped to the Utils infinity
                    // markers: Double.MaxValue to INFINITE_POSITIVE, Double.MinValue to
                    // INFINITE_NEGATIVE and any other infinity to INFINITE_ALL. These checks run
                    // before the plain number is returned.
                    if (rc == System.Double.MaxValue) return (Utils.INFINITE_POSITIVE);
                    if (rc == System.Double.MinValue) return (Utils.INFINITE_NEGATIVE);
                    if (Utils.is_infinity(rc)) return (Utils.INFINITE_ALL);
                    return (rc);
                }
            }
            else
            {
                //call special core function for arrays
                double[] rc = new double[total_items];
                // rc is sized to total_items before the call, and the native function is told that
                // length through rc_len.
                if (dstExAogs == null)
                {
                    result = LantarioAggregateProduct_Array_LIBCore(rc, total_items, lpstrFrequency, lpstrExposure,
                      lpstrLossFraction, pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result = LantarioAggregateProduct_Array_LIBCore(rc, total_items, lpstrFrequency, lpstrExposure,
                                  lpstrLossFraction, pU,
                                 dstExAogs.pBoundsMode, dstExAogs.pMin, dstExAogs.pMax, dstExAogs.UseShiftValue ? dstExAogs.pShift : null, -1, error_buffer);
                    dstExAogs = null;
                }
                pU = null;
                // On failure no cell values are produced, and the whole formula returns the error
                // text.
                if (result == 0)
                {
                    return (Utils.ReturnErrorStr(ref error_buffer));
                }
                else
                { 
                    // Results are laid out row by row: with 2 rows and 3 columns, rc[0..2] fill
                    // row 0 and rc[3..5] fill row 1. Each value passes through
                    // Utils.return_distrib_value rather than being stored directly.
                    CellValue[,] weights = new CellValue[rows_count, columns_count];
                    int count = 0;
                    for (int i = 0; i < rows_count; i++)
                     for (int k = 0; k < columns_count; k++)
                        weights[i, k] = Utils.return_distrib_value(rc[count++]);

                    // The two-dimensional CellValue array has the same shape as the output range,
                    // so each cell gets the element at its own position.
                    return (weights);
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
