/*
 * Produces an array of EGARCH-style forecast values for the spreadsheet range holding the formula.
 * Evaluate validates the inputs and calls the native fit for eight values, then passes a subset of
 * them to the native generator, whose output fills the first row or column of the range. The start
 * value comes from the last data point or an explicit argument, except for log returns. Failures
 * from either native call are reported through one error buffer shared by the class.
 */
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Spreadsheet = DevExpress.Spreadsheet;
namespace CyvaTra
{
    /// <summary>
    /// This is a custom function for the spreadsheet engine. Evaluate returns a value array, or an
    /// error string in its place.
    /// </summary>
    public class LantarioTimeEGARCHFit : Spreadsheet.Functions.ICustomFunction
    {
        private readonly Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Name and GetName return this same formula name.
        /// </summary>
        string functionName = "LantarioTimeEGARCHFit";
        /// <summary>
        /// Sized for the eight out values of the EGARCH fit.
        /// </summary>
        int params_cnt = 8;
        public LantarioTimeEGARCHFit()
        {
            // Arguments in positional order are data, Uncertainty, LogReturns, StartValue and
            // Forecast Period Start. Evaluate depends on these indexes. Empty cells are not
            // coerced to zero.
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
        /// Returning true forces re-evaluation on every recalculation of the sheet.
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
            // Reads the caller range's dimensions into rows_out and cols_out. The returned count
            // is superseded after the orientation choice.
            int param_out = Utils.GetOutputCellsCount(out address_out, out rows_out, out cols_out, ref context);


            string error_if_not_period_of_interest = "";
            // Applies argument 4, Forecast Period Start. The dimensions passed by ref may be
            // altered. A false return sends the helper's message to the cell.
            bool param_res = Utils.ApplyForecastPeriods(parameters, 4, ref rows_out, ref cols_out, ref error_if_not_period_of_interest);
            if (param_res == false)
                return error_if_not_period_of_interest; //return error if not a period of interest

            // Only one line is filled. A range with rows_out ≥ cols_out gets values down column 0,
            // otherwise across row 0. For example, 10×3 gives 10 values downward and 2×8 gives 8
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
            // The first argument must convert to a one-dimensional double array.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            var bUncertainty = false;
            // Each flag is false unless it is supplied and accepted by the boolean check. Rejected
            // values return an error text.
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

            // For level data a zero in the series stops the fit. Log-return data skips this test.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // Sets the generator's LastValue. It is NaN for log returns. Otherwise it is the final
            // data point, overridden by argument 3 when that argument is present and numeric. For
            // example, data {100, 102, 101} gives 101.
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

            // bNotCalcLLH 0 requests LLH as well. The eight fit values fill params_ in declaration
            // order: mu, omega, theta, a, b, sigma0, sigma_last, z_last. Only a return of 1 is
            // success.
            if (1 != LantarioTimeEGARCHFitP_LLH_Core(
                0,
                out LLH,
                out params_[0],
                out params_[1],
                out params_[2],
                out params_[3],
                out params_[4],
                out params_[5],
                out params_[6],
                out params_[7],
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
                // Passes params_ 0 to 4, then params_ 6 and 7 (the fit's sigma_last and z_last) as
                // sigma0 and z0; params_ 5 is not passed. A return of 0 is failure and any other
                // value is success.
                ret = LantarioTimeEGARCH_Core(a_out, param_out, params_[0], params_[1], params_[2], params_[3], params_[4], params_[6], params_[7], (bLogReturns) ? 1 : 0, nCurValue, -1, error_buffer);

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }
            // Only the first column or first row receives values. The other cells stay unset.
            CellValue[,] output_arr = new CellValue[rows_out, cols_out];

            int row_ = 0;
            int col_ = 0;
            // Writes a_out in sequence, advancing only the row or only the column.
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
        /// Native EGARCH fit. stats is left null here.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioTimeEGARCHFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega, out double theta, out double a, out double b, out double sigma0, out double sigma_last, out double z_last, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        /// <summary>
        /// Native generator that fills rc with rc_len values.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioTimeEGARCH_Core(double[] rc, int rc_len, double Mu, double omega, double theta, double a, double b, double sigma0, double z0, int LogReturn, double LastValue, int idTwister = (-1), byte[] error_bufer = null);


        /// <summary>
        /// Static, so all instances and calls share it. It holds the last message written by either
        /// native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
