/*
 * Fits a six-output time-series model to a spreadsheet data range via a native core and returns
 * LantarioTimeGBMAJ(...) formula text in a fit object. Evaluate enforces a single output cell and
 * parses the data and the Uncertainty and log-returns flags. When log returns are off, it rejects
 * zeros and resolves a starting value. All six core outputs, then the flag, then the starting
 * value are joined with Utils.list_delimiter, cached with four statistics by the calling cell's
 * range name, and returned; a failed core call returns the shared error buffer's text instead.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;


namespace CyvaTra
{
    public class LantarioTimeGBMAJFitObject : ICustomFunction
    {
        // ПАРАМЕТРЫ ТЕКУЩЕЙ ФУНКЦИИ
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This static error buffer is shared by every instance, and the core overwrites it on each
        /// call. It is read only after a failed call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// The six out values map in declaration order onto fitted_params[0..5], mu through z1.
        /// Success is signalled by a return byte of 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeGBMAJFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega, out double b1, out double b2, out double z0, out double z1, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        // ИМЯ ТЕКУЩЕЙ ФУНКЦИИ
        string functionName = "LantarioTimeGBMAJFitObject";
        // ИЗВЕСТ ЗАРАНЕЕ КОЛИЧЕСТВО ЗНАЧЕНИЙ РЕЗУЛЬТАТА
        int params_cnt = 6;

        // КОНСТРУКТОР
        public LantarioTimeGBMAJFitObject()
        {
            functionParameters = new ParameterInfo[4];
            // With ConvertEmptyValueToZero set to false on all arguments, blank cells are not
            // supplied as 0.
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
            // Variant allows Evaluate to return either an error string or the fit object.
            get { return ParameterType.Variant; }
        }

        // СВОЙСТВО ТЕКУЩЕЙ ФУНКЦИИ
        bool IFunction.Volatile
        {
            // As a volatile function, it recalculates on every spreadsheet recalculation.
            get { return true; }
        }

        // ЛОГИКА ТЕКУЩЕЙ ФУНКЦИИ
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // 1) считать переданные параметры из генератора в контексте ячеек
            string range_name;
            int rows = 0;
            int cols = 0;
            // Only a one-cell output is accepted, and range_name is reused later as the cache key.
            int cells_cnt = Utils.GetOutputCellsCount(out range_name, out rows, out cols, ref context);
            if (cells_cnt != 1)
            {
                return "Error: Please select single cell";
            }

            double[] data;
            int data_len;

            // The first argument has to become a one-dimensional numeric array, and data_len goes
            // to the core unchanged.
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
            if (!LogReturns)
            {
                // A reported 0 in the data stops the fit, but only when log returns are off.
                if (1 == Utils.in_array_CYVATRA(data, 0, data_len))
                {
                    return "Error: Unable to fit - please remove any zeros from the data set";
                }
            }
            double init = double.NaN;
            if (!LogReturns)
            {
                // For data {2, 3, 5}, init defaults to 5 unless a non-missing fourth argument
                // coerces to another number. Under log returns, init is left as NaN.
                init = data[data_len - 1];
                if (parameters.Count > 3 && !Utils.param_is_missing(parameters[3]) && !Utils.coerce_to_double(parameters[3], ref init))
                {
                    return "Error: Init Value is not valid";
                }
            }

            // 2) создать переменные-результаты
            double LLH = double.NaN;
            // The six slots line up with the six out parameters of the core call.
            double[] fitted_params = new double[params_cnt];
            double[] stats = new double[4];


            // 3)передать управление в ядро по указателю
            if ((byte)1 != LantarioTimeGBMAJFitP_LLH_Core(0, out LLH, out fitted_params[0], out fitted_params[1], out fitted_params[2], out fitted_params[3], out fitted_params[4],
                   out fitted_params[5], data, data_len, Uncertainty ? 1 : 0,
                    LogReturns ? 1 : 0, -1, error_buffer, stats))
            {
                // Any return other than the byte 1 means failure, and the caller gets the buffer's
                // message.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // 4) Получить из ядра результат и отформатровать как строку
                string results = "LantarioTimeGBMAJ(";
                string temp_str = "";
                // Unlike the GARCH-type fits, no index is skipped here, so all six values are
                // written, each followed by a delimiter.
                for (int i = 0; i < params_cnt; ++i)
                {
                    Utils.dbl_to_str_no_lastzeros(ref temp_str, fitted_params[i], 15);
                    results += temp_str + Utils.list_delimiter;
                }

                results += LogReturns ? "TRUE" : "FALSE";
                results += Utils.list_delimiter;
                temp_str = "";

                // A NaN init leaves the last argument blank, giving text that ends FALSE,) or
                // TRUE,) with a comma delimiter.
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
