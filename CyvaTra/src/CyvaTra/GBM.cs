/*
 * Two spreadsheet functions fit parameters to a data series through native routines.
 * LantarioTimeGBMFitP accepts an optional array of time stamps, builds 1..n when none is given,
 * and drops NaN entries before fitting. It then calls one of two native routines, chosen by the
 * Uncertainty flag, and writes mu and sigma into a two-cell range. LantarioTimeGBMVRFitP follows
 * the fixed-count pattern: it checks a 1x3 or 3x1 range, rejects any zeros, and spills Mu, Sigma
 * and alpha. Both report problems as cell text, and each class reads native failures from its own
 * static error buffer.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
namespace CyvaTra
{
    //============================================
    public class LantarioTimeGBMFitP : ICustomFunction
    {
        #region ICustomFunction
        /// <summary>
        /// Extended variant that also takes bNotCalcLLH and an optional stats array. It is used
        /// only when Uncertainty is false; a return of 1 means success, otherwise error_buffer
        /// holds the message.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeGBMFitP_LLH_Ex_Core", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioTimeGBMFitP_LLH_Ex_Core(
                        [In] int bNotCalcLLH,
                        out double mu,
                        out double sigma,
                        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)]double[] data,
                        [In] int data_len,
                        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)]double[] TimeStamp,
                        [In] int Uncertainty,
                        [In] int LogReturns,
                        [In] int idTwister,
                        [MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE)]byte[] error_buffer,
                        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4), In, Out] double[] stats);

        /// <summary>
        /// Plain variant without bNotCalcLLH or stats, called only when Uncertainty is true; it
        /// uses the same success convention of returning 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeGBMFitP_Core", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioTimeGBMFitP_Core(
                                                            out double mu,
                                                            out double sigma,
                                                            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]double[] data,
                                                            [In] int data_len,
                                                            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]double[] TimeStamp,
                                                            [In] int Uncertainty,
                                                            [In] int LogReturns,
                                                            [In] int idTwister,
                                                            [MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE)]byte[] error_buffer);



        /// <summary>
        /// The registered spreadsheet name, returned by both Name and GetName.
        /// </summary>
        private string functionName = "LantarioTimeGBMFitP";
        private readonly ParameterInfo[] functionParameters;
        public LantarioTimeGBMFitP()
        {
            // Data array (required), past time stamps array (optional), Uncertainty flag
            // (optional), LogReturns flag (optional), in that positional order.
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None){ ConvertEmptyValueToZero=false } ,
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false } ,
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false } ,
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false } ,
            };
        }
        #endregion
        //--------
        static byte[] error_buffer=new byte [Utils.ERROR_BUFFERS_SIZE];            // Error returned by a dll
        //-------
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Scalar; }
        }
        bool IFunction.Volatile
        {
            // Re-evaluated on every recalculation, so each recalculation repeats the native fit.
            get { return true; }
        }
        //-----------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows_cnt = 0, cols_cnt = 0;
            int outputRangeSize = Utils.GetOutputCellsCount(out strRef, out rows_cnt, out cols_cnt, ref context);
            // Only the total of two cells is checked here, so a 1x2 or 2x1 range passes; the
            // layout chosen further down decides where sigma goes.
            if (outputRangeSize != 2)
                return "Error: Output array must be of(1x2) or(2x1) cells size";

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len, true))  return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double[] TimeStamp = null;
            if (parameters.Count > 1)
            {
                // An omitted or missing second argument skips this block, leaving TimeStamp null
                // so that the default sequence is built below.
                if (!Utils.param_is_missing(parameters[1]))
                {
                    int TimeStamp_len;
                    if (!CDigitsArray.InitSingleDimArray(parameters[1], out TimeStamp, out TimeStamp_len, true)) return Utils.ReturnErrorStr("Error: data must be a valid array!");

                    // The two arrays must be the same length because NaN removal and the native
                    // call treat them index by index.
                    if (TimeStamp_len != data_len)
                        return "Error: {Past Time Stamps} array size must be equal to {Data} array size";
                }
            }

            // Default time stamps are consecutive integers starting at 1; for data_len 4 this
            // gives 1, 2, 3, 4.
            if (TimeStamp==null)
            {
                TimeStamp = new double[data_len];
                for (long i = 0; i < data_len; i++)
                {
                    TimeStamp[i] = (double)(i + 1);
                }
            }

            // Removes NaN entries, with both arrays passed so that data and time stamps stay
            // paired, and shrinks data_len through the ref argument; if every value was NaN, the
            // count becomes 0 and the next check returns an error.
            Utils.remove_from_2array(data, TimeStamp, Double.NaN, data_len, ref data_len);
            if (data_len == 0)
                return "Error: All elements in source data array are empty";

            bool bUncertainty = false;
            // Flags are read after the data has been cleaned, so an invalid flag is reported only
            // once the data itself is usable.
            if (parameters.Count > 2)
                if (!Utils.GetDefaultArgBool(parameters[2], ref bUncertainty)) return "Error: Uncertainty must boolean";
            bool bLogReturns = false;
            if (parameters.Count > 3)
                if (!Utils.GetDefaultArgBool(parameters[3], ref bLogReturns)) return "Error: LogReturns must boolean";

            // Zeros are rejected only when LogReturns is off, checked against the
            // already-shortened data_len.
            if (!bLogReturns)
            {
                if (1 == Utils.in_array_CYVATRA(data, (double)0, data_len)) return "Error: Unable to fit - please remove any zeros from the data set";
            }

            double mu, sigma;
            // The Uncertainty flag selects the native routine; the value passed for it is
            // therefore always 1 on the first branch and 0 on the second.
            if (bUncertainty)
            {
                if (1 != LantarioTimeGBMFitP_Core(out mu, out sigma, data, data_len, TimeStamp, (bUncertainty ? 1 : 0), (bLogReturns ? 1 : 0), -1, error_buffer))
                    return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // Passes bNotCalcLLH as 0 and stats as null, so only mu and sigma are returned.
                if (1 != LantarioTimeGBMFitP_LLH_Ex_Core(0, out mu, out sigma, data, data_len, TimeStamp, (bUncertainty ? 1 : 0), (bLogReturns ? 1 : 0), -1, error_buffer, null))
                    return Utils.ReturnErrorStr(ref error_buffer);
            }

            // mu always goes in the top-left cell. For a 2x1 range, rows 2 > cols 1, so sigma goes
            // below it at [1,0]; for a 1x2 range it goes to the right at [0,1].
            CellValue[,] output = new CellValue[rows_cnt, cols_cnt];
            output[0, 0] = (CellValue)mu;
            if (rows_cnt > cols_cnt)
                output[1, 0] = (CellValue)sigma;
            else
                output[0, 1] = (CellValue)sigma;

            return output;

        }
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }

        //-----------
    }

    /// <summary>
    /// Same fixed-count flow as the classes that return a row or column of results, with three
    /// results and no LogReturns or time-stamp arguments.
    /// </summary>
    public class LantarioTimeGBMVRFitP : ICustomFunction
    {
        #region ICustomFunction

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeGBMVRFitP_LLH_Core", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioTimeGBMVRFitP_LLH_Core(
            int bNotCalcLLH,
            out double LLH,
            out double Mu,
            out double Sigma,
            out double alpha,            
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)]double[] data,
            [In] int data_len,
            [In] int Uncertainty,
            [In] int idTwister,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE)]byte[] error_buffer,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 10), In, Out] double[] stats = null);


        private string functionName = "LantarioTimeGBMVRFitP";
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Three matches the Mu, Sigma and alpha out values; LLH is not included.
        /// </summary>
        int params_cnt = 3;

        public LantarioTimeGBMVRFitP()
        {
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None){ ConvertEmptyValueToZero=false } ,
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false } ,
            };
        }
        #endregion
        //------------
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Scalar; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }
        //-----------
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows_cnt = 0, cols_cnt = 0;
            int outputRangeSize = Utils.GetOutputCellsCount(out strRef, out rows_cnt, out cols_cnt, ref context);
            // Requires exactly three cells in a single row or column, so 1x3 and 3x1 pass and any
            // other shape fails.
            if ((outputRangeSize != params_cnt) || ((rows_cnt != 1) && (!(cols_cnt == 1))))
                return string.Format("Error: Output array must be of(1x{0}) or({0}x1) cells size", params_cnt);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool bUncertainty = false;
            if (parameters.Count > 1)
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";

            // Any zero in the data always stops the fit, since this function has no LogReturns
            // option.
            if (1 == Utils.in_array_CYVATRA(data, (double)0, data_len)) return "Error: Unable to fit - please remove any zeros from the data set";

            double LLH = Double.NaN;
            double[] res = new double[params_cnt];
            // bNotCalcLLH 0 and idTwister -1 are passed as in the other calls, and the results
            // fill res[0..2].
            if (1 != LantarioTimeGBMVRFitP_LLH_Core(0, out LLH, out res[0], out res[1], out res[2], data, data_len, (bUncertainty ? 1 : 0), -1, error_buffer))
                return Utils.ReturnErrorStr(ref error_buffer);

            // Fills a 3x1 range downward and a 1x3 range across.
            CellValue[,] output = new CellValue[rows_cnt, cols_cnt];
            if (rows_cnt > cols_cnt)
            {
                for (int i = 0; i < params_cnt; i++) output[i, 0] = (CellValue)res[i];
            }
            else
            {
                for (int i = 0; i < params_cnt; i++) output[0, i] = (CellValue)res[i];
            }
            return output;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
        //-----------
    }
}
