/*
 * Fits a seven-output time-series model to a spreadsheet data range through a native core and
 * returns it as LantarioTimeGARCH(...) formula text inside a fit object. Evaluate needs one output
 * cell and reads the data, the Uncertainty and log-returns flags, and, when log returns are off, a
 * starting value. With log returns off, a zero in the data is refused. After a successful core
 * call, six outputs, the flag and the starting value are joined with Utils.list_delimiter, cached
 * with four statistics under the calling cell's range name, and returned.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;


namespace CyvaTra
{
    public class LantarioTimeGARCHFitObject : ICustomFunction
    {
        // ПАРАМЕТРЫ ТЕКУЩЕЙ ФУНКЦИИ
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This static buffer is shared across all instances and calls; the core writes error text
        /// into it. It is consulted only when the core does not return 1.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// The seven out values map in order onto fitted_params[0..6], from mu to r_last, and stats
        /// receives four statistics. Evaluate passes 0 for bNotCalcLLH and -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeGARCHFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega, out double a, out double b, out double sigma1, out double sigma_last, out double r_last, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        // ИМЯ ТЕКУЩЕЙ ФУНКЦИИ
        string functionName = "LantarioTimeGARCHFitObject";
        // ИЗВЕСТ ЗАРАНЕЕ КОЛИЧЕСТВО ЗНАЧЕНИЙ РЕЗУЛЬТАТА
        int params_cnt = 7;

        // КОНСТРУКТОР
        public LantarioTimeGARCHFitObject()
        {
            functionParameters = new ParameterInfo[4];
            // ConvertEmptyValueToZero is false on each argument, so empty cells do not arrive as
            // 0.
            functionParameters[0] = new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false }; //data
            functionParameters[1] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }; //Uncertainty
            functionParameters[2] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }; //Use Log-Returns
            functionParameters[3] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }; //Init Value
        }

        // СВОЙСТВО ТЕКУЩЕЙ ФУНКЦИИ
        public string Name
        {
            get { return functionName; }
        }

        // СВОЙСТВО ТЕКУЩЕЙ ФУНКЦИИ
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        // СВОЙСТВО ТЕКУЩЕЙ ФУНКЦИИ - выбрать из DEV обязательно PARAMETERTYPE.VARIANT
        ParameterType IFunction.ReturnType
        {
            // Variant is what allows both an error string and a fit object to be returned.
            get { return ParameterType.Variant; }
        }

        // СВОЙСТВО ТЕКУЩЕЙ ФУНКЦИИ
        bool IFunction.Volatile
        {
            // Because the function is volatile, it is re-evaluated on each recalculation.
            get { return true; }
        }

        // ЛОГИКА ТЕКУЩЕЙ ФУНКЦИИ
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // 1) считать переданные параметры из генератора в контексте ячеек
            string range_name;
            int rows = 0;
            int cols = 0;
            // The output range must be exactly one cell, and its name becomes the key for caching
            // the fit.
            int cells_cnt = Utils.GetOutputCellsCount(out range_name, out rows, out cols, ref context);
            if (cells_cnt != 1)
            {
                return "Error: Please select single cell";
            }

            double[] data;
            int data_len;

            // Data must convert to a single-dimensional numeric array, and data_len tells the core
            // how many values to use.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            bool Uncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref Uncertainty))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }
            bool LogReturns = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref LogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }
            // With log returns off, a reported zero anywhere in the data aborts the fit before the
            // core runs.
            if (!LogReturns)
            {
                if (1 == Utils.in_array_CYVATRA(data, 0, data_len))
                {
                    return "Error: Unable to fit - please remove any zeros from the data set";
                }
            }
            double init = double.NaN;
            if (!LogReturns)
            {
                // The default is the last data point, for example 12 for data {10, 11, 12}, and a
                // valid fourth argument overrides it. With log returns on, init remains NaN.
                init = data[data_len - 1];
                if (parameters.Count > 3 && !Utils.param_is_missing(parameters[3]) && !Utils.coerce_to_double(parameters[3], ref init))
                {
                    return "Error: Init Value is not valid";
                }
            }

            // 2) создать переменные-результаты
            double LLH = double.NaN;
            // The seven slots match the seven out parameters of the core call.
            double[] fitted_params = new double[params_cnt];
            double[] stats = new double[4];


            // 3)передать управление в ядро по указателю
            if ((byte)1 != LantarioTimeGARCHFitP_LLH_Core(0, out LLH, out fitted_params[0], out fitted_params[1], out fitted_params[2], out fitted_params[3], out fitted_params[4],
                   out fitted_params[5], out fitted_params[6], data, data_len, Uncertainty ? 1 : 0,
                    LogReturns ? 1 : 0, -1, error_buffer, stats))
            {
                // Failure is any return byte other than 1, and the reply is the text held in the
                // shared buffer.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // 4) Получить из ядра результат и отформатровать как строку
                string results = "LantarioTimeGARCH(";
                string temp_str = "";
                for (int i = 0; i < params_cnt; ++i)
                {
                    // Index 4, bound to sigma1 in the declaration, is skipped, so six numbers are
                    // emitted, each followed by a delimiter.
                    if (i == 4) continue;
                    Utils.dbl_to_str_no_lastzeros(ref temp_str, fitted_params[i], 15);
                    results += temp_str + Utils.list_delimiter;
                }

                results += LogReturns ? "TRUE" : "FALSE";
                results += Utils.list_delimiter;
                temp_str = "";

                // When init is NaN the final argument is empty, so the text ends with the flag, a
                // delimiter and ). With a comma delimiter that is TRUE,).
                if (!Double.IsNaN(init))
                {
                    Utils.dbl_to_str_no_lastzeros(ref temp_str, init, 15);
                }
                results += temp_str;
                results += ")";

                // 5) Добавить общую для всех функций статистику
                Utils.FitStatsCache_AddCommon_LIBCore(range_name, stats, results);

                // 6) Вернуть результат
                return Utils.ReturnFitObject(range_name, results, stats);
            }

        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
