/*
 * Exposes a spreadsheet function that fits a LantarioTimeSeasonalGBM model with two sets of
 * seasonal factors. It returns a fit object that carries a rebuilt LantarioTimeSeasonalGBM formula
 * string. Evaluate validates the season counts and historical positions, then settles S0,
 * LastValue, P1 and P2 from the arguments or from the data. A first native fit yields mu, sigma
 * and both factor arrays. When Uncertainty is set, a second native call replaces only mu and
 * sigma. The results and fit statistics are then cached under the output address.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using NLog;
using CyvaTra;


namespace CyvaTra
{
    public class LantarioTimeSeasonalGBMFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Fits without uncertainty and writes mu, sigma, then count_s1 factors, then count_s2
        /// factors into rc. It also fills the four-element stats array; Evaluate treats a return of
        /// 1 as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeSeasonalGBMFitP_Ex_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeSeasonalGBMFitP_Ex_Core(int bNotCalcLLH, double[] rc, int rc_len, int count_s1, int historical_p1, int count_s2, 
        int historical_p2, double[] data, int data_len, double s0, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        /// <summary>
        /// Recomputes mu and sigma from given seasonal factor arrays s1 and s2; Evaluate calls it
        /// only when Uncertainty is requested.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeSeasonalGBMFitP_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeSeasonalGBMFitP_Core(out double mu, out double sigma, double[] s1, double[] s2, int count_s1, int historical_p1, 
        int count_s2, int historical_p2, double[] data, int data_len, double s0, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer);


        private string functionName = "LantarioTimeSeasonalGBMFitObject";
        /// <summary>
        /// Static, so every instance shares this one buffer for native error text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioTimeSeasonalGBMFitObject()
        {
            // Argument indexes used by Evaluate: 0 data, 1 CountS1, 2 HistP1, 3 CountS2, 4 HistP2,
            // 5 P1, 6 P2, 7 Uncertainty, 8 LogReturns, 9 LastValue, 10 S0.
            functionParameters = new ParameterInfo[]
            {
                //data
                new ParameterInfo( ParameterType.Array, ParameterAttributes.None){ ConvertEmptyValueToZero = false} ,
                 //count_s1
                new ParameterInfo( ParameterType.Array, ParameterAttributes.None){ ConvertEmptyValueToZero = false} ,
                 //hist_p1
                new ParameterInfo( ParameterType.Array, ParameterAttributes.None){ ConvertEmptyValueToZero = false} ,
                 //count_s2
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false} ,
                //hist_p2
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false} ,
                //p1
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false} ,
                //p2
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false} ,
                //Uncertainty
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false} ,
                //LogRetunrs
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}  ,
                //LastValue
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false} ,
                //S0
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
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
            get { return ParameterType.Float; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Native helper that derives the P1 and P2 positions from the historical positions, the
        /// season counts and a length; Evaluate passes data_length + 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void calc_last_P1P2(int hist_p1, int hist_p2, int count_s1, int count_s2, int data_length, out int p1, out int p2);


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string out_address;
            int arr_height = 0, arr_width = 0;

            // The cell count is not checked here; only out_address is used later, as the cache key
            // and the fit object's location.
            int outputCellsCount = Utils.GetOutputCellsCount(out out_address, out arr_height, out arr_width, ref context);


            int data_length;
            double[] data;
            if ( !CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_length) )
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // CountS1 and HistP1 are required and read as integers; CountS2 and HistP2 below are
            // optional and default to 1.
            int count_s1 = 1;
            if (!Utils.coerce_to_int(parameters[1], ref count_s1))
                return "Error: CountS1 must be integer > 0";

            int hist_p1 = 1;
            if ( !Utils.coerce_to_int(parameters[2], ref hist_p1) )
                return "Error: Historical P1 must be integer > 0";

            double count_s2val = 1.0, hist_p2val = 1.0;
            int count_s2 = 1, hist_p2 = 1;

            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    // Read as a double and then truncated, so 3.7 becomes 3; the value is checked
                    // to be above zero below.
                    if (!Utils.coerce_to_double(parameters[3], ref count_s2val))
                        return "Error: CountS2 must be be integer > 0";
                    else
                        count_s2 = (int)count_s2val;
                }
            }

            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    if (!Utils.coerce_to_double(parameters[4], ref hist_p2val))
                        return "Error: Historical P2 must be be integer > 0";
                    else
                        hist_p2 = (int)hist_p2val;
                }
            }

            // Range checks run only after all four values are read, so a bad CountS2 is reported
            // only when the CountS1 check has passed.
            if (count_s1 < 1)
                return "Error: CountS1 must be integer > 0";

            if (count_s2 < 1)
                return "Error: CountS2 must be be integer > 0";

            if (hist_p1 < 1)
                return "Error: Historical P1 must be integer > 0";

            if (hist_p2 < 1)
                return "Error: Historical P2 must be be integer > 0";

            // Each historical position must lie inside its season count; for example, HistP1 of 5
            // with CountS1 of 4 is rejected.
            if (hist_p1 > count_s1)
                return "Error: Historical P1 must be <= CountS1";

            if (hist_p2 > count_s2)
                return "Error: Historical P2 must be <= CountS2";

            bool Uncertainty = false;
            if (parameters.Count > 7)
            {
                if (!Utils.GetDefaultArgBool(parameters[7], ref Uncertainty))
                    return "Error: Uncertainty must boolean";
            }

            bool LogReturns = false;
            if (parameters.Count > 8)
            {
                if (!Utils.GetDefaultArgBool(parameters[8], ref LogReturns))
                    return "Error: LogReturns must boolean";
            }


            // S0 comes from argument 10 when given. Otherwise it is the first data value, which is
            // allowed only for raw values, because log-return data cannot supply it.
            double s0 = 0.0;
            bool calcS0 = true;
            if (parameters.Count > 10)
            {
                if (!Utils.param_is_missing(parameters[10]))
                {
                    if (!Utils.coerce_to_double(parameters[10], ref s0))
                        return "Error: s0 is not valid";

                    calcS0 = false;
                }
            }

            if (calcS0)
            {
                if (LogReturns)
                {
                    return "Error: S0 is missing";
                }

                s0 = data[0];
            }


            double LastValue = 0.0;
            double p1val = 0.0, p2val = 0.0;
            bool calcLastP1P2 = true;
            int p1 = 1, p2 = 1;
            // If LastValue is given, P1 and P2 become mandatory, since the data end no longer
            // fixes the position. Both are read as doubles and truncated, so 2.9 becomes 2.
            if (parameters.Count > 9)
            {
                if (!Utils.param_is_missing(parameters[9]))
                {
                    if (!Utils.coerce_to_double(parameters[9], ref LastValue))
                        return "Error: LastValue is not valid";

                    p1val = 1;
                    if (Utils.param_is_missing(parameters[5]))
                        return "Error: P1 is missing";
                    else
                    {
                        if (!Utils.coerce_to_double(parameters[5], ref p1val))
                            return "Error: P1 must be integer > 0";
                        else
                            p1 = (int)p1val;
                    }

                    p2val = 1;
                    if (Utils.param_is_missing(parameters[6]))
                        return "Error: P2 is missing";
                    else
                    {
                        if (!Utils.coerce_to_double(parameters[6], ref p2val))
                            return "Error: P2 must be integer > 0";
                        else
                            p2 = (int)p2val;
                    }

                    calcLastP1P2 = false;
                }
            }

            // Without LastValue, the last data point is used and P1 and P2 come from the native
            // helper. The length passed is one past the data, so for 24 points the helper receives
            // 25.
            if (calcLastP1P2)
            {
                LastValue = data[data_length-1];
                calc_last_P1P2(hist_p1, hist_p2, count_s1, count_s2, data_length+1, out p1, out p2);
            }

            // Only the upper bound is checked here, whether P1 and P2 were given or derived.
            if (p1 > count_s1)
                return "Error: P1 must be <= CountS1";

            if (p2 > count_s2)
                return "Error: P2 must be <= CountS2";

            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_length))
            {
                //can't fit normal if there are zeros
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // rc holds mu, sigma, then both factor sets. For example, CountS1 of 12 and CountS2 of
            // 7 give 21 slots, with s1 at rc[2..13] and s2 at rc[14..20].
            int out_cnt = 2 + count_s1 + count_s2;
            double[] rc = new double[out_cnt];
            double[] stats = new double[4];

            // The Uncertainty argument is always passed as 0 here, so the factors and stats come
            // from a fit without uncertainty.
            if (1 != LantarioTimeSeasonalGBMFitP_Ex_Core(0, rc, out_cnt, count_s1, 
                hist_p1, count_s2, hist_p2, data, data_length, s0, 0, LogReturns ? 1 : 0, -1, error_buffer, stats))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }


            double new_mu = rc[0], new_sigma = rc[1];
            double[] s1 = new double[count_s1];
            double[] s2 = new double[count_s2];
            for (int i = 0; i < count_s1; i++)
                s1[i] = rc[2 + i];
            for (int i = 0; i < count_s2; i++)
                s2[i] = rc[2 + count_s1 + i];

            // calc mu & sigma with uncertainity
            if (Uncertainty)
            {
                // Only new_mu and new_sigma are overwritten; s1, s2 and stats keep the values from
                // the first fit.
                if (1 != LantarioTimeSeasonalGBMFitP_Core(out new_mu, out new_sigma, s1, s2, count_s1,
                    hist_p1, count_s2, hist_p2, data, data_length, s0, 1, LogReturns ? 1 : 0, -1, error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }



            // Builds the arguments as mu, sigma, s1 array, P1, s2 array, P2, the log flag,
            // LastValue, separated by the list delimiter. S0 does not appear in the string.
            string arg_str = "LantarioTimeSeasonalGBM(";
            string arg_str_j = "";
            Utils.dbl_to_str_no_lastzeros(ref arg_str_j, new_mu);
            arg_str += arg_str_j + Utils.list_delimiter;
            Utils.dbl_to_str_no_lastzeros(ref arg_str_j, new_sigma);
            arg_str += arg_str_j + Utils.list_delimiter;

            // If a factor array cannot be turned into text, the function returns the plain text
            // N/A and no fit object.
            if (!Utils.array_to_str(out arg_str_j, s1, count_s1, 1))
                return "N/A";
            arg_str += arg_str_j + Utils.list_delimiter;

            Utils.dbl_to_str_no_lastzeros(ref arg_str_j, p1);
            arg_str += arg_str_j + Utils.list_delimiter;

            if (!Utils.array_to_str(out arg_str_j, s2, count_s2, 1))
                return "N/A";
            arg_str += arg_str_j + Utils.list_delimiter;

            Utils.dbl_to_str_no_lastzeros(ref arg_str_j, p2);
            arg_str += arg_str_j + Utils.list_delimiter;

            // The log flag is written as TRUE or left empty, which keeps its position in the
            // argument list.
            arg_str_j = LogReturns ? "TRUE" : "";
            arg_str += arg_str_j + Utils.list_delimiter;

            Utils.dbl_to_str_no_lastzeros(ref arg_str_j, LastValue);
            arg_str += arg_str_j;

            arg_str += ")";

            // The stats and formula are cached under the output address before the fit object is
            // returned.
            Utils.FitStatsCache_AddCommon_LIBCore(out_address, stats, arg_str);

            return Utils.ReturnFitObject(out_address, arg_str, stats);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
