/*
 * Exposes a spreadsheet function named LantarioKumaraswamy4FitP through the DevExpress
 * ICustomFunction interface, and passes the numeric work to a native core routine. Evaluate first
 * checks that the formula's output range is one row or one column. It then reads the data array,
 * an optional uncertainty flag and optional Min and Max bounds, and gets truncation bounds from
 * Utils. Next it calls the core, which fills a buffer of four doubles, and spills those numbers
 * into the output cells. The static rc_len sizes that buffer and is shared by every instance, so
 * Evaluate resets it to 4 on each call.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;


namespace CyvaTra
{
    public class LantarioKumaraswamy4FitP : ICustomFunction
    {
        #region ICustomFunction Members
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point: rc is a caller-owned buffer of rc_len doubles that the core fills,
        /// and Evaluate treats only a return byte of 1 as success. Evaluate passes arguments up to
        /// cMax, so Shift, UseStartValues, StartVal and the caching flag keep their declared
        /// defaults.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioKumaraswamy4FitP_Core(double[] rc, int rc_len, double[] data, int data_len, double Min, double Max, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioKumaraswamy4FitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Static, so all instances share it; Evaluate sets it back to 4 before sizing the result
        /// buffer.
        /// </summary>
        public static int rc_len = 4;

        public LantarioKumaraswamy4FitP()
        {
            // The order fixes the indexes Evaluate reads: 0 is the required data array, 1 the
            // uncertainty flag, 2 Min and 3 Max. ConvertEmptyValueToZero is false on each, so a
            // blank argument is not turned into 0.
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };

        }

        string functionName = "LantarioKumaraswamy4FitP";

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
        /// Volatile, so the fit reruns on every recalculation, not only when the data cells change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Returns either a single error text or a row_count by col_count array holding the core's
        /// results.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
           string str_ref;
           int row_count = 0;
           int col_count = 0;


           // Reads the size of the formula's range into row_count and col_count. The check below
           // refuses the call only when neither dimension is 1, so a 1x4 row or a 4x1 column
           // passes while a 2x2 block is rejected.
           int out_res = Utils.GetOutputCellsCount(out str_ref, out row_count, out col_count, ref context);

           //compute 1D function
           if (col_count != 1 && row_count !=1)
               return "Output CellRange must be one-dimensional";


            double[] data;
            int data_count;
            
            // Flattens the first argument into data and data_count; if that fails, an error text
            // returns before any native call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_count))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // Resets the shared count so that the buffer and the length passed to the core both
            // equal 4.
            rc_len = 4;
            double dCoreTruncDataMin, dCoreTruncDataMax;
            // These bounds go to the core in its cMin and cMax positions.
            Utils.CheckTruncData(out dCoreTruncDataMin, out dCoreTruncDataMax);

            // The flag stays false when the argument is omitted; a value GetDefaultArgBool cannot
            // read ends the call with an error text.
            bool uncertainty = false;
            if (parameters.Count > 1 && !Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                return "Error: Uncertainty must boolean";

            // Both stay at Utils.FITPARAM_INFINITY unless the third or fourth argument is supplied
            // and parses; an unreadable one returns its own error text.
            double minim = Utils.FITPARAM_INFINITY;
            double maxim = Utils.FITPARAM_INFINITY;

            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref minim))
                {
                    return "Error: Min is invalid";
                }
            }

            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgDouble(parameters[3], ref maxim))
                {
                    return "Error: Max is invalid";
                }
            }

            double[] dOutResult = new double[rc_len];
            // The uncertainty flag travels as a one-element int array holding 1 or 0.
            byte btOutRes = LantarioKumaraswamy4FitP_Core(dOutResult, rc_len, data, data_count, minim, maxim, new int[] { uncertainty ? 1 : 0 }, dCoreTruncDataMin, dCoreTruncDataMax);
            // Any byte other than 1 discards dOutResult and returns the text from
            // Utils.GetFitCoreError.
            if (btOutRes != 1)
            {
                  return Utils.GetFitCoreError();
            }

            // Fills cells in row-major order and stops once all rc_len values are placed. In a 1x6
            // row the first four cells get results and the last two keep their default; in a 1x2
            // row only the first two results are shown.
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

            // Reached only when the range has fewer cells than rc_len, so res holds just the
            // leading results.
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
