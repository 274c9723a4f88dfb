/*
 * Fits a model to a two-dimensional data range with the native LantarioTimeMultiMA1FitP_LLH_Core,
 * then passes the fitted Means, Phi, CovMatrix and y0 arrays to LantarioTimeMultiMA1_Core, which
 * fills the output buffer. Evaluate first validates and parses up to seven parameters and aligns
 * the data and output orientation with in-place rotations. The fitted arrays live only within one
 * call and must be filled by the fit before the simulation call reads them. Finally, the buffer is
 * copied row by row into a cell array, and both native calls report errors through one static
 * buffer shared by all calls.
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
    public class LantarioTimeMultiMA1Fit : ICustomFunction
    {
        /// <summary>
        /// Shared across all calls. Both native routines write error text into it, and
        /// Utils.ReturnErrorStr reads it after a failed call.
        /// </summary>
        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        

        /// <summary>
        /// Fitting entry point. Means, Phi, CovMatrix and y0 are arrays the caller allocates and
        /// the routine fills. Evaluate treats any return other than 1 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiMA1FitP_LLH_Core(int bNotCalcLLH, out double LLH, double[] Means, double[] Phi, double[] CovMatrix, double[] y0, double[] data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        /// <summary>
        /// Simulation entry point. rc holds rc_len values, and Evaluate passes LastValues as null
        /// when log returns are used.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiMA1_Core(double[] rc, int rc_len, int series, double[] mu, double[] Phi, double[] CovMatrix, double[] y0, int LogReturns, double[] LastValues,
                                int idTwister = -1, byte[] error_bufer = null);

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioTimeMultiMA1Fit";

        public LantarioTimeMultiMA1Fit()
        {
            // Only data is required. The flags at indexes 1, 2, 3 and 5 are parsed as booleans,
            // and index 6 can reshape the output.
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
            // Fills FutureDataRows and FutureDataCols. These are later checked against the series
            // count and may be replaced through ForecastPeriods.
            int outCount = Utils.GetOutputCellsCount(out strRef, out FutureDataRows, out FutureDataCols, ref context);

            //Load array:

            double[] data;
            int data_len, data_rows, data_cols;
            // Both dimensions must be at least 2, so a single row or a single column is rejected
            // below.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out data_rows, out data_cols, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            else if (data_rows == 1 || data_cols == 1)
                return "Error: {Data} must be a 2-dimensional array";



            //DataInRows
            bool DataInRows = false;
            // Each flag starts as false and is parsed only when the parameter list reaches its
            // index, so a shorter argument list leaves the later flags false.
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
            // value 0, before any fitting happens.
            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }
            //get the series_count .................................

            int series_count = DataInRows ? data_rows: data_cols;
            //SERIES COUNT

            string msg = "";
            // Passing FutureDataRows and FutureDataCols by reference lets ForecastPeriods at index
            // 6 change them. On failure, msg holds the text that is returned.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 6, ref FutureDataRows, ref FutureDataCols, series_count, FutureDataInRows, ref msg))
                return msg;

            // When ForecastPeriods is given, the buffer size follows the adjusted output shape
            // instead of the count from the context.
            if (parameters.Count > 6 && !Utils.param_is_missing(parameters[6]))
                outCount = FutureDataRows * FutureDataCols;


            //---------------------------------------------
            if (DataInRows)
            {
                // This must run before the LastValues fallback, which reads the final series_count
                // entries of data.
                Utils.rotate_array_itself(data, data_rows, data_cols);
            }
            //---------------------------------------------
            

            double[] LastValues = null;
            // Starting values are gathered only without log returns. With log returns, LastValues
            // stays null for the simulation call.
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
                // The fallback takes the final series_count entries of data: with data_len 12 and
                // three series, these are indexes 9, 10 and 11.
                if (LastValues == null)
                {
                    LastValues = new double[series_count];
                    for (int i = 0; i < series_count; i++)
                        LastValues[i] = data[data_len - series_count + i];
                }

            }

            bool bmatrixPeriodsHorizontal;
            bmatrixPeriodsHorizontal = !FutureDataInRows;

            // The output's series axis must match the series count. With three series and
            // FutureDataInRows false, a 10 by 3 range passes and a 10 by 4 range is rejected.
            if (bmatrixPeriodsHorizontal && FutureDataCols != series_count)
                return "Error: Number of output columns must be equal to number of historical series";
            else if (FutureDataInRows && FutureDataRows != series_count)
                return "Error: Number of output rows must be equal to number of historical series";

            // Per-series vectors hold series_count values, and matrices hold series_count squared,
            // for example 9 for three series.
            int Phi_Len = series_count * series_count;
            double[] Means = new double[series_count];
            double[] Phi = new double[Phi_Len];
            double[] CovMatrix = new double[Phi_Len];
            double[] y0 = new double[series_count];
            
            double LLH=double.NaN;

            // Fills Means, Phi, CovMatrix and y0, which the simulation call below takes as its
            // model inputs. If the fit fails, the function returns at once without simulating.
            if (1 != LantarioTimeMultiMA1FitP_LLH_Core(0, out LLH, Means, Phi, CovMatrix, y0, data, data_len, series_count, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            //---------------------------------------------
            double[] rc = new double[outCount];
            // Fills outCount values in rc from the fitted arrays and LastValues. A return of 0
            // sends back the error text from the shared buffer.
            int err = LantarioTimeMultiMA1_Core(rc, outCount, series_count, Means, Phi, CovMatrix, y0, LogReturns ? 1 : 0, LastValues, -1, error_buffer);
            if (err == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // With FutureDataInRows, the buffer is rotated in place, passing columns then rows,
            // before the row-major copy below.
            if (!bmatrixPeriodsHorizontal)
            {
                Utils.rotate_array_itself(rc, FutureDataCols, FutureDataRows);
            }
            //---------------------------------------------

            CellValue[,] result = new CellValue[FutureDataRows, FutureDataCols];
            // Cell (i, j) takes rc[i * FutureDataCols + j], so with 3 columns cell (1, 0) reads
            // rc[3]. Each value goes through Utils.return_distrib_value.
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
