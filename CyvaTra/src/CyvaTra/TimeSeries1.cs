/*
 * Two spreadsheet functions, one fitting an AR2 model and one an ARMA model, follow the same path.
 * Each checks that a single output cell is selected and reads a data array plus optional
 * Uncertainty, Log Returns and Init Value arguments. It then runs a native fit through P/Invoke
 * and formats the fitted values into formula-like text. Each class keeps its own static error
 * buffer, which its native call fills on failure. The text and four statistics are cached under
 * the calling cell's address and then returned as a fit object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    //LantarioTimeAR2FitObject
    public class LantarioTimeAR2FitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The six out values after LLH (mu, omega, b1, b2, z0, z1) fill params_fit[0] to
        /// params_fit[5] in that order. The optional stats array receives the fit statistics.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeAR2FitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega, out double b1
            , out double b2 , out double z0, out double z1 , double[] data
              , int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        private string functionName = "LantarioTimeAR2FitObject";
        /// <summary>
        /// Static, so all instances and evaluations of this class share one buffer. The native call
        /// fills it, and ReturnErrorStr reads it when the call does not return 1.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Sizes params_fit and the output loop. It has to match the six out parameters after LLH
        /// in the native signature.
        /// </summary>
        private int params_cnt = 6;

        public LantarioTimeAR2FitObject()
        {
            // Data comes first as a required reference or array, followed by three optional
            // values: Uncertainty, Log Returns and Init Value. Empty cells are not turned into
            // zero.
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
            // Marked volatile, so the fit is recomputed on every sheet recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string cell_add;
            int cols = 0, rows = 0;
            int output_count = Utils.GetOutputCellsCount(out cell_add, out rows, out cols, ref context);
            // A multi-cell selection is refused, because one text result is produced for one cell
            // address.
            if (output_count != 1)
                return "Error: Please select single cell";

            double[] data;
            int data_len;
            // If the first argument cannot be turned into a one-dimensional double array,
            // evaluation stops here, before any optional argument is read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //uncertainty
            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // With only the data argument given, bUncertainty stays false. A present value
                // that is not TRUE/FALSE or 1/0 ends evaluation with this message.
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
                // The zero search runs only when Log Returns is FALSE. A result of 1 from it stops
                // the fit before the native call.
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            double dInitValue = Double.NaN;
            if (!bLogReturns)
            {
                // For data 2, 4, 8 the default is 8. With Log Returns TRUE this block is skipped
                // and dInitValue stays NaN.
                dInitValue = data[data_len - 1]; //last value of the series
                //the user provided an init value
                if (parameters.Count > 3)
                {
                    // A missing fourth argument keeps the last data value. A present one that
                    // cannot be coerced to a double returns an error instead.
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
            // Arguments are 0 for bNotCalcLLH, then flags as 1/0 and -1 for idTwister. Only a
            // return of exactly 1 counts as success.
            if (1 != LantarioTimeAR2FitP_LLH_Core(0
                 /*LLH_param */
                 , out LLH
                , out params_fit[0], out params_fit[1], out params_fit[2], out params_fit[3], out params_fit[4], out params_fit[5]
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
            string output = "LantarioTimeAR2(";
            string sNum = "";
            // All six values are written, e.g. "LantarioTimeAR2(mu;omega;b1;b2;z0;z1;FALSE;init)".
            for (int i = 0; i < params_cnt; i++)
            {
                Utils.dbl_to_str_no_lastzeros(ref sNum, params_fit[i]);
                output += sNum + Utils.list_delimiter;
            }

            // The Log Returns choice is echoed as TRUE or FALSE text after the fitted values.
            output += (bLogReturns ? "TRUE" : "FALSE") + Utils.list_delimiter;

            //the InitialValue
            sNum = "";
            // dInitValue is NaN only when Log Returns is TRUE, which leaves the last slot empty
            // before ")".
            if (!double.IsNaN(dInitValue))
            {
                Utils.dbl_to_str_no_lastzeros(ref sNum, dInitValue);
            }
            output += sNum + ")";

            // The cache entry is keyed by the calling cell's address and holds the same stats and
            // text that are returned.
            Utils.FitStatsCache_AddCommon_LIBCore(cell_add, stats, output);

            return Utils.ReturnFitObject(cell_add, output, stats);

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }    
    //LantarioTimeARMAFitObject
    public class LantarioTimeARMAFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The seven out values after LLH (mu, omega, a, b, e0, e_last, r_last) land in
        /// params_fit[0] to params_fit[6] in order.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeARMAFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega, out double a, out double b
            , out double e0, out double e_last, out double r_last, double[] data
              , int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        private string functionName = "LantarioTimeARMAFitObject";
        /// <summary>
        /// A separate static buffer from the AR2 class, shared only by instances of this class and
        /// filled by this class's native call on failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Must equal the seven out parameters in the native signature, since it sizes params_fit
        /// and bounds the output loop.
        /// </summary>
        private int params_cnt = 7;

        public LantarioTimeARMAFitObject()
        {
            // Same argument layout as the AR2 function: required data, then optional Uncertainty,
            // Log Returns and Init Value, with blanks not read as zero.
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
            // Volatile, so every recalculation re-runs the native fit.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string cell_add;
            int cols = 0, rows = 0;
            int output_count = Utils.GetOutputCellsCount(out cell_add, out rows, out cols, ref context);
            // Anything but a single selected cell is rejected before the data is read.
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
                // Only raw-value fits refuse zeros. Log-return data skips this check.
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            double dInitValue = Double.NaN;
            if (!bLogReturns)
            {
                // For data 3, 6, 12 the default init value is 12, unless a non-missing fourth
                // argument coerces to a double.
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
            // Anything other than a return of 1 yields the native message from error_buffer as the
            // cell result.
            if (1 != LantarioTimeARMAFitP_LLH_Core(0
                 /*LLH_param */
                 , out LLH
                , out params_fit[0], out params_fit[1], out params_fit[2], out params_fit[3], out params_fit[4], out params_fit[5]
                 , out params_fit[6]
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
            string output = "LantarioTimeARMA(";
            string sNum = "";

            for (int i = 0; i < params_cnt; i++)
            {
                // Index 4 holds e0 and is skipped, so six values are written. With ";" as the
                // delimiter this gives "LantarioTimeARMA(mu;omega;a;b;e_last;r_last;FALSE;init)".
                if (i == 4) continue; //don't output e0
                Utils.dbl_to_str_no_lastzeros(ref sNum, params_fit[i]);
                output += sNum + Utils.list_delimiter;
            }

            output += (bLogReturns ? "TRUE" : "FALSE") + Utils.list_delimiter;

            //the InitialValue
            sNum = "";
            // With Log Returns TRUE, dInitValue is still NaN here, so the init slot stays empty.
            if (!double.IsNaN(dInitValue))
            {
                Utils.dbl_to_str_no_lastzeros(ref sNum, dInitValue);
            }
            output += sNum + ")";

            // Cached under the cell's address before ReturnFitObject builds the result from the
            // same text and stats.
            Utils.FitStatsCache_AddCommon_LIBCore(cell_add, stats, output);

            return Utils.ReturnFitObject(cell_add, output, stats);

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
