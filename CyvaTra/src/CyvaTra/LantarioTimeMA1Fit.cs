/*
 * Implements a volatile spreadsheet array function that fits an MA1 model to a one-dimensional
 * data range through a native library, then fills the calling cell range with a simulated series.
 * Evaluate sizes the output from the caller's range, which the Forecast Start argument may trim,
 * and parses data, Uncertainty, LogReturns and an initial value. It then calls the native fit
 * routine for five parameters and passes some of them to the native generator. Both native calls
 * share one static error buffer, which is read back when either call reports failure.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

using System.Runtime.InteropServices;
using System.Globalization;
using System.Reflection.Emit;
using System.Collections;

namespace CyvaTra
{
    public class LantarioTimeMA1Fit : ICustomFunction
    {
        private string functionName = "LantarioTimeMA1Fit";

        /// <summary>
        /// Sizes the stats array; the fit call fills its five slots in order with mu, sigma, b, z0
        /// and z_last.
        /// </summary>
        int params_cnt = 5;
        /// <summary>
        /// Only the data array is required. ConvertEmptyValueToZero is false so empty arguments are
        /// not turned into zeros before Evaluate checks them.
        /// </summary>
        readonly ParameterInfo[] functionParameters = new ParameterInfo[] { 
            // parameter 1 data
            new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
            // parameter 2 Uncertainty
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            // parameter 3 LogReturns
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            // parameter 4 Init Value
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            // parameter 5 Forecast Start
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
        };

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
            get { return ParameterType.Array; }
        }

        /// <summary>
        /// Volatile, so the cell is recalculated on every recalculation and the generator runs
        /// again each time.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }


	//DLLEXPORT unsigned char LantarioTimeMA1FitP_LLH_Core  // calc error estimation method -- maximum likelyhood function estimation - Returns log likelihood, mu and sigma
	[DllImport("ModelRisk_CoreForLIB.dll", CharSet=CharSet.Unicode)]
        public static extern byte LantarioTimeMA1FitP_LLH_Core
        (
            [In, Out]   int bNotCalcLLH,
            [Out]       out double LLH,   // pointer can't be null
            [Out]       out double mu,   // pointer can't be null
            [Out]       out double sigma,   // pointer can't be null
            [Out]       out double b,   // pointer can't be null
            [Out]       out double z0,   // pointer can't be null
            [Out]       out double z_last,   // pointer can't be null

            [In, Out]   double[] data,
            int data_len,

            int Uncertainty,
            int LogReturns,

            int idTwister,
            [Out]        byte[] error_buffer,

            [Out]    double[] stats = null
        );



        //// DLLEXPORT unsigned char LantarioTimeMA1_Core  // generate MA1 series
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMA1_Core
        (
            [In, Out] double[] rc,
            int rc_len, 

            double Mu,
            double Sigma,
            double b,
            double z0,

            int LogReturn,
            double LastValue,
            int idTwister = -1,

            [Out] byte[] error_bufer = null
            );




        /// <summary>
        /// Static, so it is shared by every instance and by both native calls; ReturnErrorStr reads
        /// the message from it after a failed call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string addr_str;

            int rc = 0;
            int cc = 0;

            // Only rc and cc are used from here on; record_cnt is reassigned below once the
            // orientation is known.
            int record_cnt = Utils.GetOutputCellsCount(out addr_str, out rc, out cc, ref context);   // result array 

            string error_res = "";
            // Index 4 is Forecast Start. The helper may change rc and cc; when it returns false,
            // error_res holds the message sent back to the cell.
            if(!Utils.ApplyForecastPeriods(parameters, 4, ref rc, ref cc, ref error_res))  // error_res == "ok" when no forecast period or when forecast period is applied
                return error_res;


            int step1 = 0;
            int step2 = 0;

            // Picks the fill direction. Example: a 10x3 range gives record_cnt 10 and step1 1,
            // filling rows 0 to 9 of column 0; a 1x5 range gives record_cnt 5 and step2 1, filling
            // across row 0. Square ranges fill down.
            if (rc >= cc)
            {
                record_cnt = rc;
                step1 = 1;
            }
            else
            {
                record_cnt = cc;
                step2 = 1;
            }

            // parameter 1 data
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }


            // parameter 2 Uncertainty
            bool Uncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref Uncertainty))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";

            }

            // parameter 3 LogReturns
            bool LogReturns = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref LogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";

            }


            // For level data, any zero is rejected before fitting; in_array_CYVATRA returning 1
            // means a zero was found.
            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // parameter 4 Init Value
            double InitValue = double.NaN;
            // Init Value applies only to level series and defaults to the last observation; with
            // LogReturns it stays NaN when passed to the generator.
            if (!LogReturns)
            {
                InitValue = data[data_len - 1];
                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                    {
                        if (!Utils.coerce_to_double(parameters[3], ref InitValue))
                            return "Error: Init Value is not valid";

                    }
                }
            }






            double LLH = double.NaN;
            double[] stats = new double[params_cnt];
            // The leading 0 asks the routine to compute the log likelihood, and -1 is the twister
            // id. Only a return of 1 counts as success.
            byte res = LantarioTimeMA1FitP_LLH_Core(0, out LLH, out stats[0], out stats[1], out stats[2], out stats[3], out stats[4],
                     data, data_len, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer);

            if (1 != res)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }



            //// DLLEXPORT unsigned char LantarioTimeMA1_Core  // generate MA1 series
            //VOSEDLL unsigned char LantarioTimeMA1_Core(double* rc, int array_len, double Mu, double Sigma, double b, double z0, unsigned char LogReturn, double LastValue, char idTwister, unsigned char* error_bufer)
            double[] MA1_res = new double[record_cnt];
            // Passes mu, sigma and b, with stats[4] (the fitted z_last) in the generator's z0
            // slot; stats[3] is not used.
            byte res_2 = LantarioTimeMA1_Core(MA1_res, record_cnt, stats[0], stats[1], stats[2], stats[4], LogReturns ? 1 : 0, InitValue, -1, error_buffer);

            // Failure is tested here as a return of 0, unlike the fit call's test for 1.
            if (0 == res_2)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }






            // each fit should alter the result 
            // so we return array for all fits
            CellValue[,] result_arr = new CellValue[rc, cc];
            // Both indices advance together, but only one step is 1. The loop therefore walks a
            // single column or row, and the other cells of result_arr are left unset.
            int c1_idx = 0;
            int c2_idx = 0;
            for (int c_idx = 0; c_idx < record_cnt; c_idx++)
            {
                result_arr[c1_idx, c2_idx] = (CellValue)MA1_res[c_idx];
                c1_idx += step1;
                c2_idx += step2;
            }
            return result_arr;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
