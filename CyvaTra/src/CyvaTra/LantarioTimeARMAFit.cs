/*
 * Turns a column or row of data into an array of ARMA-style forecast values for a spreadsheet cell
 * range. Evaluate reads the size of the caller's range, checks the data array and the optional
 * flags, and calls the native fit to get seven values. It then passes those values to the native
 * generator, which fills one value per output cell, and lays the results along the range. Both
 * native calls write their messages to one static error buffer, which is read right after
 * whichever call fails.
 */
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Spreadsheet = DevExpress.Spreadsheet;
namespace CyvaTra
{
    /// <summary>
    /// This is a custom spreadsheet function. The engine reads Name, Parameters, ReturnType and
    /// Volatile, and calls Evaluate to produce the cell result.
    /// </summary>
    public class LantarioTimeARMAFit : Spreadsheet.Functions.ICustomFunction
    {
        private readonly Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Name and GetName both return this string, so the formula name is the same in every
        /// culture.
        /// </summary>
        string functionName = "LantarioTimeARMAFit";
        /// <summary>
        /// This is the length of params_ and matches the seven out values the fit call fills.
        /// </summary>
        int params_cnt = 7;
        public LantarioTimeARMAFit()
        {
            // There are five argument slots, in this order: data array (required), then
            // Uncertainty, LogReturns, StartValue and Forecast Period Start. Evaluate reads them
            // by these positions, so reordering them breaks its indexes. Setting
            // ConvertEmptyValueToZero to false stops empty cells from arriving as zeros.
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
        /// Returning true makes the engine re-evaluate the function on every recalculation, not
        /// only when its arguments change.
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
            // Fills rows_out and cols_out with the size of the range the formula occupies. The
            // returned count is replaced below by the chosen line length.
            int param_out = Utils.GetOutputCellsCount(out address_out, out rows_out, out cols_out, ref context);


            string error_if_not_period_of_interest = "";
            // Index 4 is the Forecast Period Start argument. rows_out and cols_out are passed by
            // ref, so the helper can change them. On false, the helper's message becomes the cell
            // result.
            bool param_res = Utils.ApplyForecastPeriods(parameters, 4, ref rows_out, ref cols_out, ref error_if_not_period_of_interest);
            if (param_res == false)
                return error_if_not_period_of_interest; //return error if not a period of interest

            int need_row_inc = 0, need_column_inc = 0;
            // Output is a single line. A range at least as tall as it is wide is filled down its
            // first column, otherwise across its first row. For example, 12×1 gives 12 values, 2×5
            // gives 5 values in row 0, and a square 3×3 gives 3 values down column 0.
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
            // Flattens argument 0 into data and data_len. Input that cannot be read as an array
            // ends evaluation with an error text.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            var bUncertainty = false;
            // Each optional flag stays false when it is not supplied. A supplied value the helper
            // rejects returns an error text.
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

            // The zero test applies only to level data. When LogReturns is true it is skipped.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // Sets the value the generator starts from. It is NaN when LogReturns is true.
            // Otherwise it is the last data point, unless argument 3 is present and not missing,
            // in which case that argument must convert to a number. For example, data {5, 6, 8}
            // with no StartValue gives 8.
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

            // Passing 0 as bNotCalcLLH asks for the log-likelihood too. The flags go in as 1 or 0,
            // and idTwister is -1. Only a return of exactly 1 counts as success; any other value
            // returns the text left in error_buffer.
            if (1 != LantarioTimeARMAFitP_LLH_Core(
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
                // Fills a_out with param_out values. The call passes params_ 0 to 3, then params_
                // 5 and 6 (the fit's e_last and r_last) as z0 and z1; params_ 4 is not passed. A
                // return of 0 means failure, and any other value means success.
                ret = LantarioTimeARMA_Core(a_out, param_out, params_[0], params_[1], params_[2], params_[3], params_[5], params_[6], (bLogReturns) ? 1 : 0, nCurValue, -1, error_buffer);

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }
            // Cells outside the filled first row or column are left unset.
            CellValue[,] output_arr = new CellValue[rows_out, cols_out];

            int row_ = 0;
            int col_ = 0;
            // One index walks a_out while exactly one of row_ and col_ advances, following the
            // orientation chosen earlier.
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
        /// The fit's out values arrive in declaration order: mu, omega, a, b, e0, e_last, r_last.
        /// stats keeps its null default here.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioTimeARMAFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega, out double a, out double b, out double e0, out double e_last, out double r_last, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        /// <summary>
        /// Writes rc_len generated values into rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioTimeARMA_Core(double[] rc, int rc_len, double mu, double Sigma, double b1, double b2, double z0, double z1, int LogReturn, double LastValue, int idTwister = (-1), byte[] error_bufer = null);


        /// <summary>
        /// One buffer is shared by every instance and call of this class. Each native call can
        /// overwrite the previous message.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
