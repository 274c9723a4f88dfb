/*
 * Fits a two-lag variant of the multi-series model to a two-dimensional data range with
 * LantarioTimeMultiMA2FitP_LLH_Core, then passes the fitted Means, Phi1, Phi2, CovMatrix, y0 and
 * y_1 arrays to LantarioTimeMultiMA2_Core, which fills the output buffer. Evaluate validates up to
 * seven parameters, rotates data or results in place to match the chosen orientations, and copies
 * the buffer row by row into a cell array. The fit must fill the six arrays before the simulation
 * reads them, and both native calls share one static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;


namespace CyvaTra
{
    public class LantarioTimeMultiMA2Fit : ICustomFunction
    {
        /// <summary>
        /// Shared across all calls. Both native routines write error text here, and
        /// Utils.ReturnErrorStr reads it after a failed call.
        /// </summary>
        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Fitting entry point. It fills the caller-allocated Means, Phi1, Phi2, CovMatrix, y0 and
        /// y_1 arrays. Evaluate treats any return other than 1 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiMA2FitP_LLH_Core(int bNotCalcLLH, out double LLH, double[] Means, double[] Phi1, double[] Phi2, double[] CovMatrix, double[] y0, double[] y_1, double[] data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        /// <summary>
        /// Simulation entry point. It receives y_1 as its y1 argument, writes rc_len values into
        /// rc, and gets a null LastValues when log returns are used.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiMA2_Core(double[] rc, int rc_len, int series, double[] mu, double[] Phi1, double[] Phi2, double[] CovMatrix, double[] y0, double[] y1, int LogReturns, double[] LastValues,
                                int idTwister = -1, byte[] error_bufer = null);

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioTimeMultiMA2Fit";

        public LantarioTimeMultiMA2Fit()
        {
            // Only data is required. Indexes 1, 2, 3 and 5 are boolean flags, and index 6 can
            // reshape the output.
            functionParameters = new ParameterInfo[] {
                //0 data
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                //1 = DataInRows
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                //2 = Uncertainty,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                //3 = LogReturns,'
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                //4 = Initialization Values,'
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                //5 = FutureDataInRows,'
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                //6 = ForecastPeriods
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}
            };
        }


        public string Name
        {
            get
            {
                return functionName;
            }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Array;
            }
        }
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string strRef;
            int FutureDataRows = 0;
            int FutureDataCols = 0;
            // Fills FutureDataRows and FutureDataCols, which are later checked against the series
            // count and may be replaced through ForecastPeriods.
            int outCount = Utils.GetOutputCellsCount(out strRef, out FutureDataRows, out FutureDataCols, ref context);

            //Load array:

            double[] data;
            int data_len, data_rows, data_cols;
            // A failed load returns an error here. Both dimensions must also be at least 2.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out data_rows, out data_cols, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            else if (data==null)
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            else if (data_rows == 1 || data_cols == 1)
                return "Error: {Data} must be a 2-dimensional array";



            //DataInRows
            bool DataInRows = false;
            // Each flag starts as false and is parsed only when the parameter list reaches its
            // index, so omitted trailing arguments leave it false.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref DataInRows))
                    return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            }

            //FutureDataRows
            bool FutureDataInRows = false;
            if (parameters.Count > 5)
            {
                if (!Utils.GetDefaultArgBool(parameters[5], ref FutureDataInRows))
                    return "Error: FutureDataInRows must be TRUE or FALSE(1 or 0)";
            }

            //Uncertainty,
            bool Uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }

            //LogReturns
            bool LogReturns = false;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref LogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            // Without log returns, the data is rejected whenever in_array_CYVATRA reports the
            // value 0, before fitting.
            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }
            //get the series_count .................................

            int series_count = DataInRows ? data_rows : data_cols;
            //SERIES COUNT

            string msg = "";
            // ForecastPeriods at index 6 can change FutureDataRows and FutureDataCols by
            // reference. On failure, msg holds the returned text.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 6, ref FutureDataRows, ref FutureDataCols, series_count, FutureDataInRows, ref msg))
                return msg;

            // When ForecastPeriods is given, the buffer length follows the adjusted output shape
            // instead of the count from the context.
            if (parameters.Count > 6 && !Utils.param_is_missing(parameters[6]))
                outCount = FutureDataRows * FutureDataCols;


            //---------------------------------------------
            if (DataInRows)
            {
                // This must precede the LastValues fallback, which reads the final series_count
                // entries of data.
                Utils.rotate_array_itself(data, data_rows, data_cols);
            }
            //---------------------------------------------


            double[] LastValues = null;
            // Starting values are collected only without log returns. With log returns, null is
            // passed to the simulation call.
            if (!LogReturns)
            {
                if (parameters.Count() > 4)
                    if (!Utils.param_is_missing(parameters[4]))
                    {
                        int LastValues_len = 0;
                        if (!CDigitsArray.InitSingleDimArray(parameters[4], out LastValues, out LastValues_len))
                        {
                            return "Error: {Init Values} must be a valid array";
                        }
                        if (LastValues_len != series_count)
                            return "Error: {Init Values} array length must be equal to number of historical series";
                    }
                // The fallback takes the last series_count entries: with data_len 24 and four
                // series, these are indexes 20 to 23.
                if (LastValues == null)
                {
                    LastValues = new double[series_count];
                    for (int i = 0; i < series_count; i++)
                        LastValues[i] = data[data_len - series_count + i];
                }

            }

            bool bmatrixPeriodsHorizontal;
            bmatrixPeriodsHorizontal = !FutureDataInRows;

            // The output axis that holds series must equal series_count. With FutureDataInRows
            // true and four series, a 4 by 12 range passes and a 5 by 12 range fails.
            if (bmatrixPeriodsHorizontal && FutureDataCols != series_count)
                return "Error: Number of output columns must be equal to number of historical series";
            else if (FutureDataInRows && FutureDataRows != series_count)
                return "Error: Number of output rows must be equal to number of historical series";

            // Vectors hold series_count values, and the Phi1, Phi2 and CovMatrix matrices hold
            // series_count squared, for example 16 for four series.
            int Phi_Len = series_count * series_count;
            double[] Means = new double[series_count];
            double[] Phi1 = new double[Phi_Len];
            double[] Phi2 = new double[Phi_Len];
            double[] CovMatrix = new double[Phi_Len];
            double[] y0 = new double[series_count];
            double[] y_1 = new double[series_count];
            
            double LLH = double.NaN;

            // Fills all six fitted arrays. If the fit fails, the function returns before any
            // simulation runs.
            if (1 != LantarioTimeMultiMA2FitP_LLH_Core(0, out LLH, Means, Phi1, Phi2, CovMatrix, y0, y_1, data, data_len, series_count, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            //---------------------------------------------
            double[] rc = new double[outCount];
            // Simulates outCount values from the fitted arrays and LastValues, passing y_1 as the
            // second starting vector. A return of 0 sends back the shared error text.
            int err = LantarioTimeMultiMA2_Core(rc, outCount, series_count, Means, Phi1, Phi2, CovMatrix, y0, y_1, LogReturns ? 1 : 0, LastValues, -1, error_buffer);
            if (err == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // With FutureDataInRows, rc is rotated in place, passing columns then rows, before the
            // row-major copy below.
            if (!bmatrixPeriodsHorizontal)
            {
                Utils.rotate_array_itself(rc, FutureDataCols, FutureDataRows);
            }
            //---------------------------------------------

            CellValue[,] result = new CellValue[FutureDataRows, FutureDataCols];
            // Cell (i, j) takes rc[i * FutureDataCols + j]; with 12 columns, cell (2, 1) reads
            // rc[25]. Each value goes through Utils.return_distrib_value.
            int cur_ind = 0;
            for (int i = 0; i < FutureDataRows; i++)
                for (int j = 0; j < FutureDataCols; j++)
                    result[i, j] = Utils.return_distrib_value(rc[cur_ind++]);
            return result;

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }

}
