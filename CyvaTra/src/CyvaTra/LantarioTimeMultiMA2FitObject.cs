/*
 * Fits a multivariate second-order moving-average model and returns a fit object instead of
 * spilling parameters into a range. Evaluate validates the data matrix and the DataInRows,
 * Uncertainty, LogReturns and FutureDataInRows flags. When LogReturns is FALSE it settles on an
 * initial-value vector, either supplied or taken from the tail of the data. The native core fills
 * the means, Phi1, Phi2, the covariance matrix, y0, y_1 and four stats values. Those results are
 * written out as the text of a LantarioTimeMultiMA2(...) formula, which is stored with the stats
 * in the fit-stats cache under the formula's cell address and handed to ReturnFitObject.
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
    using System.Linq;
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;
    using DevExpress.Utils;
    using DevExpress.XtraSpreadsheet.Model;
    using DevExpress.XtraSpreadsheet.Model.DataValidation;
    using DevExpress.XtraSpreadsheet.Services;
    
    public partial class LantarioTimeMultiMA2FitObject : DevExpress.Spreadsheet.Functions.ICustomFunction {
        /// <summary>
        /// Native entry point LantarioTimeMultiMA2FitP_LLH_Core. A return of 1 means success;
        /// otherwise the message is in error_buffer. Means, y0 and y_1 need length n and the three
        /// matrices need n*n. When stats is given, it receives extra fit figures.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("ModelRisk_CoreForLIB.dll", EntryPoint="LantarioTimeMultiMA2FitP_LLH_Core", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioTimeMultiMA2FitP_LLH_Core(int bNotCalcLLH, out double LLH, [System.Runtime.InteropServices.InAttribute()]
        double[] Means, [System.Runtime.InteropServices.InAttribute()]
        double[] Phi1, [System.Runtime.InteropServices.InAttribute()]
        double[] Phi2, [System.Runtime.InteropServices.InAttribute()]
        double[] CovMatrix, [System.Runtime.InteropServices.InAttribute()]
        double[] y0, [System.Runtime.InteropServices.InAttribute()]
        double[] y_1, [System.Runtime.InteropServices.InAttribute()]
        double[] data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, [System.Runtime.InteropServices.OutAttribute()]
        byte[] error_buffer, double[] stats = null);
      
        string functionName = "LantarioTimeMultiMA2FitObject";
        readonly ParameterInfo[] functionParameters;
        public LantarioTimeMultiMA2FitObject() {
           
            // Six arguments: data (Array), then optional DataInRows, Uncertainty, LogReturns, Init
            // Values and FutureDataInRows at indexes 1 to 5. Empty cells are not converted to
            // zero.
            functionParameters = new ParameterInfo[] { 
                new ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Array, ParameterAttributes.Required) {
                    ConvertEmptyValueToZero = false},
                    new ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.String, ParameterAttributes.Optional) {
                      ConvertEmptyValueToZero = false},
                     new ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.String, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false},
                     new ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.String, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false},
                     new ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.String, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false},
                     new ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.String, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false}
            };
        }
        
        public string Name { get {return functionName;} }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.String; } }
        /// <summary>
        /// Volatile, so the fit object is rebuilt on every recalculation.
        /// </summary>
        public bool Volatile => true;

        public ParameterValue Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
           
            string functionAddress;
            int rows;
            int cols;
            // functionAddress is the formula's cell and becomes the key for the fit-stats cache;
            // rows and cols are not checked here, since the result is one fit object.
            int  output_count = Utils.GetOutputCellsCount(out functionAddress, out rows, out cols, ref context);
            double[] data;
            int data_len;
            int data_h;
            int data_w;
            // Flattens the data argument and reports its height and width; anything InitArray
            // rejects ends evaluation.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out data_h, out data_w,true)) {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            // One dimension becomes the series count, so both must exceed one.
            if (data_h == 1 || data_w == 1)
                return "Error: {Data} must be a 2-dimensional array";
            bool bDataInRows = false;
            if (parameters.Count > 1)
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows))
                    return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            // FutureDataInRows (index 5) is validated before Uncertainty and LogReturns, so its
            // error message wins when several flags are invalid.
            bool bFutureInRows = false;
            if (parameters.Count > 5)
                if (!Utils.GetDefaultArgBool(parameters[5], ref bFutureInRows))
                    return "Error: FutureDataInRows must be TRUE or FALSE(1 or 0)";
            bool bIsUncertain = false;
            if (parameters.Count > 2)
                if (!Utils.GetDefaultArgBool(parameters[2], ref bIsUncertain))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            bool bLogReturns = false;
            if (parameters.Count > 3)
                if (!Utils.GetDefaultArgBool(parameters[3], ref bLogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            // A zero anywhere in the data is refused only when LogReturns is FALSE.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }
            // Row-wise data is reordered in place, so the default initial values below are read
            // from the data after any reordering.
            int series_count = bDataInRows ? data_h : data_w;
            if (bDataInRows)
                Utils.rotate_array_itself(data, data_h, data_w);

            // init_y is filled only when LogReturns is FALSE; with LogReturns TRUE it stays null
            // and the Init Values argument is ignored.
            double[] init_y = null;
            if (!bLogReturns)
            {
                if (Enumerable.Count(parameters) > 4)
                {
                    // A supplied Init Values argument must be a one-dimensional array with exactly
                    // one value per series.
                    if (!Utils.param_is_missing(parameters[4]))
                    {
                        int init_y_count = 0;
                        if (!CDigitsArray.InitSingleDimArray(parameters[4], out init_y, out init_y_count))
                        {
                            return "Error: {Init Values} must be a valid array";
                        }
                        if (init_y_count != series_count)
                            return "Error: {Init Values} array length must be equal to number of historical series";
                    }
                }
                // Without supplied values, init_y takes the last n entries of the data array. With
                // data_len 10 and n 2, those are data[8] and data[9].
                if (init_y == null)
                {
                    init_y = new double[series_count];
                    for (int i = 0; i < series_count; i++)
                        init_y[i] = data[data_len - series_count + i];
                }
            }

            bool bFutureRotate = !bFutureInRows ;
            int series_count_count_sqr = series_count * series_count;
            double[] Means = new double[series_count];
            double[] Phi1 = new double[series_count_count_sqr];
            double[] Phi2 = new double[series_count_count_sqr];
            double[] CovMatrix = new double[series_count_count_sqr];
            double[] y0 = new double[series_count];
            double[] y_1 = new double[series_count];
            double LLH = Double.NaN;
            // Four slots for the fit statistics the core returns; they go both into the cache and
            // into the fit object.
            double[] stats = new double[4];

            int nReturn;
            // The stats array is passed here, unlike the parameter-range fits; a return other than
            // 1 is reported from the shared error_buffer.
            if (1 != (nReturn = LantarioTimeMultiMA2FitP_LLH_Core(  0,
                                                                out LLH,
                                                                Means,
                                                                Phi1,
                                                                Phi2,
                                                                CovMatrix,
                                                                y0,
                                                                y_1,
                                                                 data,
                                                                 data_len,
                                                                 series_count,
                                                                 bIsUncertain? 1:0,
                                                                 bLogReturns? 1:0,
                                                                -1,//IdTwister
                                                                 error_buffer,
                                                                 stats)))
                return Utils.ReturnErrorStr(ref error_buffer);

            // Builds the text of a LantarioTimeMultiMA2 call, with each argument followed by
            // Utils.list_delimiter.
            string fitStatsCommand = "LantarioTimeMultiMA2(";
            string arrStr;
            // The vectors are written as n x 1 arrays and the matrices as n x n arrays, in the
            // order Means, Phi1, Phi2, CovMatrix, y0, y_1.
            Utils.array_to_str(out  arrStr, Means, series_count, 1);
            fitStatsCommand += arrStr + Utils.list_delimiter;
            Utils.array_to_str(out  arrStr, Phi1, series_count, series_count);
            fitStatsCommand += arrStr + Utils.list_delimiter;
            Utils.array_to_str(out  arrStr, Phi2, series_count, series_count);
            fitStatsCommand += arrStr + Utils.list_delimiter;
            Utils.array_to_str(out  arrStr, CovMatrix, series_count, series_count);
            fitStatsCommand += arrStr + Utils.list_delimiter;
            Utils.array_to_str(out  arrStr, y0, series_count, 1);
            fitStatsCommand += arrStr + Utils.list_delimiter;
            Utils.array_to_str(out  arrStr, y_1, series_count, 1);
            fitStatsCommand += arrStr + Utils.list_delimiter;
            fitStatsCommand += (bLogReturns? "TRUE" : "FALSE") + Utils.list_delimiter;
            // With LogReturns TRUE, init_y is null, so the initial-values argument is left empty
            // between its two delimiters.
            arrStr = "";
            if (init_y != null)
            {
                Utils.array_to_str(out arrStr, init_y, series_count, 1);
            }
            fitStatsCommand += arrStr + Utils.list_delimiter;
            // The last argument is the FutureDataInRows flag, after which the call text is closed.
            fitStatsCommand += (bFutureInRows ? "TRUE" : "FALSE") + ")";
            // Stores the stats and the command text against this formula's cell address.
            Utils.FitStatsCache_AddCommon_LIBCore(functionAddress, stats, fitStatsCommand, null);

            // The value returned to the cell is built from the same address, command and stats
            // just cached.
            return Utils.ReturnFitObject(functionAddress, fitStatsCommand, stats);
        }
        string IFunction.GetName(CultureInfo culture) { return functionName; }
        /// <summary>
        /// One error buffer per class, shared by all instances and calls; the native core writes
        /// its message here.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
