using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// Fits a Seasonal GBM distribution to time-series data using first the historical volatilities
    /// then the maximum-likelihood method to estimate the mean and scale of the process.
    /// </summary>
    public class LantarioTimeSeasonalGBMFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One buffer shared by both native entry points and every call to this function. It holds
        /// the text of the most recent failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// DLL-link to computing of <see cref="CyvaTra.LantarioTimeSeasonalGBMFitP"/>
        //CCORE_API(LantarioTimeSeasonalGBMFitP_Ex) - Array-interface function
        ///		bNotCalcLLH - if <>0 -calculate LLH, else - don't calculate LLH (return -1.)
        ///		rc -> 2 + count_s1 + count_s2 - array of result values
        ///		count_s1 - count of periods in S1 array
        ///		historical_p1 - count of observed values for S1 sigma estimation
        ///		count_s2 - count of periods in S2 array
        ///		historical_p2 - count of observed values for S2 sigma estimation
        ///		data - input data array
        ///		data_len - length of 'data' array
        ///		s0 - optional value for s0
        ///		Uncertainty - is <>0 - use uncertainty (default value is 0)
        ///		LogReturns - is <>0 - data is LogReturns (default value is 0)
        ///		idTwister - what kind of twister is used - 0 - system, 1 - MT
        ///		error_buffer - text-buffer for error message (if result value >0)
        ///		stats - double[] array of distribution statistics - pass null if not used
        /// </summary>
        /// <returns>0 - ERROR (see text in error_buffer)</returns>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeSeasonalGBMFitP_Ex_Core(
                        Int32 bNotCalcLLH,
        double[] rc,
                        Int32 rc_len,
                        Int32 count_s1,
                        Int32 historical_p1,
                        Int32 count_s2,
                        Int32 historical_p2,
        double[] data,
                        Int32 data_len,
                        double s0,
                        Int32 Uncertainty,
                        Int32 LogReturns,
                        Int32 idTwister,
        byte[] error_buffer,
        double[] stats = null
        );
        /// <returns>0 - ERROR (see text in error_buffer)</returns>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeSeasonalGBMFitP_Core(
                        out double mu,
                        out double sigma,
        double[] s1,
        double[] s2,
                        Int32 count_s1,
                        Int32 historical_p1,
                        Int32 count_s2,
                        Int32 historical_p2,
        double[] data,
                        Int32 data_len,
                        double s0,
                        Int32 Uncertainty,
                        Int32 LogReturns,
                        Int32 idTwister,
        byte[] error_buffer
        );
        private String functionName = "LantarioTimeSeasonalGBMFitP";

        /// <summary>
        /// Create function <see cref="CyvaTra.LantarioTimeSeasonalGBMFitP"/>
        /// </summary>
        public LantarioTimeSeasonalGBMFitP()
        {
            // Eight arguments: data, CountS1, HistoricalP1, then optional CountS2, HistoricalP2,
            // Uncertainty, LogReturns and S0, in that order.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.DefaultIsMissing) { ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Array, ParameterAttributes.DefaultIsMissing) { ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Array, ParameterAttributes.DefaultIsMissing) { ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
        };
        }

        /// <summary>
        /// Create function <see cref="CyvaTra.LantarioTimeSeasonalGBMFitP"/>
        /// </summary>
        public string Name { get { return functionName; } }

        /// <summary>
        /// Create function <see cref="CyvaTra.LantarioTimeSeasonalGBMFitP"/>
        /// </summary>
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        /// <summary>
        /// Create function <see cref="CyvaTra.LantarioTimeSeasonalGBMFitP"/>
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        /// <summary>
        /// Create function <see cref="CyvaTra.LantarioTimeSeasonalGBMFitP"/>
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Evaluate function <see cref="CyvaTra.LantarioTimeSeasonalGBMFitP"/>.
        /// </summary>
        /// <param name="parameters">The input parameters.</param>
        /// <returns>The result.</returns>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string address;
            int row_count;
            int col_count;
            // The cell count is captured here but compared only after CountS1 and CountS2 are
            // known, because the required size depends on them.
            int cnt = Utils.GetOutputCellsCount(out address, out row_count, out col_count, ref context);

            // Only the shape is checked at this point; the exact cell count is checked further
            // down.
            if (col_count != 1 && row_count != 1)
                return "Output CellRange must be one-dimensional";

            /* initialize arguments */
            double[] pdata;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pdata, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            /* initialize parameters */
            int count_s1 = 1;
            // CountS1 and HistoricalP1 are required and must convert to integers.
            if (!Utils.coerce_to_int(parameters[1], ref count_s1))
                return "Error: CountS1 must be integer > 0";
            int historical_p1 = 1;
            if (!Utils.coerce_to_int(parameters[2], ref historical_p1))
                return "Error: Historical P1 must be integer > 0";
            double val_s2 = 1;
            double val_p2 = 1;
            int count_s2 = 1;
            int historical_p2 = 1;
            // CountS2 and HistoricalP2 are read as doubles and truncated toward zero, so 2.7
            // becomes 2. Both default to 1.
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.coerce_to_double(parameters[3], ref val_s2))
                        return "Error: CountS2 must be be integer > 0";
                    count_s2 = (int)val_s2;
                    // HistoricalP2 is only read when CountS2 is given. Otherwise it keeps its
                    // default of 1.
                    if (parameters.Count > 4)
                    {
                        if (!Utils.param_is_missing(parameters[4]))
                        {
                            if (!Utils.coerce_to_double(parameters[4], ref val_p2))
                                return "Error: Historical P2 must be be integer > 0";
                            historical_p2 = (int)val_p2;
                        }
                    }
                }
            }
            if (count_s1 < 1)
                return "Error: CountS1 must be integer > 0";
            if (count_s2 < 1)
                return "Error: CountS2 must be be integer > 0";
            if (historical_p1 < 1)
                return "Error: Historical P1 must be integer > 0";
            if (historical_p2 < 1)
                return "Error: Historical P2 must be be integer > 0";
            /* get the Uncertainty argument */
            bool bUncert = false;
            if (parameters.Count > 5)
            {
                if (!Utils.GetDefaultArgBool(parameters[5], ref bUncert)) return "Error: Uncertainty must boolean";
            }
            /* get the LogReturns argument */
            bool bLogReturns = false;
            if (parameters.Count > 6)
            {
                if (!Utils.GetDefaultArgBool(parameters[6], ref bLogReturns)) return "Error: LogReturns must boolean";
            }

            // Unless the data are log returns, a zero anywhere in the series is rejected.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(pdata, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            double s0 = 0;
            bool bS0Missed = true;
            if (parameters.Count > 7)
            {
                if (!Utils.param_is_missing(parameters[7]))
                {
                    if (!Utils.coerce_to_double(parameters[7], ref s0))
                        return "Error: CountS2 must be be integer > 0";
                    bS0Missed = false;
                }
            }
            // When S0 is left out, the first data value is used as S0. Log-return data has no such
            // fallback, so S0 must be supplied.
            if (bS0Missed)
            {
                if (bLogReturns)
                {
                    return "Error: S0 is missing";
                }
                s0 = pdata[0];
            }

            // The result holds mu, sigma, the CountS1 values of S1 and the CountS2 values of S2.
            // For example, CountS1=4 and CountS2=12 give 2+4+12 = 18 cells.
            int arr_size = 2 + count_s1 + count_s2;
            int params_cnt = arr_size;
            if (cnt != params_cnt)
                return String.Format("Error: Please, select {0} cells", params_cnt);

            double[] rc = new double[params_cnt];
            // This first fit always passes 0 for Uncertainty, whatever the flag says, and fills rc
            // in the layout described above.
            if (1 != LantarioTimeSeasonalGBMFitP_Ex_Core(0, rc, params_cnt, count_s1, historical_p1, count_s2
                , historical_p2, pdata, data_len, s0, 0, bLogReturns ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // With Uncertainty on, a second fit runs with Uncertainty set to 1. Its mu, sigma, S1
            // and S2 overwrite the whole of rc, in the same layout.
            if (bUncert)
            {
                double mu, sigma;
                double[] s1 = new double[count_s1];
                double[] s2 = new double[count_s2];
                // This entry point returns S1 and S2 as separate arrays sized CountS1 and CountS2,
                // which are then copied in after mu and sigma.
                if (1 != LantarioTimeSeasonalGBMFitP_Core(out mu, out sigma, s1, s2, count_s1
                    , historical_p1, count_s2, historical_p2, pdata, data_len, s0,
                    1, bLogReturns ? 1 : 0, -1, error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                rc[0] = mu;
                rc[1] = sigma;
                for (int i = 0; i < count_s1; i++)
                    rc[2 + i] = s1[i];
                for (int i = 0; i < count_s2; i++)
                    rc[2 + count_s1 + i] = s2[i];
            }

            // Results go down the column when the range is taller than it is wide, and along the
            // row otherwise.
            CellValue[,] result = new CellValue[row_count, col_count];
            if (row_count > col_count)
                for (int i = 0; i < params_cnt; i++)
                    result[i, 0] = rc[i];
            else
                for (int i = 0; i < params_cnt; i++)
                    result[0, i] = rc[i];

            return result;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
