/*
 * Fits an APARCH-style time-series model to a column of spreadsheet data through a native core
 * library, and returns the fitted model as formula-like text. Evaluate first checks that exactly
 * one output cell is selected. It then reads the data array and three optional arguments, runs the
 * native fit, and formats the fitted values, the log-returns flag and an initial value into a
 * string. That string and four fit statistics are cached against the calling cell's address before
 * they are returned as a fit object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioTimeAPARCHFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The native fit fills nine out values after LLH into params_fit, in declaration order,
        /// and four values into stats. When it returns anything other than 1 it leaves a message in
        /// error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeAPARCHFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega
            , out double delta, out double gamma, out double a, out double b, out double sigma0, out double sigma_last, out double r_last, double[] data
            , int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        private string functionName = "LantarioTimeAPARCHFitObject";
        /// <summary>
        /// Static, so one buffer serves every instance and evaluation of this class. The native
        /// call writes into it, and ReturnErrorStr reads it back on failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Sizes params_fit and bounds the output loop, so it must equal the nine out parameters
        /// that follow LLH in the native signature.
        /// </summary>
        private int params_cnt = 9;

        public LantarioTimeAPARCHFitObject()
        {
            // Arguments are data (required, a reference or array), then Uncertainty, Log Returns
            // and Init Value as optional values. ConvertEmptyValueToZero is off, so a blank cell
            // is not read as 0.
            this.functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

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
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            // Volatile, so the spreadsheet re-runs the fit on every recalculation, not only when
            // the inputs change.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string cell_add;
            int cols = 0, rows = 0;
            int output_count = Utils.GetOutputCellsCount(out cell_add, out rows, out cols, ref context);
            // Only a single-cell call is accepted, because the result is one text value tied to
            // one cell address.
            if (output_count != 1)
                return "Error: Please select single cell";

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //uncertainty
            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }
            
            bool bLogReturns = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref bLogReturns)) return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            //value
            if ((!bLogReturns) && (1 == Utils.in_array_CYVATRA(data, 0, data_len)))
            {
                // Zeros are rejected only for raw values. With Log Returns TRUE, the same data
                // passes this check.
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            double dInitValue = Double.NaN;
            if (!bLogReturns)
            {
                // For data 5, 7, 9 and no fourth argument, dInitValue is 9. A non-missing fourth
                // argument replaces it. With log returns it stays NaN, so the init slot in the
                // output is left empty.
                dInitValue = data[data_len - 1]; //last value of the series
                //the user provided an init value
                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                    {
                        if (!Utils.coerce_to_double(parameters[3], ref dInitValue)) return "Error: Init Value is not valid";
                    }
                }
            }

            /* Core functions called here */
            double LLH = Double.NaN;
            double[] params_fit = new double[params_cnt];
            double[] stats = new double[4];
            // Passes 0 as bNotCalcLLH and -1 as idTwister. Any return other than 1 turns the
            // contents of error_buffer into the cell's result.
            if (1 != LantarioTimeAPARCHFitP_LLH_Core(0
                 /*LLH_param */
                 , out LLH
                , out params_fit[0], out params_fit[1] , out params_fit[2], out params_fit[3], out params_fit[4], out params_fit[5] , out params_fit[6], out params_fit[7] , out params_fit[8]
                 , data, data_len
                     , bUncertainty ? 1 : 0
                     , bLogReturns ? 1 : 0
                     , -1 //idTwister
                     , error_buffer
                     , stats))

            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            //the output
            string output = "LantarioTimeAPARCH(";
            string sNum = "";
            int total_cnt = 0;
            for (int i = 0; i < params_cnt; i++)
            {
                // Eight of the nine fitted values are written. With ";" as the delimiter this
                // gives
                // "LantarioTimeAPARCH(mu;omega;delta;gamma;a;b;sigma_last;r_last;FALSE;init)".
                if (i == 6) continue; //don't output sigma0
                    total_cnt++;

                Utils.dbl_to_str_no_lastzeros(ref sNum, params_fit[i]);
                output += sNum + Utils.list_delimiter;
            }
            output += (bLogReturns ? "TRUE" : "FALSE") + Utils.list_delimiter;

            //the InitialValue
            sNum = "";
            if (!double.IsNaN(dInitValue))
            {
                Utils.dbl_to_str_no_lastzeros(ref sNum, dInitValue);
            }
            output += sNum + ")";

            // Stores the stats and the text under the cell's address before the same values are
            // handed to ReturnFitObject.
            Utils.FitStatsCache_AddCommon_LIBCore(cell_add, stats, output);

            return Utils.ReturnFitObject(cell_add, output, stats);

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
