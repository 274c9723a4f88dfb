/*
 * Exposes four custom DevExpress spreadsheet array functions that fill the calling cell range with
 * a series computed by a native core library. One fits a parameter to a data column and then
 * projects from it; the other three project from parameters passed directly. Every Evaluate
 * follows the same path: size the output from the calling range, let ApplyForecastPeriods adjust
 * that size from the last declared argument, read and validate the arguments, call the native
 * routine into a double buffer, and lay that buffer out down the range or across it. Each class
 * keeps its own static error buffer, which the native calls fill and which becomes the returned
 * error text on failure.
 */
using DevExpress.Data.Spreadsheet;
using DevExpress.Office.History;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits a single rate to a data series with the native fitter, then
    /// generates a projected series from that rate and a start value.
    /// </summary>
    public class LantarioTimeYuleFit : ICustomFunction
    {
        private string functionName = "LantarioTimeYuleFit";
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Number of fitted parameters. It sizes the lambda array, and only lambda[0] is read.
        /// </summary>
        int params_cnt = 1;

        public LantarioTimeYuleFit()
        {
            // The first argument is a Reference so a whole cell range of data can be passed; the
            // four optional Value arguments follow. ConvertEmptyValueToZero is false so blank
            // cells reach the validators as empty rather than as 0, which is what lets
            // param_is_missing tell a blank from a real zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /// <summary>
        /// Native fitter: returns 1 on success and writes the log-likelihood and the fitted rate
        /// through the out parameters. On failure it writes message text into error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeYuleFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double lamda,
            double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);
        /// <summary>
        /// Native generator: writes rc_len values into rc and returns 0 on failure, with message
        /// text in the error buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeYule_Core(double[] rc, int rc_len, double n, double lambda, double t, int bLog10,
            int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Shared by every evaluation of this function, since it is static. ReturnErrorStr reads it
        /// right after a failed native call, before any later call can overwrite it.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        /// <summary>
        /// True makes the spreadsheet recompute this function on every recalculation, so the
        /// generated series is refreshed each time.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Returns either an error string or a two-dimensional CellValue array shaped like the
        /// (possibly adjusted) output range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows_count = 0;
            int cols_count = 0;
            // Gets the size of the range the formula occupies. The returned count is overwritten
            // below once the orientation is known.
            int samples = Utils.GetOutputCellsCount(out strRef, out rows_count, out cols_count, ref context);

            string error_message = "";
            // 4 is the index of the last declared parameter. A false result aborts with the
            // message the call produced, and on success rows_count and cols_count may have been
            // changed through ref.
            if (!Utils.ApplyForecastPeriods(parameters, 4, ref rows_count, ref cols_count, ref error_message))
                return error_message;

            int start_column_index = 0;
            int start_row_index = 0;
            // Chooses the layout. A range at least as tall as it is wide is filled downward,
            // otherwise across; a tie goes downward. For a 5x1 range, samples is 5 and the loop
            // writes result[0..4,0]. For a 1x3 range, samples is 3 and it writes result[0,0..2].
            // In a 3x3 range only the first column is filled, and the other cells keep their
            // default CellValue.
            if (rows_count >= cols_count)
            {
                samples = rows_count;
                // start_column_index is added to the row offset in the loop, so setting it here
                // makes the output advance down the rows.
                start_column_index = 1;
            }
            else
            {
                samples = cols_count;
                start_row_index = 1;
            }

            double[] data; int data_len;
            // Flattens the referenced range into data and data_len. Anything that cannot be read
            // as a one-dimensional array is rejected.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            bool bUncertainty = false;
            // Optional arguments may be absent from the list entirely, so Count is checked before
            // indexing. When absent, the default false is kept.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }

            bool bLogReturns = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref bLogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }
            // The zero check applies only to level data. A result of 1 from in_array_CYVATRA is
            // taken to mean a zero is present, and the fit is refused.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // N0 is used only for level data and stays NaN when log returns are chosen. By default
            // it is the last observation, so the projection starts from where the data ends; a
            // non-missing fourth argument overrides it.
            double N0 = double.NaN;
            if (!bLogReturns)
            {
                N0 = data[data_len - 1];
                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                    {
                        if (!Utils.coerce_to_double(parameters[3], ref N0))
                            return "Error: N0 is not valid";
                    }
                }
            }
            double LLH = double.NaN;
            double[] lambda = new double[params_cnt];
            // The fit must run first because its rate feeds the generator. The first argument 0
            // asks for the log-likelihood as well, and -1 is passed for idTwister.
            byte Error_flag = LantarioTimeYuleFitP_LLH_Core(0, out LLH, out lambda[0], data, data_len,
                bUncertainty ? 1 : 0, bLogReturns ? 1 : 0, -1, error_buffer);
            // Only a result of exactly 1 counts as success here, whereas the generator below
            // signals failure with 0.
            if (Error_flag != 1)
                return Utils.ReturnErrorStr(ref error_buffer);

            byte error;
            double[] rc = new double[samples];
            // Generates one value per output cell, starting from N0 with the fitted rate. The
            // constant 1.0 is passed as t, and the log flag follows the Log Returns argument.
            error = LantarioTimeYule_Core(rc, samples, N0, lambda[0], 1.0, bLogReturns ? 1 : 0, -1, error_buffer);
            if (error == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // The array keeps the full adjusted range shape, so cells off the chosen row or column
            // are left at their default.
            CellValue[,] result = new CellValue[rows_count, cols_count];
            int rowOffset = 0, colOffset = 0;
            // Exactly one of start_column_index and start_row_index is 1, so each step moves one
            // cell along the chosen direction only.
            for (int i = 0; i < samples; ++i)
            {
                result[rowOffset, colOffset] = rc[i];
                rowOffset += start_column_index;
                colOffset += start_row_index;
            }
            return result;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Spreadsheet function that generates a series from eight required model parameters, with an
    /// optional log-return switch and a start value.
    /// </summary>
    public class LantarioTimeAPARCH : ICustomFunction
    {
        private string functionName = "LantarioTimeAPARCH";
        private readonly ParameterInfo[] functionParameters;

        public LantarioTimeAPARCH()
        {
            // Eight required Value arguments come first, then three optional ones: the log-return
            // flag, the start value, and the last slot, whose index is passed to
            // ApplyForecastPeriods.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /// <summary>
        /// Native generator: fills rc with rc_len values from the given parameters. It returns 0 on
        /// failure, with message text in the error buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeAPARCH_Core(double[] rc, int rc_len, double mu, double omega, double delta, double gamma, double a, double b, double sigma0,
             double r0, int LogReturn, double LastValue, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Static, so this buffer is shared across all evaluations of this function and is read
        /// only immediately after a failed call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Applies the same range sizing and orientation rule as the fitting function above, then
        /// validates the arguments in order. The first failing argument determines the error text.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows_count = 1;
            int cols_count = 1;
            int samples = Utils.GetOutputCellsCount(out rows_count, out cols_count, ref context);
            string error_message = "";
            // 10 is the index of the last declared parameter. A false result ends evaluation with
            // the produced message.
            if (!Utils.ApplyForecastPeriods(parameters, 10, ref rows_count, ref cols_count, ref error_message))
                return error_message;

            int start_column_index = 0;
            int start_row_index = 0;
            if (rows_count >= cols_count)
            {
                samples = rows_count;
                start_column_index = 1;
            }
            else
            {
                samples = cols_count;
                start_row_index = 1;
            }

            // Each required value is first checked for being missing, so that a blank cell gives a
            // "missing" message rather than a conversion error, and then it is coerced to double.
            double mu = 0.0;
            if (Utils.param_is_missing(parameters[0]))
                return "Error: Mu is missing";
            if (false == Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: Mu must be a value";

            double omega = 0.0;
            if (Utils.param_is_missing(parameters[1]))
                return "Error: omega is missing";
            if (false == Utils.coerce_to_double(parameters[1], ref omega))
                return "Error: omega must be a value";

            double delta = 0.0;
            if (Utils.param_is_missing(parameters[2]))
                return "Error: delta is missing";
            if (false == Utils.coerce_to_double(parameters[2], ref delta))
                return "Error: delta must be a value";

            double gamma = 0.0;
            if (Utils.param_is_missing(parameters[3]))
                return "Error: gamma is missing";
            if (false == Utils.coerce_to_double(parameters[3], ref gamma))
                return "Error: gamma must be a value";

            double a = 0.0;
            if (Utils.param_is_missing(parameters[4]))
                return "Error: a is missing";
            if (false == Utils.coerce_to_double(parameters[4], ref a))
                return "Error: a must be a value";

            double b = 0.0;
            if (Utils.param_is_missing(parameters[5]))
                return "Error: b is missing";
            if (false == Utils.coerce_to_double(parameters[5], ref b))
                return "Error: b must be a value";


            double sigma0 = 0.0;
            if (Utils.param_is_missing(parameters[6]))
                return "Error: sigma0 is missing";
            if (false == Utils.coerce_to_double(parameters[6], ref sigma0))
                return "Error: sigma0 must be a value";

            double r0 = 0.0;
            if (Utils.param_is_missing(parameters[7]))
                return "Error: r0 is missing";
            if (false == Utils.coerce_to_double(parameters[7], ref r0))
                return "Error: r0 must be a value";

            bool log_return = false;
            // If the argument list is shorter, log_return keeps its default of false.
            if (parameters.Count > 8)
                if (false == Utils.GetDefaultArgBool(parameters[8], ref log_return))
                {
                    return "Error: Log Return must be TRUE or FALSE(1 or 0)";
                }

            double init_value = 0;
            // A start value is required only for level output. The Count check must come before
            // parameters[9] is read, or a short argument list would index past the end; with log
            // returns, init_value is passed as 0.
            if (!log_return)
            {
                if (parameters.Count < 10)
                    return "Error: Init Value is missing";
                if (Utils.param_is_missing(parameters[9]))
                    return "Error: Init Value is missing";
                if (false == Utils.coerce_to_double(parameters[9], ref init_value))
                    return "Error: Init Value must be a value";
            }

            byte error;
            double[] rc = new double[samples];
            // One value per output cell. -1 is passed for idTwister, and the log flag is sent as 1
            // or 0.
            error = LantarioTimeAPARCH_Core(rc, samples, mu, omega, delta, gamma, a, b, sigma0, r0, log_return ? 1 : 0, init_value, -1, error_buffer);
            if (error == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // The output layout matches the fitting function: samples values go down the first
            // column or along the first row of the range.
            CellValue[,] result = new CellValue[rows_count, cols_count];
            int rowOffset = 0, colOffset = 0;
            for (int i = 0; i < samples; ++i)
            {
                result[rowOffset, colOffset] = rc[i];
                rowOffset += start_column_index;
                colOffset += start_row_index;
            }
            return result;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Spreadsheet function that generates a series from four required parameters, an optional
    /// log-return switch and a start value, using the native AR1 routine.
    /// </summary>
    public class LantarioTimeAR1 : ICustomFunction
    {
        private string functionName = "LantarioTimeAR1";
        private readonly ParameterInfo[] functionParameters;

        public LantarioTimeAR1()
        {
            // Four required arguments, then three optional ones. The last optional slot, index 6,
            // is the one given to ApplyForecastPeriods.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /// <summary>
        /// Native generator: fills rc_len values into rc and returns 0 on failure, with the message
        /// in the error buffer. The third managed argument, A1, is passed as its b parameter, and
        /// r0 as z0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeAR1_Core(double[] rc, int rc_len, double mu, double Sigma, double b, double z0, int LogReturn, double LastValue,
        int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Static buffer shared by all evaluations of this function, read only right after a failed
        /// native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Follows the same steps as the other generators: size and orient the output, validate the
        /// arguments in order, generate, then lay out the result.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows_count = 1;
            int cols_count = 1;
            int samples = Utils.GetOutputCellsCount(out rows_count, out cols_count, ref context);
            string error_message = "";
            // 6 is the index of the last declared parameter. A false result ends evaluation with
            // the produced message.
            if (!Utils.ApplyForecastPeriods(parameters, 6, ref rows_count, ref cols_count, ref error_message))
                return error_message;

            int start_column_index = 0;
            int start_row_index = 0;
            // A range at least as tall as it is wide is filled downward, otherwise across. For a
            // 2x4 range, for example, samples is 4 and the loop writes result[0,0..3].
            if (rows_count >= cols_count)
            {
                samples = rows_count;
                start_column_index = 1;
            }
            else
            {
                samples = cols_count;
                start_row_index = 1;
            }


            double mu = 0.0;
            if (Utils.param_is_missing(parameters[0]))
                return "Error: Mu is missing";
            if (false == Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: Mu must be a value";

            double Sigma = 0.0;
            if (Utils.param_is_missing(parameters[1]))
                return "Error: Sigma is missing";
            if (false == Utils.coerce_to_double(parameters[1], ref Sigma))
                return "Error: sigma must be a value";

            double A1 = 0.0;
            if (Utils.param_is_missing(parameters[2]))
                return "Error: a is missing";
            if (false == Utils.coerce_to_double(parameters[2], ref A1))
                return "Error: a must be a value";

            double r0 = 0.0;
            if (Utils.param_is_missing(parameters[3]))
                return "Error: r0 is missing";
            if (false == Utils.coerce_to_double(parameters[3], ref r0))
                return "Error: r0 must be a value";

            bool log_return = false;
            // With four or fewer arguments, log_return stays false, so a start value is then
            // required.
            if (parameters.Count > 4)
                if (false == Utils.GetDefaultArgBool(parameters[4], ref log_return))
                {
                    return "Error: Log Return must be TRUE or FALSE(1 or 0)";
                }
            double init_value = 0;
            // The Count check guards the read of parameters[5] when the optional arguments were
            // left out. Under log returns, the start value is not read and 0 is passed.
            if (!log_return)
            {
                if (parameters.Count < 6)
                    return "Error: Init Value is missing";
                if (Utils.param_is_missing(parameters[5]))
                    return "Error: Init Value is missing";
                if (false == Utils.coerce_to_double(parameters[5], ref init_value))
                    return "Error: Init Value must be a value";
            }


            byte error;
            double[] rc = new double[samples];
            // Passes the coefficient, the initial term, the log flag as 1 or 0, the start value,
            // and -1 for idTwister.
            error = LantarioTimeAR1_Core(rc, samples, mu, Sigma, A1, r0, log_return ? 1 : 0, init_value, -1, error_buffer);
            if (error == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // Cells that are not on the chosen row or column keep their default value.
            CellValue[,] result = new CellValue[rows_count, cols_count];
            int rowOffset = 0, colOffset = 0;
            for (int i = 0; i < samples; ++i)
            {
                result[rowOffset, colOffset] = rc[i];
                rowOffset += start_column_index;
                colOffset += start_row_index;
            }
            return result;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Spreadsheet function that generates a series from six required parameters (mean, sigma, two
    /// coefficients, two initial terms), an optional log-return switch and a start value.
    /// </summary>
    public class LantarioTimeAR2 : ICustomFunction
    {
        private string functionName = "LantarioTimeAR2";
        private readonly ParameterInfo[] functionParameters;

        public LantarioTimeAR2()
        {
            // Six required arguments, then three optional ones. Index 8, the last, is handed to
            // ApplyForecastPeriods.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        /// <summary>
        /// Native generator: fills rc_len values into rc and returns 0 on failure. b1 and b2 are
        /// the two coefficients, and z0 and z1 are the two initial terms.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeAR2_Core(double[] rc, int rc_len, double mu, double Sigma, double b1, double b2, double z0, double z1, int LogReturn, double LastValue,
        int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Static buffer shared by all evaluations of this function, read only right after a failed
        /// native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Follows the same steps as the other generators. The missing-argument messages refer to
        /// the coefficients as A1/A2 and to the initial terms as R[0]/R[-1], while the conversion
        /// messages use b1, b2, z0 and z1.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows_count = 1;
            int cols_count = 1;
            int samples = Utils.GetOutputCellsCount(out rows_count, out cols_count, ref context);
            string error_message = "";
            // 8 is the index of the last declared parameter. A false result ends evaluation with
            // the produced message.
            if (!Utils.ApplyForecastPeriods(parameters, 8, ref rows_count, ref cols_count, ref error_message))
                return error_message;

            int start_column_index = 0;
            int start_row_index = 0;
            // A tie between rows and columns, including a single cell, goes to the downward
            // layout.
            if (rows_count >= cols_count)
            {
                samples = rows_count;
                start_column_index = 1;
            }
            else
            {
                samples = cols_count;
                start_row_index = 1;
            }

            double mu = 0.0;
            if (Utils.param_is_missing(parameters[0]))
                return "Error: Mu is missing";
            if (false == Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: Mu must be a value";

            double Sigma = 0.0;
            if (Utils.param_is_missing(parameters[1]))
                return "Error: Sigma is missing";
            if (false == Utils.coerce_to_double(parameters[1], ref Sigma))
                return "Error: sigma must be a value";

            double b1 = 0.0;
            if (Utils.param_is_missing(parameters[2]))
                return "Error: A1 is missing";
            if (false == Utils.coerce_to_double(parameters[2], ref b1))
                return "Error: b1 must be a value";

            double b2 = 0.0;
            if (Utils.param_is_missing(parameters[3]))
                return "Error: A2 is missing";
            if (false == Utils.coerce_to_double(parameters[3], ref b2))
                return "Error: b2 must be a value";

            double z0 = 0.0;
            if (Utils.param_is_missing(parameters[4]))
                return "Error: R[0] is missing";
            if (false == Utils.coerce_to_double(parameters[4], ref z0))
                return "Error: z0 must be a value";

            double z1 = 0.0;
            if (Utils.param_is_missing(parameters[5]))
                return "Error: R[-1] is missing";
            if (false == Utils.coerce_to_double(parameters[5], ref z1))
                return "Error: z1 must be a value";

            bool log_return = false;
            if (parameters.Count > 6)
                if (false == Utils.GetDefaultArgBool(parameters[6], ref log_return))
                {
                    return "Error: Log Return must be TRUE or FALSE(1 or 0)";
                }
            double init_value = 0;
            // The Count check must precede reading parameters[7], so that a call without the
            // optional arguments returns the missing message instead of indexing out of range.
            if (!log_return)
            {
                if (parameters.Count < 8)
                    return "Error: Init Value is missing";
                if (Utils.param_is_missing(parameters[7]))
                    return "Error: Init Value is missing";
                if (false == Utils.coerce_to_double(parameters[7], ref init_value))
                    return "Error: Init Value must be a value";
            }


            byte error;
            double[] rc = new double[samples];
            // Both initial terms are passed in the order z0 then z1, followed by the log flag, the
            // start value, and -1 for idTwister.
            error = LantarioTimeAR2_Core(rc, samples, mu, Sigma, b1, b2, z0, z1, log_return ? 1 : 0, init_value, -1, error_buffer);
            if (error == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            CellValue[,] result = new CellValue[rows_count, cols_count];
            int rowOffset = 0, colOffset = 0;
            // Each step advances exactly one of the offsets, so samples values fill the first
            // column or the first row of the result.
            for (int i = 0; i < samples; ++i)
            {
                result[rowOffset, colOffset] = rc[i];
                rowOffset += start_column_index;
                colOffset += start_row_index;
            }
            return result;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
