/*
 * Implements the spreadsheet function LantarioFatigueFitP. It hands a data array to a native
 * routine in ModelRisk_CoreForLIB.dll and writes the three values it returns into the calling
 * range. Evaluate first requires a single-row or single-column range and converts the first
 * argument into doubles. It gathers truncation bounds from Utils and an optional uncertainty flag,
 * then calls the array overload of LantarioFatigueFitP_Core. Results then fill the cells in
 * row-major order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Office.Utils;

namespace CyvaTra
{
    public class LantarioFatigueFitP : ICustomFunction
    {
        /// <summary>
        /// The array overload called by Evaluate. rc receives up to rc_len values, and a returned
        /// byte of 1 is read as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioFatigueFitP_Core
                           (double[] rc, int rc_len,
                           double[] data, int data_len,
                           int[] uncertainty,
                           double cMin = 1e100,
                           double cMax = 1e100,
                           double[] Shift = null,
                           byte[] UseStartValues = null,
                           double[] StartVal = null,
                           byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioFatigueFitP_Core(out double rc,
                                double[] x, int x_count,
                                double mu, double sigma,
                                int[] pCumulative = null,
                                int[] pBoundsMode = null,
                                double[] pMin = null, double[] pMax = null,
                                double[] pShiftValue = null,
                                byte[] error_bufer = null);


        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioFatigueFitP";
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Static and public, so all instances share one count. Evaluate restores it to 3 on every
        /// call before using it.
        /// </summary>
        public static int rc_len = 3;

        public LantarioFatigueFitP()
        {
            functionParameters = new ParameterInfo[4];
            functionParameters[0] = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Because it is volatile, the function is recomputed on every recalculation rather than
        /// only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            Int32 rowCount;
            Int32 columnCount;
            string strRef;

            Int32 countOutputCells = Utils.GetOutputCellsCount(out strRef, out rowCount, out columnCount, ref context);
            // Refuses a range only if it spans more than one row and more than one column. For
            // example, 1x3 is accepted and 3x3 is refused.
            if ((columnCount != 1) && (rowCount != 1))
                return "Output CellRange must be one-dimensional";


            Int32 data_len;
            double[] data;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            // Resetting here ties both the Res length and the count passed to the native routine
            // to 3, whatever value the shared field held before.
            rc_len = 3;

            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            bool Uncertainty_Mode = false;
            if (parameters.Count > 1)
            {
                // The flag changes only when a second argument is supplied. It then goes across as
                // 1 or 0 in a one-element int array.
                if (!Utils.GetDefaultArgBool(parameters[1], ref Uncertainty_Mode))
                    return "Error: Uncertainty must boolean";
            }

            double[] Res = new double[rc_len];
            if (1 != LantarioFatigueFitP_Core(Res, rc_len, data, data_len,
                                new int[] { Uncertainty_Mode ? 1:0 },
                                cMin, cMax))
            {
                // A native return other than 1 turns the result into the error from
                // Utils.GetFitCoreError.
                return Utils.GetFitCoreError();
            }
            // Copies row by row and returns after the third value. A 5x1 range fills rows 0 to 2,
            // and rows 3 and 4 are never assigned.
            CellValue[,] rT = new CellValue[rowCount, columnCount];
            int counter = 0;
            for (int rows = 0; rows < rowCount; rows++)
            {
                for (int cols = 0; cols < columnCount; cols++)
                {
                    rT[rows, cols] = Res[counter++];
                    if (counter == rc_len)
                        return rT;
                }
            }
            // Reached only when the range has fewer than three cells. For example, a 2x1 range
            // shows Res[0] and Res[1] and drops Res[2].
            return rT;
        }
        /// <summary>
        /// Returns the same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
