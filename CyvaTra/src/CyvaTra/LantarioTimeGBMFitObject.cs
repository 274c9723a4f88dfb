/*
 * Fits a time-stamped series model to one data column as a DevExpress spreadsheet function, and
 * returns a fit object whose text is a LantarioTimeGBM formula call. Evaluate checks the arguments
 * in order and builds default time stamps when none are given. It then passes the data to the
 * native routine, which fills mu, sigma and a four-element stats array. Those values, the start
 * value, the raw future time stamp argument and the log-returns flag are written into the formula,
 * which is cached with the stats against the calling cell before the fit object is returned. Every
 * failure returns an error string, and native error text arrives through a static byte buffer that
 * every evaluation of this class shares.
 */
using System;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioTimeGBMFitObject : ICustomFunction
    {
        /// <summary>
        /// Holds the native routine's error message when a fit fails; it is static, so one buffer
        /// serves all instances and calls.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Native fit returning 1 on success; Evaluate always passes 0 for bNotCalcLLH, -1 for
        /// idTwister and a four-element stats array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeGBMFitP_LLH_Ex_Core(int bNotCalcLLH, out double mu, out double sigma, double[] data, int data_len,
                                            double[] TimeStamp, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeGBMFitObject";

        public LantarioTimeGBMFitObject()
        {
            // Argument order is data (required range or array), past time stamps, future time
            // stamps, uncertainty, log returns and init value; ConvertEmptyValueToZero is off on
            // each so empty cells are not turned into 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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

        /// <summary>
        /// Volatile, so the engine recalculates this fit on every recalculation, not only when its
        /// inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string cellAddress;
            int rows = 0;
            int columns = 0;
            // The fit object belongs to a single cell, so a call spanning several output cells is
            // rejected before any argument is read.
            if (Utils.GetOutputCellsCount(out cellAddress, out rows, out columns, ref context) != 1)
                return "Error: Please select single cell";

            double[] data;
            int dataLen;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out dataLen, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double[] pastTimeStamps = null;
            // Past time stamps pair with data element by element, so a length mismatch is rejected
            // here rather than passed to the native code.
            if (parameters.Count > 1 && !Utils.param_is_missing(parameters[1]))
            {
                int pastLen;
                if (!CDigitsArray.InitSingleDimArray(parameters[1], out pastTimeStamps, out pastLen, true))
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                if (pastLen != dataLen)
                    return "Error: {Past Time Stamps} array size must be equal to {Data} array size";
            }
            // Without past stamps the series is treated as evenly spaced: five data points get the
            // stamps 1, 2, 3, 4, 5.
            if (pastTimeStamps == null)
            {
                pastTimeStamps = new double[dataLen];
                for (int idx = 0; idx < dataLen; idx++)
                    pastTimeStamps[idx] = idx + 1;
            }

            // NaN is removed from data and stamps together so each pair stays aligned, and dataLen
            // is updated by reference; this must run before the zero check and before the default
            // init value is taken from the last element.
            Utils.remove_from_2array(data, pastTimeStamps, double.NaN, dataLen, ref dataLen);
            if (dataLen == 0)
                return "Error: All elements in source data array are empty";

            double[] futureTimeStamps = null;
            int futureLen = 0;
            if (parameters.Count > 2 && !Utils.param_is_missing(parameters[2]))
            {
                // Parsed only to validate the argument; the formula later copies the argument's
                // own text through obj_array_arg, and futureTimeStamps just records that it was
                // given.
                if (!CDigitsArray.InitSingleDimArray(parameters[2], out futureTimeStamps, out futureLen))
                    return "Error: {Future Time Stamps} array is invalid";
            }

            bool uncertainty = false;
            if (parameters.Count > 3 && !Utils.GetDefaultArgBool(parameters[3], ref uncertainty))
                return "Error: Uncertainty must boolean";

            bool logReturns = false;
            if (parameters.Count > 4 && !Utils.GetDefaultArgBool(parameters[4], ref logReturns))
                return "Error: LogReturns must boolean";

            if (!logReturns && Utils.in_array_CYVATRA(data, 0d, dataLen) == 1)
                return "Error: Unable to fit - please remove any zeros from the data set";

            // The start value defaults to the last remaining data point, or 0 in log-returns mode,
            // where an Init Value argument is never read.
            double initValue = logReturns ? 0d : data[dataLen - 1];
            if (!logReturns && parameters.Count > 5 && !Utils.GetDefaultArgDouble(parameters[5], ref initValue))
                return "Error: Init Value must be a value";

            double mu, sigma;
            double[] stats = new double[4];
            // Any return other than 1 turns the contents of error_buffer into the error result.
            if (LantarioTimeGBMFitP_LLH_Ex_Core(0, out mu, out sigma, data, dataLen, pastTimeStamps, uncertainty ? 1 : 0, logReturns ? 1 : 0, -1, error_buffer, stats) != 1)
                return Utils.ReturnErrorStr(ref error_buffer);

            // Example: mu 0.01, sigma 0.2, init 105, no future stamps, log returns off and ',' as
            // Utils.list_delimiter give LantarioTimeGBM(0.01,0.2,105,,FALSE), with the future
            // stamp slot left empty.
            string formula = "LantarioTimeGBM(";
            string value = "";
            Utils.dbl_to_str_no_lastzeros(ref value, mu, 15);
            formula = formula + value + Utils.list_delimiter;
            Utils.dbl_to_str_no_lastzeros(ref value, sigma, 15);
            formula = formula + value + Utils.list_delimiter;
            Utils.dbl_to_str_no_lastzeros(ref value, initValue, 15);
            formula += value;
            formula += Utils.list_delimiter;
            if (futureTimeStamps != null)
            {
                if (!Utils.obj_array_arg(parameters[2], out value))
                    return "Error: TimeStamp must be a valid array";
                formula += value;
            }
            formula += Utils.list_delimiter;
            formula += logReturns ? "TRUE" : "FALSE";
            formula += ")";

            // Stats are cached under the cell address together with the formula before the fit
            // object for that cell is returned.
            Utils.FitStatsCache_AddCommon_LIBCore(cellAddress, stats, formula, null);
            return Utils.ReturnFitObject(cellAddress, formula, stats);
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
