/*
 * Provides LantarioLevyFitP, a custom spreadsheet function in the DevExpress model that gets two
 * numbers for a data range from a native core routine. Evaluate requires the output range to be a
 * single row or column, parses the data array and an optional uncertainty flag, and fetches
 * truncation bounds from Utils. It then passes a two-double buffer to the core and spreads the
 * filled buffer over the output cells. The static rc_len, which sizes that buffer, is common to
 * all instances and is reset to 2 on each evaluation.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;


namespace CyvaTra
{
    public class LantarioLevyFitP : ICustomFunction
    {
        #region ICustomFunction Members
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native routine that fills the caller's rc buffer of rc_len doubles and returns 1 on the
        /// path Evaluate accepts. Evaluate passes nothing after cMax, so the later arguments take
        /// their declared defaults.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioLevyFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioLevyFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Shared by every instance because it is static; Evaluate reassigns it to 2 before use.
        /// </summary>
        public static int rc_len = 2;

        public LantarioLevyFitP()
        {
            // Slot 0 is the required data array and slot 1 the uncertainty flag, followed by two
            // more optional values. ConvertEmptyValueToZero is false throughout, so empty inputs
            // are not read as 0.
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };

        }

        string functionName = "LantarioLevyFitP";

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
        /// Forces recalculation of this function on every sheet recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// The result is an error text or a row_count by col_count block of values.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
           string str_ref;
           int row_count = 0;
           int col_count = 0;


           // Measures the formula's range. The condition below rejects it only when neither the
           // row count nor the column count is 1, so 1x2 passes and 2x3 does not.
           int out_res = Utils.GetOutputCellsCount(out str_ref, out row_count, out col_count, ref context);

           //compute 1D function
           if (col_count != 1 && row_count !=1)
               return "Output CellRange must be one-dimensional";


            double[] data;
            int data_count;
            
            // An unreadable data argument returns an error text before any native work is done.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_count))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // Sets the shared length back to two, matching this function's result count.
            rc_len = 2;
            double dCoreTruncDataMin, dCoreTruncDataMax;
            // Passed to the core as cMin and cMax.
            Utils.CheckTruncData(out dCoreTruncDataMin, out dCoreTruncDataMax);

            // If the argument is missing the flag stays false; if it is present but not a readable
            // boolean, evaluation stops with an error text.
            bool uncertainty = false;
            if (parameters.Count > 1 && !Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                return "Error: Uncertainty must boolean";

            // The buffer holds rc_len doubles, and the flag is sent as a single-element int array
            // of 1 or 0.
            double[] dOutResult = new double[rc_len];
            byte btOutRes = LantarioLevyFitP_Core(dOutResult, rc_len, data, data_count, new int[] { uncertainty ? 1 : 0 }, dCoreTruncDataMin, dCoreTruncDataMax);
            // Only a return byte of 1 lets the numbers through; otherwise Utils.GetFitCoreError
            // supplies the returned text.
            if (btOutRes != 1)
            {
                  return Utils.GetFitCoreError();
            }

            // Places results across rows then columns, ending once both are written. A 1x4 row
            // shows two values and two default cells; a 1x1 range shows just the first value.
            CellValue[,] res = new CellValue[row_count, col_count];
            int index = 0;

            for (int i = 0; i < row_count; i++)
            {
                for (int k = 0; k < col_count; k++)
                {
                    res[i, k] =(CellValue)dOutResult[index++];
                    if (index == rc_len)
                        return res;
                }

            }

            // Hit only when the range is smaller than rc_len, leaving some results unplaced.
            return res;
           
        }

        // Name for function creation wizard.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }

}
