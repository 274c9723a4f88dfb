/*
 * Evaluate first checks that the calling range has exactly four cells in a single row or column.
 * It then converts the data array and asks the native core to fill a fixed four-slot buffer.
 * Finally it lays the four values into the range in the range's own orientation, turning any
 * infinite value into the text "Undefined". Core failures return the text from the shared static
 * error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Returns bootstrap estimates of mean, variance, skewness and kurtosis of the data into a
    /// four-cell output range (one column or one row).
    /// </summary>
    public class LantarioNBootMoments : ICustomFunction
    {
        /// <summary>
        /// This buffer is static and shared by every instance; the core writes failure messages
        /// into it.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioNBootMoments";
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// SizeParamIndex = 3 points at w, the element count of Data, because the output buffer and
        /// its length come first.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNBootMoments_Core(double[] rc, int rc_len,
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] double[] Data, int w, int idTwister, byte[] error_bufer = null);

        public LantarioNBootMoments()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero=false}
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
            get { return ParameterType.Array; }
        }
        /// <summary>
        /// Marked volatile, so the bootstrap estimates are redrawn on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int outrows = 0;
            int outcols = 0;
            // The range must be one cell wide or one cell tall; for example, a 2x2 range has four
            // cells but is rejected below.
            int output_len = Utils.GetOutputCellsCount(out outrows, out outcols, ref context);

            // One cell per moment, in either orientation.
            if (output_len != 4 || (outrows != 1 && outcols != 1))
                return "Error: output CellRange must be 4x1 or 1x4";

            // Getting data
            double[] Data;
            int len1, row, cols;

            if (!CDigitsArray.InitArray(parameters[0], out Data, out len1, out row, out cols, false))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // calling function: mean, variance, skewness and kurtosis in this order
            double[] moments = new double[4];
            // rc_len is 4 to match the buffer. Only a return of 1 counts as success.
            if (1 != LantarioNBootMoments_Core(moments, 4, Data, len1, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            CellValue[,] returnValue = new CellValue[outrows, outcols];
            for (int i = 0; i < 4; i++)
            {
                // An infinite moment becomes the text "Undefined" so it does not appear as an
                // infinite number; finite moments stay numeric.
                CellValue v = Utils.is_infinity(moments[i]) ? (CellValue)"Undefined" : (CellValue)moments[i];
                // A 4x1 range takes moment i in row i. Otherwise the range is 1x4, and moment i
                // goes in column i.
                if (outrows == 4)
                    returnValue[i, 0] = v;
                else
                    returnValue[0, i] = v;
            }
            return returnValue;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
