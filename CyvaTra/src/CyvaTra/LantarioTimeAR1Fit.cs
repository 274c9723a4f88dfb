/*
 * Fits an AR(1) model to a data series with a native routine and returns a simulated continuation
 * sized to the calling range. Evaluate first sizes the output from the range, optionally replaced
 * by a forecast length in argument 4. It then validates the data and the two flags and picks the
 * starting level. The native fit produces four values that go, unchanged and in order, to the
 * native generator. The generated values are written down the first column or across the first
 * row.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioTimeAR1Fit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        //BYTE LantarioTimeAR1FitP_LLH_Core(int bNotCalcLLH, double* LLH, double* mu,double* omega, double* b, double* z0,   double* data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char** error_bufer,double * stats=NULL)
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeAR1FitP_LLH_Core")]
        public static extern byte LantarioTimeAR1FitP_LLH_Core([In] int bNotCalcLLH, out double LLH, out double mu, out double omega, out double b, out double z0,
                                            [In] double[] data, [In] int data_len, [In] int Uncertainty, [In] int LogReturns,
                                            [In] int idTwister, byte[] error_buffer, double[] stats = null);

        //BYTE LantarioTimeAR1_Core(double * rc, int rc_len, double mu, double omega, double b, double z0,  int LogReturn, double LastValue, int idTwister=-1, unsigned char **error_bufer=NULL)
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeAR1_Core")]
        public static extern byte LantarioTimeAR1_Core(double[] rc, [In] int rc_len,
                                [In] double mu, [In] double omega, [In] double b, [In] double z0,
                                [In] int LogReturn, [In] double LastValue, [In] int idTwister = -1, byte[] error_bufer = null);

        // member info
        private string functionName = "LantarioTimeAR1Fit";
        /// <summary>
        /// Shared across all instances and calls, since it is static.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Four, matching the model outputs of the fit call that fill params_.
        /// </summary>
        private int params_cnt = 4;

        public LantarioTimeAR1Fit()
        {
            // Five argument slots: required data, then optional Uncertainty, Log Returns, Init
            // Value and forecast length; blanks are kept as blanks rather than zero.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.ExcelValue, ParameterAttributes.Required)
                {  ConvertEmptyValueToZero = false}, // CREATE PARAMETER #0
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {  ConvertEmptyValueToZero = false}, // CREATE PARAMETER #1
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {  ConvertEmptyValueToZero = false}, // CREATE PARAMETER #2
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {  ConvertEmptyValueToZero = false}, // CREATE PARAMETER #3
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {  ConvertEmptyValueToZero = false}  // CREATE PARAMETER #4
            }; // CREATE FUNCTION PARAMETERS ARRAY
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.ExcelValue; // CREATE FUNCTION RETURN TYPE
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                // Marks the function volatile, so the engine re-runs it on each recalculation.
                return true; // CREATE PERSISTANCY CODE
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //Get #of outputs
            string resStr;
            int rowCnt = 0;
            int colCnt = 0;
            // The count returned here is discarded below in favour of the longer range dimension.
            int totalCount = Utils.GetOutputCellsCount(out resStr, out rowCnt, out colCnt, ref context);
            //Cel count could be different from returned value if there are stochastic functions
            string err_str = "";
            // Argument 4, when given, replaces the range size with an explicit forecast length; on
            // failure its message is returned as the cell value.
            if (!Utils.ApplyForecastPeriods(parameters, 4, ref rowCnt, ref colCnt, ref err_str))
                return err_str;

            int step_row = 0;
            int step_col = 0;
            // Picks the longer dimension: a 3x1 range yields three values downward, a 1x4 range
            // four values across, and a tie goes downward.
            if (rowCnt >= colCnt)
            {
                totalCount = rowCnt;
                step_row = 1;
            }
            else
            {
                totalCount = colCnt;
                step_col = 1;
            }



            // **** Parse parameters ****
            // CREATE PARAMETER GETTERS PARAMETERS
            double[] data;
            int data_len;
            // The data argument must convert to a one-dimensional array, which also yields
            // data_len.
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

            // Rejects any zero in the data when the values are levels rather than log returns.
            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }



            // Only used for level data; with Log Returns on it remains NaN and argument 3 is never
            // read.
            double LastValue = double.NaN;
            if (!LogReturns)
            {
                LastValue = data[data_len - 1]; //by default last value in data set
                if (parameters.Count > 3)
                {
                    // A blank argument 3 keeps the default of the final data point; a value that
                    // cannot become a double ends evaluation.
                    if (!Utils.param_is_missing(parameters[3]))
                    {
                        if (!Utils.coerce_to_double(parameters[3], ref LastValue))
                            return "Error: Init Value is not valid";
                    }
                }
            }

            // **** Call CORE fit function
            double LLH = double.NaN;
            double[] params_ = new double[params_cnt];
            int bNotCalcLLH = 0;
            // A return other than 1 sends the native error message back as the result.
            if (1 != LantarioTimeAR1FitP_LLH_Core(bNotCalcLLH, out LLH,
                                             out params_[0], out params_[1], out params_[2], out params_[3],
            						         data, data_len, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
                return Utils.ReturnErrorStr(ref error_buffer);

            //Get output
            int ok;
            double[] result = new double[totalCount];
            // Fills exactly totalCount values into result, continuing from LastValue.
            ok = LantarioTimeAR1_Core(result, totalCount, params_[0], params_[1], params_[2], params_[3],
                                LogReturns ? 1 : 0, LastValue, -1, error_buffer);
            if (ok == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // create returning array
            CellValue[,] returning = new CellValue[rowCnt, colCnt];

            int iRow = 0;
            int jCol = 0;
            // Step values make i move along one line only, leaving other cells of the range unset.
            for (int i = 0; i < totalCount; i++)
            {
                returning[iRow, jCol] = result[i];
                iRow += step_row;
                jCol += step_col;
            }
            return returning;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
