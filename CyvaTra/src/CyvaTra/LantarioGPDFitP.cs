/*
 * Exposes a fitting routine from native code as a spreadsheet function and spreads its three
 * results across the cells the formula occupies. Evaluate checks that the output range is a single
 * row or column, flattens the data argument, and collects the optional uncertainty flag and fixed
 * a, b and c values. It then calls LantarioGPDFitP_Core with a buffer of rc_len doubles. rc_len is
 * static and shared by every instance, and Evaluate resets it to 3 before sizing that buffer, so
 * the buffer, the native call and the fill loop agree on the count.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using NLog;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioGPDFitP : ICustomFunction
    {
        #region "Varables & Constants definition"

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; // byte array filled with zeros
        public static int rc_len = 3;

        #endregion

        #region "Lantario GPD_FitP function definition"
        /// <summary>
        /// Arguments in formula order are data array, uncertainty, fixed a, b, c, Min and Max.
        /// ConvertEmptyValueToZero is off, so an empty cell reaches Evaluate as empty rather than
        /// as 0, which lets Utils.param_is_missing tell an omitted fixed value from a real zero.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // x: array of data
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // uncertainty
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // fixed a
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // fixed b
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // fixed c
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Min
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  // Max
        };

        /// <summary>
        /// The native entry point writes up to rc_len fitted values into rc and receives fixed a, b
        /// and c by reference. Evaluate treats any return value other than 1 as a failed fit.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGPDFitP_Core(
            double[] rc,
            int rc_len,
            double[] data, int data_len,
            ref double Fixed_A, 
            ref double Fixed_B,
            ref double Fixed_C, 
            int[] uncertainty,
            double cMin = 1e100,
            double cMax = 1e100,
            double[] Shift = null,
            byte[] UseStartValues = null,
            double[] StartVal = null,
            byte bCahingFunction = 0);
        #endregion

        #region "Core function overload"
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGPDFitP_Core(
           out double rc,
           double[] x,
           int x_count,
           double mu,
           double sigma,
           int[] pCumulative = null,
           int[] pBoundsMode = null,
           double[] pMin = null,
           double[] pMax = null,
           double[] pShiftValue = null,
           byte[] error_bufer = null
           );
        #endregion
        private string functionName = "LantarioGPDFitP";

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

            bool IFunction.Volatile
            {
                get { return true; }
            }

            ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
            {
                string rangeAddress;
                int rowCount = 0;
                int colCount = 0;
                int elements_Count = Utils.GetOutputCellsCount(out rangeAddress, out rowCount, out colCount, ref context);
                // The range is rejected only when both dimensions exceed 1: a 1x3 or 3x1 range
                // passes, while a 2x2 range gets this message as its value.
                if ((colCount != 1) && (rowCount != 1)) return "Output CellRange must be one-dimensional";

                double[] data;
                int data_len;

                // When the first argument cannot be turned into a double array, the call ends with
                // an error string before any native code runs.
                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }
                rc_len = 3;

                double cMin, cMax;
                Utils.CheckTruncData(out cMin, out cMax);

                // NaN is what the core receives for any of a, b or c that is omitted or
                // unreadable.
                double Fixed_A = double.NaN;
                double Fixed_B = double.NaN;
                double Fixed_C = double.NaN;

                bool Uncertainty = false; // default value

                // UNCERTAINTY
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref Uncertainty))
                        return "Error: Uncertainty must boolean";
                }

                // Fixed A
                if (parameters.Count > 2)
                {
                    // Fixed A is read only when it is present. A failed coercion forces it back to
                    // NaN, so a bad entry reaches the core exactly like an omitted one.
                    if (!Utils.param_is_missing(parameters[2]))
                        if (!Utils.coerce_to_double(parameters[2], ref Fixed_A))
                            Fixed_A = double.NaN;
                }

                // Fixed B
                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                        if (!Utils.coerce_to_double(parameters[3], ref Fixed_B))
                            Fixed_B = double.NaN;
                }

                // Fixed C
                if (parameters.Count > 4)
                {
                    if (!Utils.param_is_missing(parameters[4]))
                        if (!Utils.coerce_to_double(parameters[4], ref Fixed_C))
                            Fixed_C = double.NaN;
                }

                double[] rc_output = new double[rc_len];
                // Uncertainty is passed as a one-element int array holding 1 or 0. Shift,
                // UseStartValues and StartVal are null, and the caching byte is 0.
                if (LantarioGPDFitP_Core(rc_output, rc_len, data, data_len, ref Fixed_A, ref Fixed_B, ref Fixed_C, new int[] { Uncertainty ? 1 : 0 }, cMin, cMax, null,
                                    null, null, 0) != 1)
                {
                    return Utils.GetFitCoreError();
                }
                
                CellValue[,] toRet = new CellValue[rowCount, colCount];

                int c = 0;
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < colCount; j++)
                    {
                        toRet[i, j] = rc_output[c++];
                        // The loop stops once all rc_len values are placed. With rc_len 3 and a
                        // 1x5 range, c reaches 3 after the third cell and the last two cells stay
                        // unassigned. With a 2x1 range the loop ends first and the third value is
                        // dropped.
                        if (c == rc_len) return toRet;
                    }
                };
                return toRet; 
            }

            string IFunction.GetName(System.Globalization.CultureInfo culture)
            {
                return functionName;
            }
        }
    }
