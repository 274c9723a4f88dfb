/*
 * Fits a single-parameter death model to a data series and returns a line of generated values
 * sized to the caller's range. Evaluate validates the array and flags and picks the N0 start
 * value. It then calls the native fit for lambda and passes lambda to the native generator,
 * writing the results down or across the output range. A static error buffer shared by both native
 * calls carries the failure message back to the cell.
 */
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Spreadsheet = DevExpress.Spreadsheet;
namespace CyvaTra
{
    /// <summary>
    /// This is a spreadsheet custom function. The engine reads its metadata properties and calls
    /// Evaluate for the result array.
    /// </summary>
    public class LantarioTimeDeathFit : Spreadsheet.Functions.ICustomFunction
    {
        private readonly Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Name and GetName both return this string regardless of culture.
        /// </summary>
        string functionName = "LantarioTimeDeathFit";
        /// <summary>
        /// The fit produces only one value, so params_ has one slot.
        /// </summary>
        int params_cnt = 1;
        public LantarioTimeDeathFit()
        {
            // The five slots are data, Uncertainty, LogReturns, N0 and Forecast Period Start.
            // Evaluate indexes them as 0 to 4, so their order is fixed. Empty cells are not turned
            // into zeros.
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
                                          // the 'N0' parameter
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
        /// Volatile is true, so every recalculation re-runs Evaluate.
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
            // Gets the height and width of the caller's range into rows_out and cols_out.
            // param_out is then overwritten below.
            int param_out = Utils.GetOutputCellsCount(out address_out, out rows_out, out cols_out, ref context);


            string error_if_not_period_of_interest = "";
            // Argument 4 (Forecast Period Start) is checked here. rows_out and cols_out may come
            // back changed because they are passed by ref. A false result returns the helper's
            // text as the cell value.
            bool param_res = Utils.ApplyForecastPeriods(parameters, 4, ref rows_out, ref cols_out, ref error_if_not_period_of_interest);
            if (param_res == false)
                return error_if_not_period_of_interest; //return error if not a period of interest

            // Fills only one line of cells: down column 0 when rows_out is at least cols_out,
            // otherwise along row 0. For example, 6×2 gives 6 values downward and 1×4 gives 4
            // values across.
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
            // The data must convert to a one-dimensional double array. Otherwise an error text is
            // returned.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            var bUncertainty = false;
            // Uncertainty and LogReturns default to false if omitted. A value that does not pass
            // the boolean check returns an error.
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

            // Zero values block the fit only when LogReturns is false.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // Sets the N0 passed to the generator. With LogReturns true it stays NaN. Otherwise it
            // is the last data value, replaced by argument 3 when that argument is given and
            // converts to a number. For example, data {40, 35, 31} gives 31 unless N0 is supplied.
            double nN0 = double.NaN;
            if (!bLogReturns)
            {
                nN0 = data[data_len - 1];

                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                    {
                        if (!Utils.coerce_to_double(parameters[3], ref nN0))
                            return "Error: N0 is not valid";
                    }
                }
            }


            double LLH = double.NaN;
            double[] params_ = new double[params_cnt];
            double[] a_out;

            // bNotCalcLLH is 0, so LLH is computed as well as lambda. Success requires a return of
            // exactly 1. Otherwise the message in error_buffer is returned.
            if (1 != LantarioTimeDeathFitP_LLH_Core(
                0,
                out LLH,
                out params_[0],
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
                // Passes nN0 as n and the fitted lambda as lambda. t is fixed at 1, and the
                // LogReturns flag goes in as bLog10. A return of 0 is failure.
                ret = LantarioTimeDeath_Core(a_out, param_out, nN0, params_[0], 1, (bLogReturns) ? 1 : 0, -1, error_buffer);

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }
            // Cells beyond the single filled row or column stay unset.
            CellValue[,] output_arr = new CellValue[rows_out, cols_out];

            int row_ = 0;
            int col_ = 0;
            // Copies a_out in order, moving down or across by one cell per value.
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
        /// Native fit; its only parameter output is lambda, stored in params_[0].
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioTimeDeathFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double lamda, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        /// <summary>
        /// Native generator that writes rc_len values into rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioTimeDeath_Core(double[] rc, int rc_len, double n, double lambda, double t, int bLog10, int idTwister = (-1), byte[] error_bufer = null);


        /// <summary>
        /// Both native calls in this class share this static buffer. A message must be read before
        /// the next call overwrites it.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
