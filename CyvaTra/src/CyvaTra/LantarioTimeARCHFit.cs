/*
 * Fits an ARCH model to a series of observations with a native routine, then generates a forecast
 * of as many values as the calling range needs. Evaluate works out the output length from the
 * range or from argument 4 and validates the data and flags. It chooses the start level, runs the
 * fit for four values and feeds them in order to the generator. Results are written along the
 * first row or first column, and native errors come back through a static buffer shared by all
 * instances.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioTimeARCHFit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        //BYTE LantarioTimeARCHFitP_LLH_Core(int bNotCalcLLH, double* LLH, double* mu,double* omega, double* b, double* z0,   double* data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char** error_bufer,double * stats=NULL)
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeARCHFitP_LLH_Core")]
        public static extern byte LantarioTimeARCHFitP_LLH_Core([In] int bNotCalcLLH, out double LLH, out double mu, out double omega, out double b, out double z0,
                                            [In] double[] data, [In] int data_len, [In] int Uncertainty, [In] int LogReturns,
                                            [In] int idTwister, byte[] error_buffer, double[] stats = null);

        //BYTE LantarioTimeARCH_Core(double * rc, int rc_len, double mu, double omega, double b, double z0,  int LogReturn, double LastValue, int idTwister=-1, unsigned char **error_bufer=NULL)
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeARCH_Core")]
        public static extern byte LantarioTimeARCH_Core(double[] rc, [In] int rc_len,
                                [In] double mu, [In] double omega, [In] double b, [In] double z0,
                                [In] int LogReturn, [In] double LastValue, [In] int idTwister = -1, byte[] error_bufer = null);

        // member info
        private string functionName = "LantarioTimeARCHFit";
        /// <summary>
        /// Static, so the same buffer receives native error text for every instance and call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Equals the four model outputs of the fit call; params_ is sized from it.
        /// </summary>
        private int params_cnt = 4;

        public LantarioTimeARCHFit()
        {
            // Only the data slot is required, and empty cells stay empty instead of being
            // converted to 0.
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
                // Volatile, so a new forecast is generated on each recalculation.
                return true; // CREATE PERSISTANCY CODE
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //Get #of outputs
            string resStr;
            int rowCnt = 0;
            int colCnt = 0;
            // Supplies the row and column counts; the total it returns is overwritten by the
            // longer dimension below.
            int totalCount = Utils.GetOutputCellsCount(out resStr, out rowCnt, out colCnt, ref context);
            //Cel count could be different from returned value if there are stochastic functions
            string err_str = "";
            // Argument 4 may set an explicit forecast length instead of the range size; on failure
            // its message becomes the result.
            if (!Utils.ApplyForecastPeriods(parameters, 4, ref rowCnt, ref colCnt, ref err_str))
                return err_str;

            int step_row = 0;
            int step_col = 0;
            // A 4x1 range gives four values down column 0, a 1x5 range gives five across row 0,
            // and ties fill downward.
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
            // Fails unless the data argument converts to a one-dimensional array with its length.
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

            // For level data, a single zero makes the fit refuse the whole set.
            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }



            // Left as NaN when Log Returns is on, since argument 3 then plays no part.
            double LastValue = double.NaN;
            if (!LogReturns)
            {
                LastValue = data[data_len - 1]; //by default last value in data set
                if (parameters.Count > 3)
                {
                    // Only a non-blank argument 3 replaces the default final observation, and it
                    // must convert to a double.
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
            // Any result other than 1 returns the native error text from the shared buffer.
            if (1 != LantarioTimeARCHFitP_LLH_Core(bNotCalcLLH, out LLH,
                                             out params_[0], out params_[1], out params_[2], out params_[3],
                                             data, data_len, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
                return Utils.ReturnErrorStr(ref error_buffer);

            //Get output
            int ok;
            double[] result = new double[totalCount];
            // Produces totalCount values continuing from LastValue, using the four fitted values
            // as passed.
            ok = LantarioTimeARCH_Core(result, totalCount, params_[0], params_[1], params_[2], params_[3], 
                                LogReturns ? 1 : 0, LastValue, -1, error_buffer);
            if (ok == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // create returning array
            CellValue[,] returning = new CellValue[rowCnt, colCnt];

            int iRow = 0;
            int jCol = 0;
            // Assigns result[i] along one axis only, leaving the rest of a wider range unset.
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
