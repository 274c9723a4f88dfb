/*
 * Fits a second-order autoregressive model to observed data through native code and returns a
 * forecast laid out over the calling cells. Evaluate sizes the output and parses data,
 * Uncertainty, Log Returns and an optional start value. It then runs the native fit, which yields
 * six values. All six are passed by position to the native generator, whose result is written
 * along the longer side of the range. Native error text travels through one static buffer shared
 * by every instance.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioTimeAR2Fit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        //BYTE LantarioTimeAR2FitP_LLH_Core(int bNotCalcLLH, double* LLH, double* mu,double* omega, double* b1, double* b2, double* z0,  double* z1,  double* data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char** error_bufer,double * stats=NULL)
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeAR2FitP_LLH_Core")]
        public static extern byte LantarioTimeAR2FitP_LLH_Core([In] int bNotCalcLLH, out double LLH, out double mu, out double omega, 
                                            out double b1, out double b2, out double z0, out double z1, 
                                            [In] double[] data, [In] int data_len, [In] int Uncertainty, [In] int LogReturns,
                                            [In] int idTwister, byte[] error_buffer, double[] stats = null);

        //BYTE LantarioTimeAR2_Core(double * rc,  int rc_len, double mu, double Sigma, double b1, double b2, double z0, double z1, int LogReturn, double LastValue, int idTwister=-1, unsigned char** error_bufer=NULL)
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeAR2_Core")]
        public static extern byte LantarioTimeAR2_Core(double[] rc, [In] int rc_len,
                                [In] double mu, [In] double Sigma, [In] double b1, [In] double b2, [In] double z0, [In] double z1,
                                [In] int LogReturn, [In] double LastValue, [In] int idTwister = -1, byte[] error_bufer = null);

        // member info
        private string functionName = "LantarioTimeAR2Fit";
        /// <summary>
        /// Static, so one buffer serves all instances and every call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Six, the number of model outputs of the fit call; params_ is sized from it.
        /// </summary>
        private int params_cnt = 6;

        public LantarioTimeAR2Fit()
        {
            // Data is required, and Uncertainty, Log Returns, Init Value and forecast length are
            // optional. ConvertEmptyValueToZero is false, so empty cells do not arrive as 0.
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
                // Being volatile, the function is re-run on every recalculation and so produces a
                // fresh series each time.
                return true; // CREATE PERSISTANCY CODE
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //Get #of outputs
            string resStr;
            int rowCnt = 0;
            int colCnt = 0;
            // Gives the range's row and column counts; the total is replaced by the longer
            // dimension below.
            int totalCount = Utils.GetOutputCellsCount(out resStr, out rowCnt, out colCnt, ref context);
            //Cel count could be different from returned value if there are stochastic functions
            string err_str = "";
            // An explicit forecast length in argument 4 can replace the range size, and a failure
            // returns its message.
            if (!Utils.ApplyForecastPeriods(parameters, 4, ref rowCnt, ref colCnt, ref err_str))
                return err_str;

            int step_row = 0;
            int step_col = 0;
            // For a 6x2 range, totalCount is 6 and values go into column 0. For 1x3 they go into
            // row 0, and equal sizes fill downward.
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
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // Defaults to false when omitted, as does Log Returns.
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

            // A zero anywhere in level data ends evaluation with an error before any native call.
            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }



            // Remains NaN for log-return data, where argument 3 is ignored.
            double LastValue = double.NaN;
            if (!LogReturns)
            {
                // With data {10, 12, 11}, the default start is 11 unless argument 3 supplies a
                // value.
                LastValue = data[data_len - 1]; //by default last value in data set
                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                    {
                        if (!Utils.coerce_to_double(parameters[3], ref LastValue))
                            return "Error: Init Value is not valid";
                    }
                }
            }

            // **** Call CORE fit function
            double LLH = double.NaN;
            // Filled by the fit call below and then passed by index into the generator.
            double[] params_ = new double[params_cnt];
            int bNotCalcLLH = 0;
            // Requests the log-likelihood too (bNotCalcLLH 0). A return other than 1 ends
            // evaluation with the buffered message.
            if (1 != LantarioTimeAR2FitP_LLH_Core(bNotCalcLLH, out LLH,
                                             out params_[0], out params_[1], out params_[2], out params_[3], out params_[4], out params_[5],
                                             data, data_len, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
                return Utils.ReturnErrorStr(ref error_buffer);

            //Get output
            int ok;
            double[] result = new double[totalCount];
            // Writes totalCount values into result, starting from LastValue.
            ok = LantarioTimeAR2_Core(result, totalCount, params_[0], params_[1], params_[2], params_[3], params_[4], params_[5],
                                LogReturns ? 1 : 0, LastValue, -1, error_buffer);
            if (ok == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // create returning array
            CellValue[,] returning = new CellValue[rowCnt, colCnt];

            int iRow = 0;
            int jCol = 0;
            // Each step writes one value and advances along only one axis, so cells off that line
            // stay unassigned.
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
