/*
 * Fits a one-value model to a spreadsheet data range through a native core routine and returns the
 * fit as formula text inside a fit object. Evaluate requires exactly one output cell and reads the
 * data array and the optional Uncertainty, log-returns and starting-value arguments. It then calls
 * the core. On success, the starting value, the fitted value, a fixed 1.0 and the log-returns flag
 * are joined into LantarioTimeDeath(...), cached with the core's statistics under the cell's range
 * name, and returned. On failure, the text left in the error buffer is returned.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;


namespace CyvaTra
{
    public class LantarioTimeDeathFitObject : ICustomFunction
    {
        // ПАРАМЕТРЫ ТЕКУЩЕЙ ФУНКЦИИ
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This static buffer is shared by every instance of the class. The core writes its message
        /// here, and the buffer is read back only when the core does not return 1.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Native fit routine: it fills LLH, lambda and the stats array, and signals success by
        /// returning the byte 1. Evaluate always passes 0 for bNotCalcLLH and -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeDeathFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double lambda, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        // ИМЯ ТЕКУЩЕЙ ФУНКЦИИ
        string functionName = "LantarioTimeDeathFitObject";
        // ИЗВЕСТ ЗАРАНЕЕ КОЛИЧЕСТВО ЗНАЧЕНИЙ РЕЗУЛЬТАТА
        int params_cnt = 1;

        // КОНСТРУКТОР
        public LantarioTimeDeathFitObject()
        {
            functionParameters = new ParameterInfo[4];
            // ConvertEmptyValueToZero is false on all four arguments, so an empty cell is not
            // passed in as 0.
            functionParameters[0] = new ParameterInfo(ParameterType.Reference, ParameterAttributes.None){ConvertEmptyValueToZero = false}; //data
            functionParameters[1] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }; //Uncertainty
            functionParameters[2] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false }; //Use Log-Returns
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
            // Variant lets Evaluate return either a plain error string or the object built by
            // Utils.ReturnFitObject.
            get { return ParameterType.Variant;  }
        }

        // СВОЙСТВО ТЕКУЩЕЙ ФУНКЦИИ
        bool IFunction.Volatile
        {
            // Because the function is volatile, it is re-evaluated on every recalculation, not
            // only when its inputs change.
            get { return true; }
        }

        // ЛОГИКА ТЕКУЩЕЙ ФУНКЦИИ
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // 1) считать переданные параметры из генератора в контексте ячеек
            string range_name;
            int rows = 0;
            int cols = 0;
            // range_name identifies the calling cell and later serves as the key for the cached
            // fit text and statistics.
            int cells_cnt = Utils.GetOutputCellsCount(out range_name, out rows, out cols, ref context);
            if (cells_cnt != 1)
            {
                return "Error: Please select single cell";
            }

            double[] data;
            int data_len;

            // The first argument must convert to a one-dimensional numeric array, and data_len is
            // the count the core is told to read.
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
            // Without log returns, the whole data set is rejected if the helper reports 1 when
            // searching it for the value 0.
            if (!LogReturns) 
            {
                if ( 1== Utils.in_array_CYVATRA(data, 0, data_len))
                {
                    return "Error: Unable to fit - please remove any zeros from the data set";
                }
            }
            double init = double.NaN;
            if (!LogReturns)
            {
                // The default starting value is the last data point: data {4, 5, 7} gives init 7.
                // A non-missing fourth argument that coerces to a number replaces it.
                init = data[data_len - 1];
                if (parameters.Count > 3 && !Utils.param_is_missing(parameters[3]) && !Utils.coerce_to_double(parameters[3], ref init))
                {
                    return "Error: Init Value is not valid";
                }
            }
            else
            {
                // With log returns, the last data point is used as a base-10 exponent, so a last
                // value of 2 gives init 100. That result is then passed to the rounding helper
                // with tolerance 1e-10, and a given fourth argument still overrides it.
                init = Math.Pow(10, data[data_len - 1]);
                Utils.round_if_its_integer_core(ref init, 1e-10);
                if (parameters.Count > 3 && !Utils.param_is_missing(parameters[3]) && !Utils.coerce_to_double(parameters[3], ref init))
                {
                    return "Error: Init Value is not valid";
                }
            }

            // 2) создать переменные-результаты
            double LLH = double.NaN;
            double[] fitted_params = new double[params_cnt];//param1
            // The core fills these four statistics, and the same array goes both to the cache and
            // to the returned object.
            double[] stats = new double[4];


            // 3)передать управление в ядро по указателю
            if ((byte)1 != LantarioTimeDeathFitP_LLH_Core(0, out LLH, out fitted_params[0], data, data_len, Uncertainty ? 1 : 0,
                LogReturns ? 1 : 0, -1, error_buffer, stats))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // 4) Получить из ядра результат и отформатровать как строку
                string results = "LantarioTimeDeath(";
                string temp_str = "";
                // Both numbers pass through the same helper with 15 as its digit argument, reusing
                // temp_str.
                Utils.dbl_to_str_no_lastzeros(ref temp_str, init, 15);
                results += temp_str + Utils.list_delimiter;
                Utils.dbl_to_str_no_lastzeros(ref temp_str, fitted_params[0], 15);
                results += temp_str + Utils.list_delimiter;

                // The third value is always the literal 1.0, and no delimiter follows the flag.
                // With a comma delimiter, init 7 and a fitted 0.25 give
                // LantarioTimeDeath(7,0.25,1.0,FALSE).
                results += "1.0" + Utils.list_delimiter;
                results += LogReturns ? "TRUE" : "FALSE";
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
