/*
 * Registers a volatile spreadsheet function that fits the data through the native
 * LantarioCauchyFitP_Core routine and spills its two result values into the calling range.
 * Evaluate first checks that the output range is one row or one column. It then turns the first
 * argument into a double array, reads truncation bounds from Utils and an optional uncertainty
 * flag, and calls the native fit with a buffer of rc_len doubles. The buffer is copied into the
 * output cells row by row. Each failed check returns a text value for the cell.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioCauchyFitP : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;       
        string functionName = "LantarioCauchyFitP";

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public static int rc_len = 2;

        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCauchyFitP_Core(double[] rc, int rc_len,
                                                   double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100,
                                                   double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0x0);

        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCauchyFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma,
                                                    int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                                    byte[] error_bufer = null); 

        public LantarioCauchyFitP()
        {
            // The data range is required and three optional arguments follow;
            // ConvertEmptyValueToZero false keeps a blank argument from arriving as zero.
            functionParameters = new ParameterInfo[] {
                                 new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };          
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;

        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string addr;
            int rows = 0;
            int columns = 0;
            // The shape test rejects a range only when neither dimension is 1: a 1x5 or 5x1 range
            // passes, while a 2x3 range gets the text error.
            int count = Utils.GetOutputCellsCount(out addr, out rows, out columns, ref context);

            // if the cell-range is not one-dimensional, return error, as the function was optimized to run on such range//			
            if (columns != 1 && rows != 1)
               return  "Output CellRange must be one-dimensional";

            double[] data;
            int data_size;
            // get the data array //
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_size))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            // rc_len is public and static, so it is reset to 2 here before it sizes the buffer and
            // bounds the copy loop.
            rc_len = 2;

            double MinTruncVal, MaxTruncVal;
            Utils.CheckTruncData(out MinTruncVal, out MaxTruncVal);

            var bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double[] cur_rc = new double[rc_len];
             // The uncertainty flag is passed as a one-element int array holding 1 or 0; any
             // native return other than 1 becomes an error from Utils.GetFitCoreError.
             if (1 != LantarioCauchyFitP_Core(cur_rc, rc_len, data, data_size, new int[] { bUncertainty ? 1 : 0 }, MinTruncVal, MaxTruncVal))
                return Utils.GetFitCoreError();

            
            CellValue[,] rc = new CellValue[rows, columns];
            // copy return value //
            int k = 0;
            // Values fill row-major and the loop stops after rc_len of them: a 1x3 range gets both
            // fit values and an empty third cell.
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    rc[i, j] = cur_rc[k++];
                    if (k == rc_len)
                        return rc;
                }
            }

            // Reached when the range has fewer cells than rc_len; a single cell shows only the
            // first value.
            return rc;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
	}
}
