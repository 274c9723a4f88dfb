/*
 * Implements a spreadsheet function that hands a sample to the native routine
 * LantarioLogLogisticFitP_Core and spills its two results across the calling range. Evaluate first
 * checks that the range is one row or one column. It then flattens the first argument into doubles
 * and adds truncation bounds and an optional uncertainty flag. Finally it calls the routine with a
 * buffer sized by rc_len. A failure at any step becomes a text value for the cell instead of
 * numbers.
 */
using System;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLogLogisticFitP : ICustomFunction
    {
        /// <summary>
        /// Evaluate treats a return of 1 as success and anything else as a failed fit; rc receives
        /// rc_len values.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogLogisticFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        /// <summary>
        /// Static, so all instances share it; Evaluate resets it to 2 before sizing the result
        /// buffer and uses it as the fill limit.
        /// </summary>
        public static int rc_len = 2;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioLogLogisticFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters; //description of parameters
        private string functionName = "LantarioLogLogisticFitP";

        public LantarioLogLogisticFitP()
        {
            // Only the sample array is required; with ConvertEmptyValueToZero off, empty cells do
            // not arrive as zeros.
            functionParameters = new ParameterInfo[] {
                /*G15 1D Array (0) Sample data.*/         new ParameterInfo(ParameterType.Array, ParameterAttributes.None)
                {
                  ConvertEmptyValueToZero=false
                },


                /*G15 logical (1) if TRUE fits uncert (optional)*/           new ParameterInfo(ParameterType.Number, ParameterAttributes.IsOptional)
                {
                    ConvertEmptyValueToZero=false,
                },

                new ParameterInfo(ParameterType.Number, ParameterAttributes.IsOptional)
                {
                   ConvertEmptyValueToZero=false

                },


                new ParameterInfo(ParameterType.Number, ParameterAttributes.IsOptional)
                {
                   ConvertEmptyValueToZero=false

                },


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
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// True makes the spreadsheet recompute this function on every recalculation, not only when
        /// its arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }


        /// <summary>
        /// Function functionality implementation
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string cell_addr;
            Int32 rows = 0, columns = 0;
            Int32 rc = Utils.GetOutputCellsCount(out cell_addr, out rows, out columns, ref context);

            // Only a range with more than one row and more than one column is rejected: 1x3 and
            // 3x1 pass, 2x2 fails.
            if ((columns != 1) && (rows != 1))
                return "Output CellRange must be one-dimensional";


            double[] data; Int32 data_len;

            if (false == CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            rc_len = 2;

            double trunc_min, trunc_max;
            Utils.CheckTruncData(out trunc_min, out trunc_max);

            bool fiteb = false;
            // Optional: the flag stays false when absent, and a value that can't be read as a
            // boolean returns an error text.
            if (parameters.Count > 1)
            {
                if (false == Utils.GetDefaultArgBool(parameters[1], ref fiteb))
                    return "Error: Uncertainty must boolean";
            }

            double[] pResult = new double[rc_len];


            // The flag travels as a one-element int array holding 1 or 0; Shift, UseStartValues
            // and StartVal are null and bCahingFunction is 0.
            if (!(1 == (LantarioLogLogisticFitP_Core(pResult, rc_len, data, data_len, new Int32[] { fiteb == true ? 1 : 0, },
                                  trunc_min, trunc_max, null, null, null,
                                  (byte)0) )))
            {
                return Utils.GetFitCoreError();
            }



            // Fills the cells row by row and stops after rc_len values. In a 1x3 range, cells
            // (0,0) and (0,1) get pResult[0] and pResult[1], and the third cell stays unset.
            CellValue[,] cellvalue_array = new CellValue[rows, columns];

            Int32 fill_index = 0;
            for (int y = 0; y < rows; ++y)
            {
                for (int x = 0; x < columns; ++x)
                {
                    cellvalue_array[y, x] = (CellValue)pResult[fill_index++];

                    if (fill_index == rc_len)
                        return (ParameterValue)cellvalue_array;
                }
            }

            // Reached when the range has fewer cells than rc_len: a single cell shows only
            // pResult[0], and the second value is dropped.
            return (ParameterValue)(cellvalue_array);
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
