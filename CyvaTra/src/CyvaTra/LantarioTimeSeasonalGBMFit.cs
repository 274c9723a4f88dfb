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
    /// Spreadsheet function that fits a geometric Brownian motion model with two seasonal cycles
    /// and fills the selected cells with a simulated forecast. The model uses S1 with CountS1
    /// entries and S2 with CountS2 entries.
    /// </summary>
    public class LantarioTimeSeasonalGBMFit : ICustomFunction
    {
        private string functionName = "LantarioTimeSeasonalGBMFit";


        readonly ParameterInfo[] functionParameters = new ParameterInfo[] { 
            // parameter 1 data
            new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
            // parameter 2 CountS1
            new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
            // parameter 3 Historical P1
            new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },

            // parameter 4 CountS2
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            // parameter 5 Historical P2
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

            // parameter 6 P1
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            // parameter 7 P2
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

            // parameter 8 Uncertainty
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            // parameter 9 LogReturns
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

            // parameter 10 LastValue
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            // parameter 11 S0
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            // parameter 12 Forecast Start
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


	//DLLEXPORT unsigned char LantarioTimeSeasonalGBMFitP_Ex_Core  // estimate parameters using the specified fit method
	[DllImport("ModelRisk_CoreForLIB.dll", CharSet=CharSet.Unicode)]
        public static extern byte LantarioTimeSeasonalGBMFitP_Ex_Core
        (
            // if bNotCalcLLH !=0 don't calc llh 
            int bNotCalcLLH,

            // pointer to RC array (see comments above for number of elements)
            double[] rc,

            // pointer array length, it should be 2 + count_s1 + count_s2
            int rc_len,

            // data * S[t] count in this S(t) array
            int count_s1,
            // contains the value at the first index
            int historical_p1,

            // count of data in the S2(t) array
            int count_s2,
            // contains the value at the first index (starts at 1)
            int historical_p2,

            // data to use for the fit (ptr is vec_data->t)
            double[] data,
            // count of elements in the data ptr
            int data_len,

            // initial price
            double s0,

            // boolean, if !0 uses the S.E.(predict.lm) vs the default 1 SE
            int Uncertainty,
            // boolean, if !0 then we are fitting the log returns
            int LogReturns,

            // id of the mersenne twister
            int idTwister,
            // returns msg if error occured on return
            [Out] byte[] error_buffer,

            // optional array to return the llh optimum for each b[t] and S1,S2 calc
            [Out] double[] stats = null
        );

        //DLLEXPORT unsigned char LantarioTimeSeasonalGBMFit_Core  // generate a sample for the input parameter set and optionally store additional information
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeSeasonalGBMFit_Core
        (
            [Out]   double[] rc, // 
            int rc_len,  // rc array length
            
            int count_s1, // count of elements in the S[t] array

            int historical_p1, // contains the value at the first index

            int count_s2, // count of elements in the S2[t] array

            int historical_p2, // contains the value at the first index (starts at 1)

            double[] data, // pointer to data entry 
            int data_len, // count of data

            double s0, // initial value

            double LastValue,

            double p1,
            double p2,

            int Uncertainty,
            int LogReturns,

            int idTwister,

            [Out]   byte[] error_buffer
        );
        //DLLEXPORT unsigned char LantarioTimeSeasonalGBM_Core  // generate a single seasonal GBM time series   
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeSeasonalGBM_Core
        (
            [Out]   double[] rc,   // 
            int rc_len,  // rc array length
            double mu,
            double Sigma,

            double[] s1, // points to values[   offset  ]
            int count_s1,
            int p1,

            double[] s2, // points to values[   offset  ]
            int count_s2,
            int p2,

            int LogReturn,
            double s0,
            int idTwister = -1,

            [Out]   byte[] error_bufer = null
        );

        //DLLEXPORT void calc_last_P1P2  // helper function to get first index of cycle used for sim  (UNUSED indexing starts at 1)
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void calc_last_P1P2
        (
            // image of the historical_p of sim array
            int hist_p1,
            // image of the historical_p of sim array
            int hist_p2,

            // count of valid elements in the sim array
            int count_s1,
            // count of valid elements in the sim array
            int count_s2,

            // length of array of the data  (lastValue)
            int data_length,

            // index p1 of the first cycle
            [Out] out int p1,
            // index p2 of the first cycle
            [Out] out int p2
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
            // Argument index 11 is the optional Forecast Start, the twelfth parameter.
            if (!Utils.ApplyForecastPeriods(parameters, 11, ref rc, ref cc, ref error_res))  // error_res == "ok" when no forecast period or when forecast period is applied
                return error_res;


            if (rc >= cc)
            {
                record_cnt = rc;

            }
            else
            {
                record_cnt = cc;

            }

            // parameter 1 data
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // parameter 2 CountS1
            int countS1 = 1;
            // CountS1 and Historical P1 are required. CountS2 and Historical P2 are optional,
            // default to 1, and are truncated from doubles, so 3.9 becomes 3.
            if (! Utils.coerce_to_int(parameters[1], ref countS1))
                return "Error: CountS1 must be integer > 0";

            // parameter 3 Historical P1
            int hist_p1 = 1;
            if (!Utils.coerce_to_int(parameters[2], ref hist_p1))
                return "Error: Historical P1 must be integer > 0";

            double countS2_dbl = 1;
            double hist_p2_dbl = 1;

            // parameter 4 CountS2
            int countS2 = 1;
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.coerce_to_double(parameters[3], ref countS2_dbl))
                        return "Error: CountS2 must be be integer > 0";

                    countS2 = (int)countS2_dbl;
                }
            }

            // parameter 5 Historical P2
            int hist_p2 = 1;
            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    if (!Utils.coerce_to_double(parameters[4], ref hist_p2_dbl))
                        return "Error: Historical P2 must be be integer > 0";
                    hist_p2 = (int)hist_p2_dbl;
                }
            }

            // The cycle counts must be positive and the historical positions must lie within
            // their cycles.
            if (countS1 < 1)
                return "Error: CountS1 must be integer > 0";

            if (countS2 < 1)
                return "Error: CountS2 must be be integer > 0";

            if (hist_p1 < 1)
                return "Error: Historical P1 must be integer > 0";

            if (hist_p2 < 1)
                return "Error: Historical P2 must be be integer > 0";

            if (hist_p1 > countS1)
                return "Error: Historical P1 must be <= CountS1";

            if (hist_p2 > countS2)
                return "Error: Historical P2 must be <= CountS2";




            // parameter 8 Uncertainty
            bool Uncertainty = false;
            if (parameters.Count > 7)
            {
                if (!Utils.GetDefaultArgBool(parameters[7], ref Uncertainty))
                    return "Error: Uncertainty must boolean";

            }

            // parameter 9 LogReturns
            bool LogReturns = false;
            if (parameters.Count > 8)
            {
                if (!Utils.GetDefaultArgBool(parameters[8], ref LogReturns))
                    return "Error: LogReturns must boolean";

            }

            // parameter 11 S0
            double S0 = 0;
            bool s0_missing = true;
            if (parameters.Count > 10)
            {
                if (!Utils.param_is_missing(parameters[10]))
                {
                    if (!Utils.coerce_to_double(parameters[10], ref S0))
                        return "Error: s0 is not valid";
                    s0_missing = false;
                }
            }

            // Without an explicit S0, level mode falls back to the first observation. Log-return
            // mode has no such fallback and requires S0.
            if (s0_missing)
            {
                if (LogReturns)

                    return "Error: S0 is missing";

                S0 = data[0];
            }

            double LastValue = 0;
            bool lastValue_missing = true;
            int p1 = 1;
            int p2 = 1;

            // parameter 10 LastValue
            if (parameters.Count > 9)
            {
                // When LastValue is supplied, P1 and P2 are mandatory because the forecast starts
                // from a caller-specified position in each cycle. Indexes 5 and 6 are read
                // directly, so LastValue being present implies the call carries at least ten
                // arguments.
                if (!Utils.param_is_missing(parameters[9]))
                {
                    if (!Utils.coerce_to_double(parameters[9], ref LastValue))
                        return "Error: LastValue is not valid";

                    // parameter 6 P1
                    double p1_dbl = 1;
                    if (Utils.param_is_missing(parameters[5]))
                        return "Error: P1 is missing";
                    if (!Utils.coerce_to_double(parameters[5], ref p1_dbl))
                        return "Error: P1 must be integer > 0";



                    p1 = (int)p1_dbl;

                    // parameter 7 P2
                    double p2_dbl = 1;
                    if (Utils.param_is_missing(parameters[6]))
                        return "Error: P2 is missing";
                    if (!Utils.coerce_to_double(parameters[6], ref p2_dbl))
                        return "Error: P2 must be integer > 0";

                    p2 = (int)p2_dbl;

                    lastValue_missing = false;

                }
            }

            // Without LastValue the simulation continues from the last observation. The native
            // helper derives the cycle positions for the step after the data, which is why
            // data_len + 1 is passed.
            if (lastValue_missing)
            {
                LastValue = data[data_len - 1];

                calc_last_P1P2(hist_p1, hist_p2, countS1, countS2, data_len + 1, out p1, out p2);

            }







            // The P1 and P2 bounds are checked after either path has set them, so derived
            // positions are validated too.
            if (p1 > countS1)
                return "Error: P1 must be <= CountS1";

            if (p2 > countS2)
                return "Error: P2 must be <= CountS2";


            // check 0 in data
            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }



            double[] result = new double[record_cnt];

            // Without uncertainty, the parameters are fitted once and one path is simulated from
            // them. With uncertainty, the combined native call does both steps.
            if (!(Uncertainty))
            {
                // get params                
                int rc_len_2 = 2 + countS1 + countS2;  // first for mu and sigma, then count_s1 + count_s2
                double[] rc_2 = new double[rc_len_2];
                if (1 != LantarioTimeSeasonalGBMFitP_Ex_Core(0, rc_2, rc_len_2, countS1, hist_p1, countS2, hist_p2, data, data_len,
                        S0, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // cpy data
                double[] s1 = new double[countS1];
                double[] s2 = new double[countS2];
                // Splits the fitted seasonal factors into separate S1 and S2 arrays for the
                // simulation call.
                for (int i = 0; i < countS1; i++)
                    s1[i] = rc_2[2 + i];
                for (int i = 0; i < countS2; i++)
                    s2[i] = rc_2[2 + countS1 + i];

                // sim with vals                
                if (1 != LantarioTimeSeasonalGBM_Core(result, record_cnt, rc_2[0], rc_2[1], s1, countS1, p1, s2, countS2, p2, LogReturns ? 1 : 0, LastValue, -1, error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

            }
            else
            {
                if (1 != LantarioTimeSeasonalGBMFit_Core(result, record_cnt, countS1, hist_p1, countS2, hist_p2, data, data_len, S0, LastValue, p1, p2,
                    Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }




            // each fit should alter the result 
            // so we return array for all fits
            CellValue[,] result_arr = new CellValue[rc, cc];
            // A row selection fills the first row, and a column selection or a single cell fills
            // the first column. The orientation test here must match the one used to pick
            // record_cnt.
            if (rc < cc)
            {
                for (int i = 0; i < record_cnt; i++)
                    result_arr[0, i] = (CellValue)result[i];
            }
            else
            {
                for (int i = 0; i < record_cnt; i++)
                    result_arr[i, 0] = (CellValue)result[i];
            }

            return result_arr;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
