/*
 * Two spreadsheet functions, one fitting an AR1 model and one an ARCH model, share the same
 * evaluation path. Each requires a single output cell and converts the data argument to a double
 * array. Each then reads optional Uncertainty, Log Returns and Init Value arguments and calls its
 * native fit. All four fitted values are written in order into formula-like text, followed by the
 * log-returns flag and the init value. The text and four statistics are cached under the calling
 * cell's address and then returned as a fit object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioTimeAR1FitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The four out values after LLH (mu, omega, b, z0) fill params_fit[0] to params_fit[3].
        /// stats receives four fit statistics.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeAR1FitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega, out double b, out double z0
              , double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        private string functionName = "LantarioTimeAR1FitObject";
        /// <summary>
        /// Static, so every instance of this class shares one buffer. The native call writes its
        /// failure message here for ReturnErrorStr.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Sizes params_fit and the output loop, and must match the four out parameters after LLH
        /// in the native signature.
        /// </summary>
        private int params_cnt = 4;

        public LantarioTimeAR1FitObject()
        {
            // Required data reference or array first, then optional Uncertainty, Log Returns and
            // Init Value. Blank cells stay blank instead of becoming 0.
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
            // Volatile, so the native fit runs again on each recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string cell_add;
            int cols = 0, rows = 0;
            int output_count = Utils.GetOutputCellsCount(out cell_add, out rows, out cols, ref context);
            // Only one selected cell is allowed, since the result is a single text tied to that
            // cell's address.
            if (output_count != 1)
                return "Error: Please select single cell";

            double[] data;
            int data_len;
            // Evaluation ends here if the first argument cannot be read as a one-dimensional
            // double array.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //uncertainty
            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // Absent, bUncertainty stays false. Present but not TRUE/FALSE or 1/0, it returns
                // this error.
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
                // Zeros block the fit only for raw values. With log returns the data goes to the
                // native core unchecked for zeros.
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            double dInitValue = Double.NaN;
            if (!bLogReturns)
            {
                // For data 10, 11, 13 the default init value is 13. A non-missing fourth argument
                // that coerces to a double replaces it.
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
            // Passes 0 as bNotCalcLLH and -1 as idTwister. A return other than 1 sends the
            // buffer's message back as the result.
            if (1 != LantarioTimeAR1FitP_LLH_Core(0
                 /*LLH_param */
                 , out LLH
                , out params_fit[0], out params_fit[1], out params_fit[2], out params_fit[3]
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
            string output = "LantarioTimeAR1(";
            string sNum = "";
            for (int i = 0; i < params_cnt; i++)
            {
                    // Every fitted value is written, so with ";" as the delimiter a raw-value fit
                    // reads "LantarioTimeAR1(mu;omega;b;z0;FALSE;init)".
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
            // With log returns the init argument is written empty, e.g.
            // "LantarioTimeAR1(m;o;b;z;TRUE;)" with ";" as the delimiter.
            output += sNum + ")";

            // The stats and text are cached under the cell's address and then passed unchanged to
            // ReturnFitObject.
            Utils.FitStatsCache_AddCommon_LIBCore(cell_add, stats, output);

            return Utils.ReturnFitObject(cell_add, output, stats);

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
    //LantarioTimeARCHFitObject
    public class LantarioTimeARCHFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Same shape as the AR1 import: four out values after LLH fill params_fit[0] to
        /// params_fit[3], and stats takes four statistics.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeARCHFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega, out double b, out double z0
              , double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        private string functionName = "LantarioTimeARCHFitObject";
        /// <summary>
        /// Shared by all instances of this class only. It is filled by this class's native call and
        /// read back when that call fails.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Bounds both params_fit and the output loop, so it must match the four out parameters
        /// after LLH.
        /// </summary>
        private int params_cnt = 4;

        public LantarioTimeARCHFitObject()
        {
            // Argument layout matches the other fit functions: required data, then optional
            // Uncertainty, Log Returns and Init Value, with empty cells not converted to zero.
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
            // Volatile, so each recalculation recomputes the fit.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string cell_add;
            int cols = 0, rows = 0;
            int output_count = Utils.GetOutputCellsCount(out cell_add, out rows, out cols, ref context);
            // A range selection is refused; only one cell can hold the returned text.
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
                // A present Uncertainty value must be TRUE/FALSE or 1/0. Otherwise the default
                // false is used.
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
                // Only raw-value fits check for zeros, and a zero found stops evaluation before
                // the native call.
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            double dInitValue = Double.NaN;
            if (!bLogReturns)
            {
                // For data 1, 2, 4 the default is 4. A fourth argument replaces it only when
                // present and coercible to a double.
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
            // On a return other than 1, the message the core wrote into error_buffer becomes the
            // result.
            if (1 != LantarioTimeARCHFitP_LLH_Core(0
                 /*LLH_param */
                 , out LLH
                , out params_fit[0], out params_fit[1], out params_fit[2], out params_fit[3]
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
            string output = "LantarioTimeARCH(";
            string sNum = "";
            for (int i = 0; i < params_cnt; i++)
            {
                // All four values are written in order, giving
                // "LantarioTimeARCH(mu;omega;b;z0;FALSE;init)" with ";" as the delimiter.
                Utils.dbl_to_str_no_lastzeros(ref sNum, params_fit[i]);
                output += sNum + Utils.list_delimiter;
            }

            output += (bLogReturns ? "TRUE" : "FALSE") + Utils.list_delimiter;

            //the InitialValue
            sNum = "";
            // dInitValue is NaN only with log returns, leaving the last slot empty.
            if (!double.IsNaN(dInitValue))
            {
                Utils.dbl_to_str_no_lastzeros(ref sNum, dInitValue);
            }
            output += sNum + ")";

            // Caches the stats and text under the calling cell's address before ReturnFitObject
            // wraps the same values.
            Utils.FitStatsCache_AddCommon_LIBCore(cell_add, stats, output);

            return Utils.ReturnFitObject(cell_add, output, stats);

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
