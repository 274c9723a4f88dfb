/*
 * Exposes a volatile spreadsheet array function that fits a multi-series GBM model to historical
 * data and writes generated values into the calling range. Evaluate validates the arguments and
 * reorders the data to row-major. LantarioTimeMultiGBMFitP_LLH_Core then fits only a mean vector
 * and a covariance matrix, which LantarioTimeMultiGBM_Core uses with the start values to fill a
 * buffer sized to the output. The buffer is reshaped to the caller's rows and columns. One static
 * error buffer is shared by all instances for the native failure messages.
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
    public class LantarioTimeMultiGBMFit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static and shared across every call, so failure text from a native call is read from
        /// here by ReturnErrorStr.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Success is a return of 1. Means and CovMatrix are caller-allocated outputs, filled in
        /// place.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeMultiGBMFitP_LLH_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiGBMFitP_LLH_Core(Int32 bNotCalcLLH, out double LLH, Double[] Means, Double[] CovMatrix,
                Double[] data, Int32 data_len, Int32 series_count, Int32 Uncertainty, Int32 LogReturns, Int32 idTwister, 
                byte[] error_buffer, Double[] stats = null);


        /// <summary>
        /// Writes into rc up to rc_len values from mu, CovMatrix and LastValues. A return of 0 is
        /// failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeMultiGBM_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiGBM_Core(Double[] rc, Int32 rc_len, Int32 series, Double[] mu, Double[] CovMatrix,
                Int32 LogReturns, Double[] LastValues, Int32 idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioTimeMultiGBMFit";

        public LantarioTimeMultiGBMFit()
        {
            // Positions Evaluate reads: 0 data, 1 DataInRows, 2 Uncertainty, 3 LogReturns, 4 Init
            // Values, 5 FutureDataInRows, 6 the slot given to ApplyForecastPeriodsMulti.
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
        /// Volatile, so the fit and generation are repeated on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string callerCellAddress;
            int nRows = 0, nCols = 0;

            // Initial output shape is the caller's range. The seventh argument may change it
            // later.
            int outputCellsCount = Utils.GetOutputCellsCount(out callerCellAddress, out nRows, out nCols, ref context);

            double[] data_arr;
            int dim1, dim2, dim3;
            // dim2 is treated below as the number of elements, and dim1 and dim3 as the two sides.
            if (!CDigitsArray.InitArray(parameters[0], out data_arr, out dim2, out dim1, out dim3, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // A one-row or one-column block is refused, as series and observations need separate
            // sides.
            if (dim1 == 1 || dim3 == 1)
                return "Error: {Data} must be a 2-dimensional array";

            // read optional arguments
            bool dataInRows = false;
            // Missing optional slots leave each flag false.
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
                // The zero check applies only without LogReturns and covers all dim2 elements.
                if (Utils.in_array_CYVATRA(data_arr, 0.0, dim2) == 1)
                {
                    return "Error: Unable to fit - please remove any zeros from the data set";
                }
            }

            // For example, 3 rows of 20 observations with DataInRows true gives series_num 3.
            int series_num = dataInRows ? dim1 : dim3;

            string errString = "";
            // Lets the seventh argument reshape nRows and nCols. A failure message comes back in
            // errString.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 6, ref nRows, ref nCols, series_num, isFutureDataInRows, ref errString))
                return errString;
            // Without an explicit seventh argument, the range's own cell count stands.
            if(parameters.Count > 6 && !Utils.param_is_missing(parameters[6]))
                outputCellsCount = nRows * nCols;

            if (dataInRows) //spread sheet stores arrays in column major order
            {
                // Must come before the tail of the data is read as start values.
                Utils.rotate_array_itself(data_arr, dim1, dim3); //change it to row major order
            }

            //do main job for fitting
            double[] LastValues = null;
            // Start values are prepared only without LogReturns. Otherwise LastValues goes to the
            // generator as null.
            if (LogReturns == false)
            {
                if (Enumerable.Count(parameters) > 4)
                {
                    if (!Utils.param_is_missing(parameters[4]))
                    {
                        int LastValues_len = 0;
                        if (!CDigitsArray.InitSingleDimArray(parameters[4], out LastValues, out LastValues_len))
                        {
                            return "Error: {Init Values} must be a valid array";
                        }
                        // Length must match the series count exactly.
                        if (LastValues_len != series_num)
                            return "Error: {Init Values} array length must be equal to number of historical series";
                    }
                }

                // The defaults are the last series_num elements. For 2 series and dim2 50, these
                // are elements 48 and 49.
                if (LastValues == null) // not supplied just take from the data
                {
                    LastValues = new double[series_num];
                    for (int i = 0; i < series_num; i++)
                        LastValues[i] = data_arr[(dim2 - series_num) + i]; //pickup last states
                }
            }
            // By default each series needs its own output column, otherwise its own row. For
            // example, 2 series need 2 columns.
            bool broadSheetIsByRow = !isFutureDataInRows;
            if (broadSheetIsByRow)
            {
                if (nCols != series_num)
                    return "Error: Number of output columns must be equal to number of historical series";
            }
            else if (nRows != series_num)
                return "Error: Number of output rows must be equal to number of historical series";

            // The mean has one value per series, and the covariance matrix series_num squared, for
            // example 4 for two series.
            int cov_matrix_len = series_num * series_num;

            double[] mu_val = new double[series_num];
            double[] CovMatrix_val = new double[cov_matrix_len];
            double llh = Double.NaN;

            // Fits with bNotCalcLLH 0, so llh is computed. Only mu_val and CovMatrix_val are used
            // afterwards.
            if (1 != LantarioTimeMultiGBMFitP_LLH_Core(0, out llh, mu_val, CovMatrix_val, 
                    data_arr, dim2, series_num, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // outputCellsCount doubles, the same length passed as rc_len.
            double[] mat_rc = new double[outputCellsCount];
            int res_val = LantarioTimeMultiGBM_Core(mat_rc, outputCellsCount, series_num, mu_val, CovMatrix_val, 
                LogReturns?1:0, LastValues, -1, error_buffer);
            if (res_val == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Row-oriented output is rotated to row-major so the copy below can read it in order.
            if (broadSheetIsByRow == false) //spread sheet stores arrays in column major order
            {
                Utils.rotate_array_itself(mat_rc, nCols, nRows); //change it to row major order
            }

            // Copies mat_rc row by row into the returned matrix through return_distrib_value.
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
        /// Returns the fixed function name for every culture.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;

        }
    }
}
