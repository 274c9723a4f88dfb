/*
 * Fits a multivariate GBM model to a spreadsheet range through a native library routine and
 * returns a fit object. Evaluate checks the data range and up to five optional arguments, refuses
 * a dimension of 1 or, without log returns, any zero, and rotates the array in place when
 * DataInRows is set. The native routine fills a mean vector, one flat square matrix and four
 * statistics, or leaves a message in the class-wide static error buffer. These become a
 * LantarioTimeMultiGBM(...) argument string, which is cached with the statistics under the
 * context's reference and then returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Collections;

namespace CyvaTra
{
    public class LantarioTimeMultiGBMFitObject : ICustomFunction
    {
        /// <summary>
        /// Set once in the constructor; its order decides which index Evaluate reads for each
        /// argument.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        //
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint =
            "LantarioTimeMultiGBMFitP_LLH_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiGBMFitP_LLH_Core(int bNotCalcLLH, out double LLH, double[] Means, double[] CovMatrix, double[] data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[]? stats = null);
        //
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Returned by Name and GetName; the fit string built in Evaluate begins with
        /// LantarioTimeMultiGBM instead.
        /// </summary>
        string functionName = "LantarioTimeMultiGBMFitObject";

        /// <summary>
        /// Index 0 is the required data range; indexes 1 to 5 are optional and are read as
        /// DataInRows, Uncertainty, Log Returns, Init Values and FutureDataInRows. Empty arguments
        /// are not turned into 0.
        /// </summary>
        public LantarioTimeMultiGBMFitObject()
        {
            // range	data	A vertical or transposed horizontal range that represents the data set to fit.
            // bool	Data In Rows	Optional input indicating the way the data are organized in range Data.
            //bool	Uncertainty	Optional input allowing the inclusion of parameter uncertainty.
            //bool	Log Returns	Optional input where the user may specify that the returns are logged.
            //
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Spreadsheet, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }


        // Requird CustomFunction implementation
        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Number;
        /// <summary>
        /// Marked volatile, so every recalculation runs the native fit again.
        /// </summary>
        bool IFunction.Volatile => true;
        //
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        // Computes the function value.
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // strRef comes from GetOutputCellsCount and is the key for the cached statistics and
            // for the returned fit object.
            string strRef;
            int rows = 1;
            int cols = 0;
            //
            int fit_index_stats = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            //
            double[] data;
            //
            int data_len, series_count_tmp, actual_data_length;
            //


            // INIT INPUT DATA
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out series_count_tmp, out actual_data_length, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Either reported dimension being 1 is refused. series_count later takes
            // series_count_tmp when DataInRows is set, with the array rotated in place to match,
            // and actual_data_length otherwise.
            if (series_count_tmp == 1 || actual_data_length == 1) // only one series
                return "Error: {Data} must be a 2-dimensional array";


            // DataInRows
            bool bDataInRows = false;
            if (parameters.Count > 1) // DataInRows  
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows))
                    return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            }


            // FUTURE DATA IN COLUMNS OR ROWS
            bool bFutureDataInRows = false;
            // Read before Uncertainty and Log Returns, so its error message wins when several
            // flags are invalid.
            if (parameters.Count > 5) // FutureDataInRows       
            {
                if (!Utils.GetDefaultArgBool(parameters[5], ref bFutureDataInRows))
                    return "Error: FutureDataInRows must be TRUE or FALSE(1 or 0)";
            }



            // UNCERTAINTY
            bool bUncertainty = false;
            if (parameters.Count > 2) // UNCERTAINTY
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref bUncertainty))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)"; ;
            }

            // LOG RETURNS
            bool bLogReturns = false;
            // Log Returns decides both whether zeros are refused and whether Init Values are used.
            if (parameters.Count > 3) // bLogReturns       
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref bLogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            //
            // data cannot include zeros if we do no do log-returns
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_len))
            {
                // Only without log returns does a 0.0 among the data_len values stop the fit here.
                return "Error: Unable to fit - please remove any zeros from the data set";
            }


            // series_count
            int series_count = bDataInRows ? series_count_tmp : actual_data_length;

            // we need to rotate data array if it is in rows
            if (bDataInRows) // 
                Utils.rotate_array_itself(data, series_count_tmp, actual_data_length);
            //

            // INIT VALUES
            double[]? InitValues = null;
            // Init Values are used only without log returns; otherwise InitValues stays null and
            // its string slot stays empty.
            if (!bLogReturns) // only then  
            {
                if (Enumerable.Count(parameters) > 4) // Init Values
                {
                    if (!Utils.param_is_missing(parameters[4]))
                    {
                        int tmp_init_values_length = 0;
                        // The length must equal series_count; 2 series with a 3-value array fail
                        // the check below.
                        if (!CDigitsArray.InitSingleDimArray(parameters[4], out InitValues, out tmp_init_values_length))
                        {
                            return "Error: {Init Values} must be a valid array";
                        }
                        //
                        if (tmp_init_values_length != series_count)
                            return "Error: {Init Values} array length must be equal to number of historical series";
                    }

                }


                // if we do not have initial vals we must generate them from the data
                if (InitValues == null)
                {
                    InitValues = new double[series_count];
                    // With no usable argument, the last series_count elements of the possibly
                    // rotated data are copied: data_len 10 and series_count 2 give data[8] and
                    // data[9].
                    for (int i = 0; i < series_count; i++)
                        InitValues[i] = data[data_len - series_count + i];
                }
            }


            //
            bool bNotCalcLLH = !bFutureDataInRows;

            //
            int c_len = series_count * series_count;
            double[] c_mean = new double[series_count];
            // Passed as the CovMatrix argument and written by the native routine as a flat
            // series_count by series_count block, 4 elements for 2 series.
            double[] c_Mx = new double[c_len];
            double LLH = double.NaN;
            // Gets four statistics from the native call, made with idTwister -1; a return other
            // than 1 means failure, with the message left in error_buffer.
            double[] fit_stats = new double[4];

            //
            if (1 != LantarioTimeMultiGBMFitP_LLH_Core(0, out LLH, c_mean, c_Mx,   data, data_len, series_count,
                bUncertainty ? 1 : 0, bLogReturns ? 1 : 0, -1, error_buffer, fit_stats))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }



            // FILL IN COMMON STATS
            string tmp_str = "LantarioTimeMultiGBM(";
            //
            string tmp_str_val = "";
            //
            Utils.array_to_str(out tmp_str_val, c_mean, series_count, 1); 
            // The mean is shaped series_count by 1 and the matrix series_count by series_count,
            // each followed by list_delimiter.
            tmp_str += tmp_str_val + Utils.list_delimiter;
            //
            Utils.array_to_str(out tmp_str_val, c_Mx, series_count, series_count);
            tmp_str += tmp_str_val + Utils.list_delimiter;

            // bLogReturns
            tmp_str += (bLogReturns ? "TRUE" : "FALSE") + Utils.list_delimiter;

            // Init Values
            tmp_str_val = "";
            if (InitValues != null)
            {
                Utils.array_to_str(out tmp_str_val, InitValues, series_count, 1); 
            }

            // Kept even when empty so the following argument keeps its position; the
            // FutureDataInRows flag and the closing parenthesis then end the string, which is
            // cached with fit_stats under strRef and returned.
            tmp_str += tmp_str_val + Utils.list_delimiter;


            // bNotCalcLLH
            tmp_str += (bFutureDataInRows ? "TRUE" : "FALSE") + ")"; // don not forget closing parantheses
            //
            Utils.FitStatsCache_AddCommon_LIBCore(strRef, fit_stats, tmp_str, null);


            //
            // Finally return the fit object
            return Utils.ReturnFitObject(strRef, tmp_str, fit_stats);

        }
    }
}
