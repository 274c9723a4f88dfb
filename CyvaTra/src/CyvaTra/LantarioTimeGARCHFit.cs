/*
 * Fits a GARCH-style model to a data series and returns generated values shaped to the caller's
 * spreadsheet range. Evaluate reads the range size and applies the forecast-period argument. It
 * then validates the data and flags, runs the native fit for seven values, and feeds part of them
 * to the native generator. The generated values are written along the first column or row of the
 * range. Both native calls report errors through a single static buffer.
 */
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Spreadsheet = DevExpress.Spreadsheet;
namespace CyvaTra
{
    /// <summary>
    /// This is a spreadsheet custom function that returns an array. The engine calls Evaluate with
    /// the arguments laid out by Parameters.
    /// </summary>
    public class LantarioTimeGARCHFit : Spreadsheet.Functions.ICustomFunction
    {
        private readonly Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Returned by both Name and GetName, so the formula name is culture-independent.
        /// </summary>
        string functionName = "LantarioTimeGARCHFit";
        /// <summary>
        /// Length of params_, one slot per value the GARCH fit writes out.
        /// </summary>
        int params_cnt = 7;
        public LantarioTimeGARCHFit()
        {
            // Argument order is data, Uncertainty, LogReturns, StartValue and Forecast Period
            // Start. Evaluate reads indexes 0 to 4 by this order. Empty cells are not read as
            // zeros.
            functionParameters = new[] {
                                          // the 'datArray' parameter
                                          new Spreadsheet.Functions.ParameterInfo(Spreadsheet.Functions.ParameterType.Array)
                                              { ConvertEmptyValueToZero = false },
                                          // the 'Uncertainty' parameter
                                          new Spreadsheet.Functions.ParameterInfo(Spreadsheet.Functions.ParameterType.Value,
                                                                Spreadsheet.Functions.ParameterAttributes.Optional)
                                                                { ConvertEmptyValueToZero = false },
                                          // the 'LogReturns' parameter
                                          new Spreadsheet.Functions.ParameterInfo(Spreadsheet.Functions.ParameterType.Value,
                                                                Spreadsheet.Functions.ParameterAttributes.Optional)
                                                                { ConvertEmptyValueToZero = false },
                                          // the 'StartValue' parameter
                                          new Spreadsheet.Functions.ParameterInfo(Spreadsheet.Functions.ParameterType.Value,
                                                                Spreadsheet.Functions.ParameterAttributes.Optional)
                                                                { ConvertEmptyValueToZero = false },
                                          // the 'Forecast Period Start' parameter
                                          new Spreadsheet.Functions.ParameterInfo(Spreadsheet.Functions.ParameterType.Value,
                                                                Spreadsheet.Functions.ParameterAttributes.Optional)
                                                                { ConvertEmptyValueToZero = false }
                                      };

        }
        public string Name
        {
            get { return functionName; }
        }

