/*
 * Fits an APARCH model to a row or column of observations through a native library, then generates
 * a forecast from the fitted values and returns it as a spreadsheet array. Evaluate reads the size
 * of the calling range, then parses and checks the arguments. It calls the native fit to fill nine
 * values, hands eight of them to the native generator, and writes the generated series along the
 * longer side of the range. Both native calls report errors through one static byte buffer that
 * every instance of the class shares.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioTimeAPARCHFit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Fit entry point, which returns 1 on success and writes the log-likelihood and nine model
        /// values in the order declared. Evaluate stores those nine in params_ in the same order,
        /// so params_[6] is sigma0, params_[7] is sigma_last and params_[8] is r_last.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeAPARCHFitP_LLH_Core")]
        public static extern byte LantarioTimeAPARCHFitP_LLH_Core([In] int bNotCalcLLH, out double LLH, out double mu, out double omega, out double delta, out double gamma,
                                            out double a, out double b, out double sigma0, out double sigma_last, out double r_last,
                                            [In] double[] data, [In] int data_len, [In] int Uncertainty, [In] int LogReturns,
                                            [In] int idTwister, byte[] error_buffer, double[] stats = null);

        /// <summary>
        /// Generation entry point, which fills the first rc_len slots of rc; Evaluate treats a
        /// return of 0 as failure and then reads the message from the buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeAPARCH_Core")]
        public static extern byte LantarioTimeAPARCH_Core(double[] rc, [In] int rc_len,
                                [In] double mu, [In] double omega, [In] double delta, [In] double gamma, [In] double a, [In] double b, [In] double sigma0, [In] double r0,
                                [In] int LogReturn, [In] double LastValue, [In] int idTwister = -1, byte[] error_bufer = null);

        // member info
        private string functionName = "LantarioTimeAPARCHFit";
        /// <summary>
        /// Static, so all instances and all calls write native error text into this one buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Must match the nine model outputs of the fit call, because params_ is sized from it and
        /// indexed 0 to 8.
        /// </summary>
        private int params_cnt = 9;

        public LantarioTimeAPARCHFit()
        {
            // Slot 0 is the data, then Uncertainty, Log Returns, Init Value and a forecast length.
            // Empty cells are not turned into zero, so a blank argument stays distinguishable from
            // a typed 0.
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
                // A volatile function is recomputed on every recalculation, so the generated
                // series is redrawn even when the inputs are unchanged.
                return true; // CREATE PERSISTANCY CODE
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //Get #of outputs
            string resStr;
            int rowCnt = 0;
            int colCnt = 0;
            // Gives the row and column counts of the calling range; the total returned here is
            // replaced below by the longer of the two.
            int totalCount = Utils.GetOutputCellsCount(out resStr, out rowCnt, out colCnt, ref context);
            //Cel count could be different from returned value if there are stochastic functions
            string err_str = "";
            // Argument 4 can replace the range size with an explicit forecast length; on failure
            // the message is returned as the cell value.
            if (!Utils.ApplyForecastPeriods(parameters, 4, ref rowCnt, ref colCnt, ref err_str))
                return err_str;

            int step_row = 0;
            int step_col = 0;
            // Only one line of the range is filled: a 5x3 range gives totalCount 5 down the first
            // column, and a 2x7 range gives 7 across the first row. A square range, including a
            // single cell, is filled downward.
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

            // Uncertainty and Log Returns each default to false when their argument is not
            // supplied.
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

            // On price levels, any zero in the data stops the evaluation before the fit when the
            // helper reports a match (1) for 0.0.
            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }



            // Stays NaN when Log Returns is on, and argument 3 is then ignored.
            double LastValue = double.NaN;
            if (!LogReturns)
            {
                LastValue = data[data_len - 1]; //by default last value in data set
                if (parameters.Count > 3)
                {
                    // A supplied Init Value overrides the default; with data {4, 5, 6} and no
                    // argument 3, LastValue is 6.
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
            // Passing 0 for bNotCalcLLH asks for the log-likelihood as well. Any result other than
            // 1 returns the buffered native message as the cell value.
            if (1 != LantarioTimeAPARCHFitP_LLH_Core(bNotCalcLLH, out LLH,
                                             out params_[0], out params_[1], out params_[2], out params_[3], out params_[4], out params_[5], out params_[6], out params_[7], out params_[8],
                                             data, data_len, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
                return Utils.ReturnErrorStr(ref error_buffer);

            //Get output
            int ok;
            double[] result = new double[totalCount];
            // The forecast is seeded with the fitted sigma_last and r_last (params_[7],
            // params_[8]) in the sigma0 and r0 slots, so params_[6] is not passed on.
            ok = LantarioTimeAPARCH_Core(result, totalCount, params_[0], params_[1], params_[2], params_[3], params_[4], params_[5], params_[7], params_[8],
                                    LogReturns ? 1 : 0, LastValue, -1, error_buffer);
            if (ok == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // create returning array
            CellValue[,] returning = new CellValue[rowCnt, colCnt];

            int iRow = 0;
            int jCol = 0;
            // Writes result[i] at (i, 0) or (0, i) depending on the step chosen above, and cells
            // off that line are left unassigned.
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
