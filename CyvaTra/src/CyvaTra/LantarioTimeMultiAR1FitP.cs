/*
 * Fits a multivariate first-order autoregressive model to a block of historical series as a
 * spreadsheet array function. Evaluate reads the data matrix and three optional TRUE/FALSE flags.
 * It then checks that the selected output range is exactly (2n+2) x n for n series and reorders
 * row-wise data. The native core fills the means, the n x n Phi matrix, the n x n covariance
 * matrix and y0 into arrays allocated here, and those are copied into a cell array that spills
 * over the output range. A native failure is reported through the class's static error buffer.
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

    public partial class LantarioTimeMultiAR1FitP : DevExpress.Spreadsheet.Functions.ICustomFunction {
        /// <summary>
        /// Native entry point. A return of 1 means success; any other value means error text has
        /// been placed in error_buffer. Every array belongs to the caller, and the result arrays
        /// must already have length n or n*n, because the fitted values are read back from them
        /// after the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("ModelRisk_CoreForLIB.dll", EntryPoint="LantarioTimeMultiAR1FitP_LLH_Core", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioTimeMultiAR1FitP_LLH_Core(int bNotCalcLLH, out double LLH, [System.Runtime.InteropServices.InAttribute()]
        double[] Means, [System.Runtime.InteropServices.InAttribute()]
        double[] Phi, [System.Runtime.InteropServices.InAttribute()]
        double[] CovMatrix, [System.Runtime.InteropServices.InAttribute()]
        double[] y0, [System.Runtime.InteropServices.InAttribute()]
        double[] data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, [System.Runtime.InteropServices.OutAttribute()]
        byte[] error_buffer, double[] stats = null);
        
        string functionName = "LantarioTimeMultiAR1FitP";
        readonly ParameterInfo[] functionParameters;
        public LantarioTimeMultiAR1FitP() {
            
            // One required data matrix followed by the DataInRows, Uncertainty and LogReturns
            // flags, in that order; Evaluate reads them as parameters[0] to parameters[3]. Empty
            // cells are not converted to zero.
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
        /// Volatile, so the fit is recomputed on every recalculation and not only when the data
        /// changes.
        /// </summary>
        public bool Volatile => true;

        public ParameterValue Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
           
            string functionAddress;
            int rows;
            int cols;
            // rows and cols describe the range the formula occupies; they drive both the size
            // check below and the shape of the returned array.
            int  output_count = Utils.GetOutputCellsCount(out functionAddress, out rows, out cols, ref context);
            double[] data;
            int data_len;
            int data_h;
            int data_w;
            // Flattens the data argument into data and reports its height and width; any input
            // InitArray rejects stops here.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out data_h, out data_w,true)) {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            // Both dimensions must exceed one, since one of them becomes the series count.
            if (data_h == 1 || data_w == 1)
                return "Error: {Data} must be a 2-dimensional array";
            // Each flag defaults to FALSE when its argument is not supplied.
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
            // With LogReturns FALSE, a single zero anywhere in the data rejects the whole fit;
            // with LogReturns TRUE zeros pass through to the core.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }
            int series_count = bDataInRows ? data_h : data_w;
            // The range must hold every fitted value: n means, n*n Phi, n*n covariance and n y0
            // values, n(2n+2) in all. For n = 3 that is 24 values, so the range must be exactly 8
            // rows by 3 columns.
            if (cols != series_count || (rows != series_count * 2 + 2))
            {
                return string.Format("Error: for selected historical values output array size must be {0} x {1}", series_count * 2 + 2, series_count);
            }
            // Only row-wise data is reordered, in place, so the core receives a single layout
            // whichever way the data was entered.
            if (bDataInRows)
                Utils.rotate_array_itself(data, data_h, data_w);

            int series_count_count_sqr = series_count * series_count;
            double[] Means = new double[series_count];
            double[] Phi = new double[series_count_count_sqr];
            double[] CovMatrix = new double[series_count_count_sqr];
            double[] y0 = new double[series_count];
            double LLH = Double.NaN;
            int nReturn;
            // bNotCalcLLH is 0 and no stats array is passed. On failure the message comes from
            // error_buffer, which the core has just written.
            if (1 != (nReturn = LantarioTimeMultiAR1FitP_LLH_Core(0, out LLH, Means, Phi, CovMatrix, y0, data, data_len, series_count,
                                bIsUncertain ? 1:0, 
                                bLogReturns ? 1:0,
                                -1,//IdTwister 
                                 error_buffer, null)))
                return Utils.ReturnErrorStr(ref error_buffer);

            // Fill the array to spit out:
            CellValue[,] result = new CellValue[rows, cols];
            // Copies the four result arrays into the rows x cols cell array; the two trailing null
            // slots are the ones the AR2 and GARCH fits use for their extra arrays.
            Utils.FillResultFromArrays(ref result, rows, cols,
                                           Means, Phi, CovMatrix, y0, null, null);

            return result;
        }
        string IFunction.GetName(CultureInfo culture) { return functionName; }
        /// <summary>
        /// One buffer per class, shared by every instance and every call, into which the native
        /// core writes its error text.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
