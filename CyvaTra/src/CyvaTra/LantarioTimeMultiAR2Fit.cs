/*
 * Exposes a volatile spreadsheet array function that fits a multi-series AR2 model to a block of
 * historical data and fills the calling range with values generated from the fitted parameters.
 * Evaluate reads and checks the arguments, puts the data into row-major order and fits it through
 * LantarioTimeMultiAR2FitP_LLH_Core. It then passes the fitted means, the two lag matrices, the
 * covariance matrix and the two state vectors to LantarioTimeMultiAR2_Core, and reshapes the
 * filled buffer to the caller's rows and columns. Both native calls write failure text into one
 * static error buffer that every instance shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;


namespace CyvaTra
{
    public class LantarioTimeMultiAR2Fit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Shared by all instances and calls. Each native call writes its failure text here and
        /// ReturnErrorStr reads it back, so a failure is reported from this buffer before any later
        /// native call reuses it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Fitting entry point. The code treats a return of 1 as success. It fills the output
        /// arrays in place, so they must be allocated before the call: series count for vectors,
        /// its square for matrices.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeMultiAR2FitP_LLH_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiAR2FitP_LLH_Core(Int32 bNotCalcLLH, out double LLH, Double[] Means, Double[] Phi1, Double[] Phi2, Double[] CovMatrix, Double[] y0, Double[] y_1, Double[] data, Int32 data_len, Int32 series_count, Int32 Uncertainty, Int32 LogReturns, Int32 idTwister, byte[] error_buffer, Double[] stats = null);

        /// <summary>
        /// Generation entry point. It gets rc with rc_len slots and the fitted parameters, and a
        /// return of 0 is treated as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeMultiAR2_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiAR2_Core(Double[] rc, Int32 rc_len, Int32 series, Double[] mu, Double[] Phi1, Double[] Phi2, Double[] CovMatrix, Double[] y0, Double[] y1, Int32 LogReturns, Double[] LastValues, Int32 idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioTimeMultiAR2Fit";

        public LantarioTimeMultiAR2Fit()
        {
            // Argument slots in order: data, DataInRows, Uncertainty, LogReturns, Init Values,
            // FutureDataInRows, and a seventh slot read by ApplyForecastPeriodsMulti. Evaluate
            // reads parameters by these positions, so reordering them breaks it.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},   // Init Values
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
            };
        }

        public String Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
        /// <summary>
        /// Marked volatile, so the function is evaluated again on each recalculation and both
        /// native calls run again.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string callerCellAddress;
            int nRows = 0, nCols = 0;

            // Starts from the size of the calling range. nRows, nCols and the count can be
            // replaced later from the seventh argument.
            int outputCellsCount = Utils.GetOutputCellsCount(out callerCellAddress, out nRows, out nCols, ref context);

            double[] data_arr;
            int dim1, dim2, dim3;
            // dim2 is used below as the element count of data_arr, and dim1 and dim3 as its two
            // sides.
            if (!CDigitsArray.InitArray(parameters[0], out data_arr, out dim2, out dim1, out dim3, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Rejects a single row or column, since series_num is taken from one side and the
            // observations run along the other.
            if (dim1 == 1 || dim3 == 1)
                return "Error: {Data} must be a 2-dimensional array";

            // read optional arguments
            bool dataInRows = false;
            // Each flag keeps its false default when its slot is absent from parameters.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref dataInRows))
                    return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            }

            bool isFutureDataInRows = false;
            if (parameters.Count > 5)
            {
                if (!Utils.GetDefaultArgBool(parameters[5], ref isFutureDataInRows))
                    return "Error: FutureDataInRows must be TRUE or FALSE(1 or 0)";
            }

            bool Uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }

            bool LogReturns = false;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref LogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            //check arguments(after we have read all the possible arguments):
            if (LogReturns == false)
            {
                // Without LogReturns, no zero may appear among the dim2 data elements. With
                // LogReturns this check is skipped.
                if (Utils.in_array_CYVATRA(data_arr, 0.0, dim2) == 1)
                {
                    return "Error: Unable to fit - please remove any zeros from the data set";
                }
            }
            // Series run along columns unless DataInRows is set. For example, 10 rows by 3 columns
            // with DataInRows false gives series_num 3.
            int series_num = dataInRows ? dim1 : dim3;

            string errString = "";
            // May resize nRows and nCols from the seventh argument, using the series count and
            // output orientation. On failure, errString holds the message returned.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 6, ref nRows, ref nCols, series_num, isFutureDataInRows, ref errString))
                return errString;
            // Only an explicit seventh argument changes the cell count. Otherwise the caller's
            // range size is kept.
            if(parameters.Count > 6 && !Utils.param_is_missing(parameters[6]))
                outputCellsCount = nRows * nCols;

            if (dataInRows) //spread sheet stores arrays in column major order
            {
                // Must run before the Init Values default below, which reads the last series_num
                // entries in row-major order.
                Utils.rotate_array_itself(data_arr, dim1, dim3); //change it to row major order
            }

            //do main job for fitting
            double[] InitValues_val = null;
            // Start values are gathered only without LogReturns. With LogReturns, InitValues_val
            // stays null and is passed to the generator as null.
            if (LogReturns == false)
            {
                if (Enumerable.Count(parameters) > 4)
                {
                    if (!Utils.param_is_missing(parameters[4]))
                    {
                        int InitValues_val_len = 0;
                        if (!CDigitsArray.InitSingleDimArray(parameters[4], out InitValues_val, out InitValues_val_len))
                        {
                            return "Error: {Init Values} must be a valid array";
                        }
                        // Exactly one start value per series is required.
                        if (InitValues_val_len != series_num)
                            return "Error: {Init Values} array length must be equal to number of historical series";
                    }
                }
                
                // Default start values come from the end of the data. With series_num 3 and dim2
                // 30, they are elements 27, 28 and 29, the final observation of each series.
                if (InitValues_val == null) // not supplied just take from the data
                {
                    InitValues_val = new double[series_num];
                    for (int i = 0; i < series_num; i++)
                        InitValues_val[i] = data_arr[(dim2 - series_num) + i]; //pickup last states
                }
            }
            // With FutureDataInRows false, the output needs one column per series, so a 12 by 3
            // range suits three series. Otherwise it needs one row per series.
            bool broadSheetIsByRow = !isFutureDataInRows;
            if (broadSheetIsByRow)
            {
                if (nCols != series_num)
                    return "Error: Number of output columns must be equal to number of historical series";
            }
            else if (nRows != series_num)
                return "Error: Number of output rows must be equal to number of historical series";

            // Fit outputs: vectors of series_num values and matrices of series_num squared, for
            // example 9 values for three series.
            int cov_matrix_len = series_num * series_num;
            double[] mu_val = new double[series_num];
            double[] Phi1_val = new double[cov_matrix_len];
            double[] Phi2_val = new double[cov_matrix_len];
            double[] CovMatrix_val = new double[cov_matrix_len];
            double[] y0_val = new double[series_num];
            double[] y_1_val = new double[series_num];

            double llh = Double.NaN;
            // bNotCalcLLH 0 makes the fit compute llh, but only the parameter arrays are used
            // afterwards.
            if (1 != LantarioTimeMultiAR2FitP_LLH_Core(0, out llh, 
                mu_val, Phi1_val, Phi2_val, CovMatrix_val, y0_val, y_1_val,
                data_arr, dim2, series_num, Uncertainty?1:0, LogReturns?1:0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // One double per output cell, with outputCellsCount passed to the generator as the
            // buffer length.
            double[] mat_rc = new double[outputCellsCount];
            int res_val = LantarioTimeMultiAR2_Core(mat_rc, outputCellsCount, series_num, 
                mu_val, Phi1_val, Phi2_val, CovMatrix_val, y0_val, y_1_val, 
                LogReturns ? 1 : 0, InitValues_val, -1, error_buffer);
            if (res_val == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // When output series run along rows, the buffer is rotated to row-major so the copy
            // below can walk it row by row.
            if (broadSheetIsByRow == false) //spread sheet stores arrays in column major order
            {
                Utils.rotate_array_itself(mat_rc, nCols, nRows); //change it to row major order
            }

            // Copies mat_rc into the result in row-major order, converting each value with
            // return_distrib_value.
            CellValue[,] mat = new CellValue[nRows,nCols];
            int mm = 0;
            for (int i = 0; i < nRows; i++)
            {
                for (int j = 0; j < nCols; j++)
                    mat[i,j] = Utils.return_distrib_value(mat_rc[mm++]);
            }

            return mat;
        }

        /// <summary>
        /// Returns the same fixed name as Name, whatever culture is passed.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;

        }
    }
}
