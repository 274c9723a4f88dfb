/*
 * Connects a native fitting routine to the spreadsheet as a custom function. Evaluate sizes a
 * result buffer from the calling range and converts the data argument. It reads the optional
 * uncertainty and U arguments, adds the truncation bounds from Utils, and lets the native routine
 * fill the buffer. The buffer is copied row by row into a CellValue array shaped like the range.
 * An error string is returned as soon as a conversion or the native call fails.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace CyvaTra
{
    public class LantarioNCFFit : ICustomFunction
    {
        private string functionName = "LantarioNCFFit";

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The native routine writes into rc, up to rc_len values, and returns 1 on success.
        /// bCahingFunction is left at its default of 0 by Evaluate.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNCFFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty,
            double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, int rc_len = 1,
            byte bCahingFunction = (byte)0);
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioNCFFit()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        #region IFunction implementation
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
            get { return ParameterType.Number;  }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rowcount, colcount;
            string strRef;
            // total_cells, rowcount and colcount describe the output range. They decide both the
            // buffer length and the grid shape built below.
            int total_cells = Utils.GetOutputCellsCount(out strRef, out rowcount, out colcount, ref context);

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] data, out int data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Both bounds come from Utils, not from the worksheet, and are forwarded unchanged to
            // the native call.
            Utils.CheckTruncData(out double cMin, out double cMax);

            bool uncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty)) return "Error: Uncertainty must boolean";
            }

            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U)) return "Error: U must be value in [0,1]";
            }

            double[] results = new double[total_cells];


            // Passes the flag as a one-element int array of 1 or 0, and total_cells as rc_len. Any
            // return other than 1 replaces the result with Utils.GetFitCoreError().
            if (LantarioNCFFit_Core(-1, results, data, data_len, new int[] {(uncertainty) ? 1 : 0 },
                cMin, cMax, U, total_cells) != 1)
                return Utils.GetFitCoreError();

            CellValue[,] resultArray = new CellValue[rowcount, colcount];

            int k = 0;
            for (int i = 0; i < rowcount; i++)
            {
                for (int j = 0; j < colcount; j++)
                {
                    resultArray[i, j] = results[k++];
                    // If the range holds more cells than total_cells, the remaining cells are left
                    // unassigned. For 2x2 with total_cells 3, cell [1,1] is never set.
                    if (k == total_cells) return resultArray;
                }
            }
            return resultArray;
        }

        /// <summary>
        /// Returns the same name as Name, whatever the culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion

    }
}
