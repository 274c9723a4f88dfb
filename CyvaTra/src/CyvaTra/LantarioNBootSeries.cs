/*
 * Worksheet function for the DevExpress spreadsheet that returns a bootstrap resample of one data
 * array. Evaluate takes its size from the calling formula's output range and converts the argument
 * to doubles. The native core then fills one buffer with that many draws, and Evaluate copies the
 * buffer into a 2-D cell array. If the argument fails to convert, or the core returns anything but
 * 1, the result is an error string.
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
    /// Fills its output range with a bootstrap resample of the data: each output cell is one value
    /// drawn with replacement from the data.
    /// </summary>
    public class LantarioNBootSeries : ICustomFunction
    {
        /// <summary>
        /// Static, so every instance shares this one buffer; the core gets it as error_bufer, and
        /// ReturnErrorStr reads the message back after a failed call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioNBootSeries";
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// SizeParamIndex = 3 names w as the element count of Data; Evaluate passes len1 there and
        /// -1 as idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNBootSeries_Core(double[] rc, int rc_len,
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] double[] Data, int w, int idTwister, byte[] error_bufer = null);

        public LantarioNBootSeries()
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
        /// Marked volatile, so the resample is redrawn on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int outrows = 0;
            int outcols = 0;
            // output_len is the number of cells the formula covers; rc is sized to it so the core
            // produces one draw per output cell.
            int output_len = Utils.GetOutputCellsCount(out outrows, out outcols, ref context);

            // Getting data
            double[] Data;
            int len1, row, cols;

            if (!CDigitsArray.InitArray(parameters[0], out Data, out len1, out row, out cols, false))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // calling function
            double[] rc = new double[output_len];
            if (1 != LantarioNBootSeries_Core(rc, output_len, Data, len1, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The resample fills the output range row by row.
            CellValue[,] returnValue = new CellValue[outrows, outcols];
            // The index runs row-major: in a 3x2 output range, cell [2,1] takes rc[2*2+1] = rc[5].
            int cpt = 0;
            for (int r = 0; r < outrows; r++)
                for (int c = 0; c < outcols; c++)
                    returnValue[r, c] = rc[cpt++];
            return returnValue;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
