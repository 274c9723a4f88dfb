/*
 * Exposes a volatile spreadsheet array function that fits a multi-series GARCH model to historical
 * data and fills the calling range with values generated from the fit. Evaluate checks the
 * arguments, puts the data into row-major order and calls LantarioTimeMultiGARCHFitP_LLH_Core,
 * which fills the means, three coefficient matrices and the last h and e states. It passes those
 * unchanged, with the same fixed orders, to LantarioTimeMultiGARCH_Core, then reshapes the
 * generated buffer to the caller's rows and columns. One static error buffer, shared by every
 * instance, carries failure text from either native call.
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
    public class LantarioTimeMultiGARCHFit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static, so all instances and calls share it. Each failing native call leaves its message
        /// here for ReturnErrorStr to read.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// The code treats a return of 1 as success. The caller allocates Means, a, b, c, h_last
        /// and e_last, which the call fills in place.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeMultiGARCHFitP_LLH_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiGARCHFitP_LLH_Core(
            Int32 bNotCalcLLH, out double LLH, Double[] Means, Double[] a, Double[] b, Double[] c,
            Double[] h_last, Double[] e_last,
            Double[] data, Int32 data_len, Int32 series_count, Int32 order_1, Int32 order_2, 
            Int32 Uncertainty, Int32 LogReturns, Int32 idTwister, 
            byte[] error_buffer, Double[] stats = null);


        /// <summary>
        /// Gets the fitted arrays and fills rc up to rc_len values. A return of 0 means failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeMultiGARCH_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiGARCH_Core(Double[] rc, Int32 rc_len, Int32 series, Int32 order1, Int32 order2,
                Double[] mu, Double[] a, Double[] b, Double[] CovMatrix, Double[] h0, Double[] e0, Int32 LogReturns, Double[] LastValues, Int32 idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioTimeMultiGARCHFit";

        public LantarioTimeMultiGARCHFit()
        {
            // Slot order that Evaluate relies on: data, DataInRows, Uncertainty, LogReturns, Init
            // Values, FutureDataInRows, then a seventh slot handled by ApplyForecastPeriodsMulti.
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
        /// Volatile, so each recalculation refits and generates again.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string callerCellAddress;
            int nRows = 0, nCols = 0;

            // nRows, nCols and the cell count start from the calling range and may be replaced by
            // the seventh argument.
            int outputCellsCount = Utils.GetOutputCellsCount(out callerCellAddress, out nRows, out nCols, ref context);

            double[] data_arr;
            int dim1, dim2, dim3;
            // dim2 serves as the total element count of data_arr below, and dim1 and dim3 as its
            // two sides.
            if (!CDigitsArray.InitArray(parameters[0], out data_arr, out dim2, out dim1, out dim3, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Both sides must exceed one, since one side gives the series count and the other the
            // observations.
            if (dim1 == 1 || dim3 == 1)
                return "Error: {Data} must be a 2-dimensional array";

            // read optional arguments
            bool dataInRows = false;
            // A flag whose slot is absent keeps its false default.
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
                // Zeros are rejected only when LogReturns is false.
                if (Utils.in_array_CYVATRA(data_arr, 0.0, dim2) == 1)
                {
                    return "Error: Unable to fit - please remove any zeros from the data set";
                }
            }

            // series_num is the row count when DataInRows is set, otherwise the column count.
            int series_num = dataInRows ? dim1 : dim3;
            // Both orders are fixed at 1 and passed to the fit and the generator, so the two calls
            // always agree on them.
            int order1 = 1, order2 = 1;

            string errString = "";
            // Can override nRows and nCols from the seventh argument. If it fails, errString is
            // returned as the result.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 6, 
                ref nRows, ref nCols, series_num , isFutureDataInRows, ref errString))
                return errString;
            // The cell count is recomputed only when the seventh argument is present.
            if(parameters.Count > 6 && !Utils.param_is_missing(parameters[6]))
                outputCellsCount = nRows * nCols;

            if (dataInRows) //spread sheet stores arrays in column major order
            {
                // Converts the data to row-major before the last-values default reads its tail.
                Utils.rotate_array_itself(data_arr, dim1, dim3); //change it to row major order
            }

            //do main job for fitting
            double[] LastValues = null;
            // LastValues stays null when LogReturns is set, and null is what the generator then
            // receives.
            if (LogReturns == false)
            {
                if (parameters.Count() > 4)
                {
                    if (!Utils.param_is_missing(parameters[4]))
                    {
                        int LastValues_len = 0;
                        if (!CDigitsArray.InitSingleDimArray(parameters[4], out LastValues, out LastValues_len))
                        {
                            return "Error: {Init Values} must be a valid array";
                        }
                        // The supplied array must hold one value per series.
                        if (LastValues_len != series_num)
                            return "Error: {Init Values} array length must be equal to number of historical series";
                    }
                }

                // Without a supplied array, the last series_num elements are used. For series_num
                // 4 and dim2 40, these are elements 36 to 39.
                if (LastValues == null) // not supplied just take from the data
                {
                    LastValues = new double[series_num];
                    for (int i = 0; i < series_num; i++)
                        LastValues[i] = data_arr[(dim2 - series_num) + i]; //pickup last states
                }
            }
            // One output column per series when FutureDataInRows is false, else one output row per
            // series. For example, 4 series need a 4-column range in the default layout.
            bool broadSheetIsByRow = !isFutureDataInRows;
            if (broadSheetIsByRow)
            {
                if (nCols != series_num)
                    return "Error: Number of output columns must be equal to number of historical series";
            }
            else if (nRows != series_num)
                return "Error: Number of output rows must be equal to number of historical series";

            // Vectors hold series_num values and matrices series_num squared. For 4 series, that
            // is 16 values each.
            int cov_matrix_len = series_num * series_num;
            double[] mu_val = new double[series_num];
            double[] Alpha_val = new double[cov_matrix_len];
            double[] Beta_val = new double[cov_matrix_len];
            double[] Omega_val = new double[cov_matrix_len];
            // last_h_val holds a full series_num by series_num block and last_e_val one value per
            // series. They go from the fit to the generator as h0 and e0.
            double[] last_h_val = new double[cov_matrix_len];
            double[] last_e_val = new double[series_num];
            double llh = Double.NaN;

            // Omega_val fills the fit's c slot and is handed to the generator in its CovMatrix
            // slot. llh is computed but not used afterwards.
            if (1 != LantarioTimeMultiGARCHFitP_LLH_Core(0, out llh,
                mu_val, Alpha_val, Beta_val, Omega_val, last_h_val, last_e_val,
                data_arr, dim2, series_num, order1, order2, 
                Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Buffer of outputCellsCount doubles, passed with that length.
            double[] mat_rc = new double[outputCellsCount];
            int res_val = LantarioTimeMultiGARCH_Core(mat_rc, outputCellsCount, series_num, order1, order2,
                mu_val, Alpha_val, Beta_val, Omega_val, last_h_val, last_e_val, 
                LogReturns ? 1 : 0, LastValues, -1, error_buffer);
            if (res_val == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Output laid out by series rows is rotated to row-major before the copy.
            if (broadSheetIsByRow == false) //spread sheet stores arrays in column major order
            {
                Utils.rotate_array_itself(mat_rc, nCols, nRows); //change it to row major order
            }

            // Fills the result row by row from mat_rc, each value through return_distrib_value.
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
        /// Same fixed name as Name, independent of culture.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;

        }
    }
}
