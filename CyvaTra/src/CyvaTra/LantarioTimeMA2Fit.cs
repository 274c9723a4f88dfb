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
    /// <summary>
    /// Spreadsheet function that fits a second-order moving-average model to the data and fills the
    /// selected cells with one simulated forecast path.
    /// </summary>
    public class LantarioTimeMA2Fit : ICustomFunction
    {
        private string functionName = "LantarioTimeMA2Fit";

        int params_cnt = 8;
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

        bool IFunction.Volatile
        {
            get { return true; }
        }



	//DLLEXPORT unsigned char LantarioTimeMA2FitP_LLH_Core  // calc error estimation method -- maximum likelyhood function estimation - Returns log likelihood, mu and sigma
	[DllImport("ModelRisk_CoreForLIB.dll", CharSet=CharSet.Unicode)]
        public static extern byte LantarioTimeMA2FitP_LLH_Core
        (
            [In, Out]   int bNotCalcLLH,
            [Out]       out double LLH,   // pointer can be null
            
            [Out]       out double mu,   // pointer can be null
            [Out]       out double sigma,   // pointer can be null

            [Out]       out double b1,   // pointer can be null
            [Out]       out double b2,   // pointer can be null

            [Out]       out double z0,   // pointer can be null
            [Out]       out double z_1,   // pointer can be null

            [Out]       out double z_last,   // pointer can be null
            [Out]       out double z_last_1,   // pointer can be null

            [In, Out]   double[] data,
            int data_len,

            int Uncertainty,
            int LogReturns,

            int idTwister,
            [Out]        byte[] error_buffer,

            [Out]    double[] stats = null
        );



        //// DLLEXPORT unsigned char LantarioTimeMA2_Core  // generate MA2 series
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMA2_Core
        (
            [In, Out] double[] rc,
            int rc_len,

            double mu,
            double Sigma,
            double b1,
            double b2,
            double z0,
            double z1,

            int LogReturn,
            double LastValue,
            int idTwister = -1,

            [Out] byte[] error_bufer = null
        );




        /// <summary>
        /// One buffer is shared by every evaluation of this function. The native calls write their
        /// error text into it.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string addr_str;

            int rc = 0;
            int cc = 0;

            int record_cnt = Utils.GetOutputCellsCount(out addr_str, out rc, out cc, ref context);   // result array 

            string error_res = "";
            // Argument index 4 is the optional Forecast Start. It may change rc or cc before the
            // series length is chosen.
            if (!Utils.ApplyForecastPeriods(parameters, 4, ref rc, ref cc, ref error_res))  // error_res == "ok" when no forecast period or when forecast period is applied
                return error_res;


            int step1 = 0;
            int step2 = 0;

            // The output is treated as a single column when rows >= columns, and as a single row
            // otherwise. Only the larger dimension is filled.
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


            // In level mode a zero in the data fails the fit, so it is rejected up front. In
            // log-return mode zeros are allowed through.
            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // parameter 4 Init Value
            double InitValue = double.NaN;
            // The starting value is used only in level mode. It defaults to the last observation
            // unless an explicit argument is given.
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
            // The out arguments fill stats in this order: 0 mu, 1 sigma, 2 b1, 3 b2, 4 z0, 5 z_1,
            // 6 z_last, 7 z_last_1.
            byte res = LantarioTimeMA2FitP_LLH_Core(0, out LLH, out stats[0], out stats[1], out stats[2], out stats[3], out stats[4], out stats[5], out stats[6], out stats[7],
                     data, data_len, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer);

            if (1 != res)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }



            //// DLLEXPORT unsigned char LantarioTimeMA2_Core  // generate MA2 series
            //VOSEDLL unsigned char LantarioTimeMA2_Core(double* rc, int array_len, double mu, double Sigma, double b1, double b2, double z0, double z1, unsigned char LogReturn, double LastValue, char idTwister, unsigned char* error_bufer)
            double[] MA2_res = new double[record_cnt];
            // The simulation's z0 and z1 slots receive z_last and z_last_1 (stats[6] and
            // stats[7]). The path therefore continues from the two most recent residuals, not from
            // the initial ones.
            byte res_2 = LantarioTimeMA2_Core(MA2_res, record_cnt, stats[0], stats[1], stats[2], stats[3], stats[6], stats[7], LogReturns ? 1 : 0, InitValue, -1, error_buffer);

            if (0 == res_2)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }






            // each fit should alter the result 
            // so we return array for all fits
            CellValue[,] result_arr = new CellValue[rc, cc];
            // Exactly one of the two index steps is 1. Values are laid along the first column or
            // the first row only.
            int c1_idx = 0;
            int c2_idx = 0;
            for (int c_idx = 0; c_idx < record_cnt; c_idx++)
            {
                result_arr[c1_idx, c2_idx] = (CellValue)MA2_res[c_idx];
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
