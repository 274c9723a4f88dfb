/*
 * Exposes a spreadsheet function that fits the LantarioTimeYule lambda to a data series. It
 * returns, in a single cell, a fit object built from a LantarioTimeYule formula string. Evaluate
 * checks the selection size, then reads the data and the optional Uncertainty and LogReturns
 * flags. It refuses zeros in raw data and settles the starting value. Next it calls the native fit
 * for lambda and statistics, and it caches the stats and formula under the output address.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioTimeYuleFitObject : ICustomFunction
    {
        /// <summary>
        /// Evaluate treats a return of 1 as success and reads the error text from error_buffer
        /// otherwise. lambda and the four stats values are the outputs used.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeYuleFitP_LLH_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeYuleFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double lambda, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        private string functionName = "LantarioTimeYuleFitObject";
        /// <summary>
        /// Sizes the lambda array; only one fitted value exists.
        /// </summary>
        private int params_cnt = 1;
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static, so every instance of this function shares one error buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioTimeYuleFitObject()
        {
            // Evaluate reads these by index: 0 data, 1 Uncertainty, 2 LogReturns, 3 InitValue.
            functionParameters = new ParameterInfo[] {
                //data
            new ParameterInfo( ParameterType.Array, ParameterAttributes.None){ ConvertEmptyValueToZero = false} ,
                //Uncertainty
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false} ,
                //LogRetunrs
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false} ,
                 //InitValue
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

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string out_address;
            int arr_width = 0, arr_height = 0;

            int outputCellsCount = Utils.GetOutputCellsCount(out out_address, out arr_height, out arr_width, ref context);
            // The result is one fit object, so the formula must occupy exactly one cell.
            if (outputCellsCount != 1)
                return "Error: Please select single cell";


            int data_length;
            double[] data;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_length))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            bool Uncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref Uncertainty))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }


            bool LogReturns = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref LogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_length))
            {
                //can't fit normal if there are zeros
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // The starting value defaults from the last data point, and argument 3 overrides it in
            // both branches.
            double LastValue = double.NaN;
            if (!LogReturns)
            {
                // lambda hasn't uncertainty
                LastValue = data[data_length - 1];
                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                    {
                        if (!Utils.coerce_to_double(parameters[3], ref LastValue))
                            return "Error: Init Value is not valid";
                    }
                }
            }
            else
            {
                // lambda hasn't uncertainty
                LastValue = Math.Pow(10.0, data[data_length - 1]);
                // In log mode the last point is raised to the power of ten first, so a final value
                // of 2 gives 100. The result then passes through the rounding helper.
                Utils.round_if_its_integer_core(ref LastValue);
                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                    {
                        if (!Utils.coerce_to_double(parameters[3], ref LastValue))
                            return "Error: Init Value is not valid";
                    }
                }
            }

            double LLH = double.NaN;
            double[] lambda = new double[params_cnt];
            double[] stats = new double[4];
            // A first argument of 0 asks the core to compute LLH too, but only lambda and stats
            // are used afterwards.
            if (1 != LantarioTimeYuleFitP_LLH_Core(0, out LLH, out lambda[0], data, data_length, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer, stats))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            {

                // Produces LantarioTimeYule(start value, lambda, 1.0, TRUE or FALSE), with parts
                // joined by the list delimiter.
                string arg_str = "LantarioTimeYule(";
                string arg_str_j = "";
                Utils.dbl_to_str_no_lastzeros(ref arg_str_j, LastValue);
                arg_str += arg_str_j + Utils.list_delimiter;

                Utils.dbl_to_str_no_lastzeros(ref arg_str_j, lambda[0]);
                arg_str += arg_str_j + Utils.list_delimiter;

                // The third argument is always the literal 1.0, whatever the data.
                arg_str += "1.0" + Utils.list_delimiter ;

                // Unlike the seasonal fit, the log flag is written out as FALSE when unset, not
                // left empty.
                arg_str += (LogReturns ? "TRUE" : "FALSE")+ ")";


                // The stats and formula are stored under the output address before the fit object
                // is returned.
                Utils.FitStatsCache_AddCommon_LIBCore(out_address, stats, arg_str);

                return Utils.ReturnFitObject(out_address, arg_str, stats);
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
