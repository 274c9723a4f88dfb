using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Paired bootstrap: fills a two-column output range with pairs drawn with replacement from
    /// two data arrays of the same length, so each drawn x keeps its own y.
    /// </summary>
    public class LantarioNBootPaired : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioNBootPaired";
        readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNBootPaired_Core(double[] rc, int rc_len,
        double[] Data1, double[] Data2, int w, int idTwister, byte[] error_bufer = null);

        public LantarioNBootPaired()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero=false},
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
        /// Marked volatile, so the pairs are redrawn on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int outrows = 0;
            int outcols = 0;
            int output_len = Utils.GetOutputCellsCount(out outrows, out outcols, ref context);

            // One row per drawn pair: first column from data1, second from data2.
            if (outcols != 2)
                return "Error: output CellRange must have 2 columns";

            // Getting data
            double[] Data1, Data2;
            int len1, len2, row, cols;

            if (!CDigitsArray.InitArray(parameters[0], out Data1, out len1, out row, out cols, false))
                return Utils.ReturnErrorStr("Error: data1 must be a valid array!");
            if (!CDigitsArray.InitArray(parameters[1], out Data2, out len2, out row, out cols, false))
                return Utils.ReturnErrorStr("Error: data2 must be a valid array!");

            if (len1 != len2)
                return "Error: data1 and data2 must be of same size";

            // calling function
            double[] rc = new double[output_len];
            if (1 != LantarioNBootPaired_Core(rc, output_len, Data1, Data2, len1, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // rc holds the pairs row by row: x1, y1, x2, y2...
            CellValue[,] returnValue = new CellValue[outrows, outcols];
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
