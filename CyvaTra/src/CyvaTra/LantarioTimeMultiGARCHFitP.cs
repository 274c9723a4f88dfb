/*
 * Fits a multivariate GARCH model of order (1, 1) to several historical series and writes the
 * fitted values into the selected range. Evaluate validates the data matrix and the DataInRows,
 * Uncertainty and LogReturns flags, then requires an output range of exactly (4n+2) x n for n
 * series. It reorders row-wise data in place and calls the native core with both orders fixed at
 * 1. The core fills the means, three n x n matrices a, b and c, an n x n h_last and a length-n
 * e_last. These six arrays are laid into the result cells, and a failure is reported through the
 * class's static error buffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyvaTra;

namespace CyvaTra
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;

    public partial class LantarioTimeMultiGARCHFitP : DevExpress.Spreadsheet.Functions.ICustomFunction {
        /// <summary>
        /// Native entry point. Besides the result arrays, it takes two model orders; it returns 1
        /// on success and otherwise writes its message into error_buffer. The caller allocates
        /// every array at the size the core expects: n for Means and e_last, n*n for a, b, c and
        /// h_last.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("ModelRisk_CoreForLIB.dll", EntryPoint="LantarioTimeMultiGARCHFitP_LLH_Core", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioTimeMultiGARCHFitP_LLH_Core(int bNotCalcLLH, out double LLH, [System.Runtime.InteropServices.InAttribute()]
        double[] Means, [System.Runtime.InteropServices.InAttribute()]
        double[] a, [System.Runtime.InteropServices.InAttribute()]
        double[] b, [System.Runtime.InteropServices.InAttribute()]
        double[] c,  [System.Runtime.InteropServices.InAttribute()]
        double[] h_last, [System.Runtime.InteropServices.InAttribute()]
        double[] e_last, [System.Runtime.InteropServices.InAttribute()]
        double[] data, int data_len, int series_count, int order_1, int order_2, int Uncertainty, int LogReturns, int idTwister, [System.Runtime.InteropServices.OutAttribute()]
        byte[] error_buffer, double[] stats = null);
        
        
        string functionName = "LantarioTimeMultiGARCHFitP";
        readonly ParameterInfo[] functionParameters;
        public LantarioTimeMultiGARCHFitP() {
            // The required data matrix comes first, followed by the optional DataInRows,
            // Uncertainty and LogReturns flags. Evaluate reads them by index, and empty cells are
            // kept empty rather than set to zero.
            functionParameters = new ParameterInfo[] { 
                    new ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Matrix, ParameterAttributes.Required) {
                        ConvertEmptyValueToZero = false},
                    new ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.String, ParameterAttributes.Optional) {
                      ConvertEmptyValueToZero = false},
                     new ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.String, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false},
                     new ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.String, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false},      
            };
        }
        
        public string Name { get {return functionName;} }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.String; } }
        
         /// <summary>
         /// Volatile: the function is evaluated again on every recalculation.
         /// </summary>
         public bool Volatile => true;

        public ParameterValue Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
           
            string functionAddress;
            int rows;
            int cols;
            // Gives the row and column count of the range holding the formula; these must match
            // the size rule below.
            int  output_count = Utils.GetOutputCellsCount(out functionAddress, out rows, out cols, ref context);
            double[] data;
            int data_len;
            int data_h;
            int data_w;
            // Turns the first argument into a flat array with its height and width; an argument
            // InitArray rejects ends evaluation here.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out data_h, out data_w,true)) {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            // Both dimensions must be greater than one, because one of them is taken as the series
            // count.
            if (data_h == 1 || data_w == 1)
                return "Error: {Data} must be a 2-dimensional array";
            // Flags are FALSE unless supplied, and each one is validated before the next is read.
            bool bDataInRows = false;
            if (parameters.Count > 1)
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows))
                    return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            bool bIsUncertain = false;
            if (parameters.Count > 2)
                if (!Utils.GetDefaultArgBool(parameters[2], ref bIsUncertain))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            bool bLogReturns = false;
            if (parameters.Count > 3)
                if (!Utils.GetDefaultArgBool(parameters[3], ref bLogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            // When LogReturns is FALSE, any zero in the data blocks the fit; when it is TRUE this
            // check is skipped.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }
            int series_count = bDataInRows ? data_h : data_w;
            // The result holds n means, four n*n blocks (a, b, c, h_last) and n e_last values:
            // 4n*n + 2n = n(4n+2). With n = 2 the range must be 10 rows by 2 columns, 20 cells in
            // all. Any other selection returns the message below.
            if (cols != series_count || (rows != series_count * 4 + 2))
            {
                return string.Format("Error: for selected historical values output array size must be {0} x {1}", series_count * 4 + 2, series_count);
            }

            // Row-wise data is reordered in place; column-wise data reaches the core unchanged.
            if (bDataInRows)
                Utils.rotate_array_itself(data, data_h, data_w);
            int series_count_count_sqr = series_count * series_count;
            double[] Means = new double[series_count];
            double[] a = new double[series_count_count_sqr];
            double[] b = new double[series_count_count_sqr];
            double[] c = new double[series_count_count_sqr];
            // h_last is a full n x n matrix, while e_last is a single vector of n values.
            double[] h_last = new double[series_count_count_sqr];
            double[] e_last = new double[series_count];
            double LLH = Double.NaN;

            int nReturn;
            // The two 1s are the order arguments order_1 and order_2, so this always fits order
            // (1, 1). bNotCalcLLH is 0 and no stats array is passed; a return other than 1 is
            // reported from error_buffer.
            if (1 != (nReturn = LantarioTimeMultiGARCHFitP_LLH_Core(0, out LLH, Means, a, b, c, 
                                 h_last, e_last,
                                 data, data_len, series_count,
                                 1, 1,
                                                         bIsUncertain ? 1 : 0,
                                                         bLogReturns ? 1 : 0,
                                                         -1,//IdTwister
                                                          error_buffer, null)))
                return Utils.ReturnErrorStr(ref error_buffer);

            // Fill the array to spit out:
            CellValue[,] result = new CellValue[rows, cols];
            // Lays the six result arrays into the rows x cols cell array; this fit fills all six
            // slots.
            Utils.FillResultFromArrays(ref result, rows, cols,
                                           Means, a, b, c, h_last, e_last);

            return result;
        }
        string IFunction.GetName(CultureInfo culture) { return functionName; }
        /// <summary>
        /// A single buffer per class, reused by every call, into which the native core writes its
        /// message.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
