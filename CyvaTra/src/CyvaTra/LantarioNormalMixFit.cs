/*
 * Publishes the native LantarioNormalMixFit_Core routine as a volatile spreadsheet function. Each
 * evaluation measures the calling range, converts the data argument to a double array and reads
 * the optional uncertainty flag and U value. It then calls native code with truncation bounds from
 * Utils.CheckTruncData. A status of 1 leads to a CellValue grid filled row by row from the output
 * buffer. Otherwise an error text is returned, as it is when an argument read fails.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Threading;
using DevExpress.Office.Utils;
using DevExpress.Office.Services;

using DevExpress.Office.Export;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioNormalMixFit fits the data range with the native engine and
    /// fills the calling range with the results.
    /// </summary>
    public class LantarioNormalMixFit : ICustomFunction
    {

        /// <summary>
        /// Five parameter descriptions, assigned once in the constructor. The first is a required
        /// reference to the data and the rest are optional scalars that leave empty cells empty
        /// rather than zero.
        /// </summary>
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Native fitting routine. rc receives the results and rc_len bounds them; the byte
        /// returned is 1 on success. Every argument except bCahingFunction is passed explicitly by
        /// Evaluate, so that one stays 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNormalMixFit_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalMixFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, int rc_len = 1, byte bCahingFunction = 0);
        string functionName = "LantarioNormalMixFit";
        public LantarioNormalMixFit()
        {
            // Specify the function parameters here.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]{
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Scalar,    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Scalar,    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Scalar,    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Scalar,    DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                };
        }

        /// <summary>
        /// Name and the culture-aware GetName both return functionName unchanged.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            get { return functionParameters; }
        }

        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Scalar; }
        }

        /// <summary>
        /// Volatile, so the spreadsheet recalculates this function on every recalculation pass.
        /// </summary>
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

        ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //output array size
            string outStr;
            int iOutArrayRows = 0;
            int iOutArrayCols = 0;
            // Takes the row and column counts from the formula's range. The total count becomes
            // both the length of outArr and the rc_len limit for native code.
            int iOutArraySize = Utils.GetOutputCellsCount(out outStr, out iOutArrayRows, out iOutArrayCols, ref context);
            //-----data------
            double[] data;
            int data_len;
            // The data argument must become a one-dimensional double array whose length goes to
            // native code as data_len. Otherwise the data error is returned.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            { return Utils.ReturnErrorStr("Error: data must be a valid array!"); }

            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            //-----uncertainty------
            bool bUncertainty = false;
            // Reads the flag only when a second argument exists. Without one it stays false and
            // reaches native code as 0.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // The third argument overrides the Utils.FITPARAM_INFINITY default only when it
                // reads as a double. Otherwise evaluation stops with the U error text.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }
            //------out------
            double[] outArr = new double[iOutArraySize];
            //execute
            byte res = LantarioNormalMixFit_Core(-1, outArr, data, data_len, new int[] { bUncertainty ? 1 : 0 }, cMin, cMax, U, iOutArraySize);
            // Any status other than 1 drops the buffer and reports the error from
            // Utils.GetFitCoreError.
            if (1 != res)
            { return Utils.GetFitCoreError(); }

            //output into the excel
            CellValue[,] cellOut = new CellValue[iOutArrayRows, iOutArrayCols];
            int iMk = 0;
            // Walks the grid row by row using a single running index. In a 2 by 2 range,
            // outArr[0..1] fill row 0 and outArr[2..3] fill row 1.
            for (int y = 0; y < iOutArrayRows; y++)
            {
                for (int x = 0; x < iOutArrayCols; x++)
                {
                    cellOut[y, x] = outArr[iMk++];
                    // Returns once all iOutArraySize values have been placed. Any remaining cells
                    // hold their default.
                    if (iMk == iOutArraySize)
                        return cellOut;
                }
            }
            return cellOut;
        }

        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        /// <summary>
        /// One static buffer of Utils.ERROR_BUFFERS_SIZE bytes, shared across every instance of
        /// this class.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
