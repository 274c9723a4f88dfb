/*
 * Exposes a spreadsheet function that passes a row or column of numbers to the native
 * LantarioZIPoissonFitP_Core routine and spills its two result values into the calling range. The
 * DevExpress engine gets the argument list and flags from this class and then calls Evaluate.
 * Evaluate checks that the range is one-dimensional, converts the first argument to a double array
 * and reads an optional uncertainty flag. It then has the native fit fill a two-slot buffer, which
 * is copied into the cells row by row. A return code other than 1 from the native side makes
 * Evaluate return the shared fit-error value.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioZIPoissonFitP : ICustomFunction
    {
        /// <summary>
        /// Result count produced by the core. Evaluate sets it back to 2 before each call, and it
        /// bounds both the buffer and the copy loop.
        /// </summary>
        public static int rc_len = 2;

        // Core function
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioZIPoissonFitP_Core(double[] rc, Int32 rc_len, double[] data, Int32 data_len,
                            Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null,
                            byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        
        // Core function (cdf)
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioZIPoissonFitP_Core(out double rc, Double[] x, Int32 x_count, double mu, double sigma,
                            Int32[] pCumulative = null, Int32[] pBoundsMode = null, double[] pMin = null,
                            double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName;
        /// <summary>
        /// Argument order as Evaluate reads the values: data array first, then the uncertainty flag
        /// second.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        public LantarioZIPoissonFitP()
        {
            functionName = "LantarioZIPoissonFitP";
            functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {
                // Empty cells stay empty instead of being turned into zero before reaching
                // Evaluate.
                ConvertEmptyValueToZero = false
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {
                ConvertEmptyValueToZero = false
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {
                ConvertEmptyValueToZero = false
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {
                ConvertEmptyValueToZero = false
            }
            };
        }
        public string Name { get { return functionName; } }


        ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Causes the engine to recompute the cell on each recalculation, not just when its inputs
        /// change.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            // Supplies the rows and cols of the range holding the formula, which the shape test
            // and the copy loop both use.
            int output_cells_count = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            // Fails only if both dimensions differ from 1: a 2x4 range is refused, while 1x2, 5x1
            // or 1x1 pass.
            if ((cols != 1) && (rows != 1))
                return "Output CellRange must be one-dimensional";
            // get data:
            double[] data;
            int data_length;
            // On success, data_length is the number of values in data and is passed to the core as
            // its data length.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_length))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            // LENGTH
            rc_len = 2;

            // Truncations
            double cMin, cMax;
            // cMin and cMax come from Utils and are forwarded unchanged as truncation bounds.
            Utils.CheckTruncData(out cMin, out cMax);

            // Uncertainty variable is optional:
            bool uncertaintyBool = false;
            // Without a second argument the flag remains false; a non-boolean second argument
            // returns an error string.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertaintyBool))
                    return "Error: Uncertainty must boolean";
            }

            // allocate result buffer
            double[] res = new double[rc_len];

            // core
            int ret = (int)LantarioZIPoissonFitP_Core(res, rc_len, data, data_length, new int[] { uncertaintyBool ? 1 : 0 }, cMin, cMax);
            // res is written by the native call, and the flag is passed as a one-element int array
            // holding 1 or 0. Failures return the value from Utils.GetFitCoreError.
            if (ret != 1) // anything but 1 is an error
            {
                return Utils.GetFitCoreError();
            }
            else
            {
                // Copies row-major and returns once both values are placed. A 1x3 range gets
                // values in its first two cells and leaves the third unassigned.
                CellValue[,] out_data = new CellValue[rows, cols];
                int i = 0;
                for (int j = 0; j < rows; j++)
                {
                    for (int k = 0; k < cols; k++)
                    {
                        out_data[j, k] = res[i++];
                        if (i == rc_len) return out_data;
                    }
                }
                // Reached only when the range has a single cell, which then shows just the first
                // result.
                return out_data;
            }
        }
        /// <summary>
        /// Returns one name regardless of culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture) { return functionName; }

    }
}