        Spreadsheet.Functions.ParameterInfo[] Spreadsheet.Functions.IFunction.Parameters
        {
            get { return functionParameters; }
        }
        Spreadsheet.Functions.ParameterType Spreadsheet.Functions.IFunction.ReturnType
        {
            get { return Spreadsheet.Functions.ParameterType.Array; }
        }
        /// <summary>
        /// Volatile, so Evaluate runs on every recalculation.
        /// </summary>
        bool Spreadsheet.Functions.IFunction.Volatile
        {
            get { return true; }
        }
        Spreadsheet.Functions.ParameterValue Spreadsheet.Functions.IFunction.Evaluate(IList<Spreadsheet.Functions.ParameterValue> parameters, Spreadsheet.Functions.EvaluationContext context)
        {
            string address_out;
            int rows_out = 0;
            int cols_out = 0;
            // Puts the output range's rows and columns into rows_out and cols_out. The count
            // returned here is replaced below.
            int param_out = Utils.GetOutputCellsCount(out address_out, out rows_out, out cols_out, ref context);


            string error_if_not_period_of_interest = "";
            // Handles argument 4, Forecast Period Start. rows_out and cols_out are passed by ref
            // and may change. On false, the text in error_if_not_period_of_interest becomes the
            // result.
            bool param_res = Utils.ApplyForecastPeriods(parameters, 4, ref rows_out, ref cols_out, ref error_if_not_period_of_interest);
            if (param_res == false)
                return error_if_not_period_of_interest; //return error if not a period of interest

            // Picks one direction. Ranges with rows_out ≥ cols_out are filled down column 0, and
            // wider ranges along row 0. For example, 20×1 gives 20 values in a column and 1×7
            // gives 7 values in a row.
            int need_row_inc = 0, need_column_inc = 0;
            if (rows_out >= cols_out)
            {
                param_out = rows_out;
                need_row_inc = 1;
            }
            else
            {
                param_out = cols_out;
                need_column_inc = 1;
            }


            double[] data;
            int data_len;
            // Reads the data argument into a flat double array and its length.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            var bUncertainty = false;
            // Omitted flags stay false. Supplied ones must pass the boolean check or an error text
            // is returned.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }

            var bLogReturns = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref bLogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            // The zero check runs only when LogReturns is false.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // Sets the LastValue for the generator. With LogReturns it stays NaN. Otherwise it
            // defaults to the last data value, and argument 3 replaces it when present and
            // numeric. For example, data {3, 4, 7} with StartValue 10 gives 10.
            double nCurValue = double.NaN;
            if (!bLogReturns)
            {
                nCurValue = data[data_len - 1];

                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                    {
                        if (!Utils.coerce_to_double(parameters[3], ref nCurValue))
                            return "Error: Init Value is not valid";
                    }
                }
            }


            double LLH = double.NaN;
            double[] params_ = new double[params_cnt];
            double[] a_out;

            // With bNotCalcLLH 0 the fit also computes LLH. Out values fill params_ in order: mu,
            // omega, a, b, sigma1, sigma_last, r_last. Any return other than 1 returns the
            // error_buffer text.
            if (1 != LantarioTimeGARCHFitP_LLH_Core(
                0,
                out LLH,
                out params_[0],
                out params_[1],
                out params_[2],
                out params_[3],
                out params_[4],
                out params_[5],
                out params_[6],
                data,
                data_len,
                (bUncertainty) ? 1 : 0,
                (bLogReturns) ? 1 : 0,
                -1,
                error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                int ret;
                a_out = new double[param_out];
                // Passes params_ 0 to 3, then params_ 5 and 6 (sigma_last and r_last) as sigma0
                // and r0; params_ 4 is not passed. A return of 0 reports the buffered error.
                ret = LantarioTimeGARCH_Core(a_out, param_out, params_[0], params_[1], params_[2], params_[3], params_[5], params_[6], (bLogReturns) ? 1 : 0, nCurValue, -1, error_buffer);

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }
            // Sized to the whole range, but only one line of it is written.
            CellValue[,] output_arr = new CellValue[rows_out, cols_out];

            int row_ = 0;
            int col_ = 0;
            // Places a_out values one per cell, stepping only down or only across.
            for (int i = 0; i < param_out; i++)
            {
                output_arr[row_, col_] = a_out[i];
                row_ += need_row_inc;
                col_ += need_column_inc;
            }

            return output_arr;
        }

        string Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Native GARCH fit. stats keeps its null default.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioTimeGARCHFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega, out double a, out double b, out double sigma1, out double sigma_last, out double r_last, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        /// <summary>
        /// Native generator that writes rc_len values to rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioTimeGARCH_Core(double[] rc, int rc_len, double mu, double omega, double a, double b, double sigma0, double r0, int LogReturn, double LastValue, int idTwister = (-1), byte[] error_bufer = null);


        /// <summary>
        /// Shared by every call in this class. Whichever native call fails leaves its message here
        /// for ReturnErrorStr.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
