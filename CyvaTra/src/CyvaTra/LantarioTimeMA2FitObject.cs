/*
 * Fits a second-order moving-average model to one data column as a DevExpress spreadsheet
 * function, and returns a fit object holding a LantarioTimeMA2 formula call. Evaluate checks the
 * data, the uncertainty and log-returns flags and, in level mode only, an init value. The native
 * routine returns eight values and four stats. Evaluate writes six of those values, the flag and
 * the init value into the formula, then caches it with the stats against the calling cell and
 * returns the fit object. Errors come back as strings, with native error text read from a static
 * buffer shared by every evaluation of this class.
 */
using System;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{

    public class LantarioTimeMA2FitObject : ICustomFunction
    {
        /// <summary>
        /// Static, so one buffer receives native error messages for all instances and calls of this
        /// class.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMA2FitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double sigma, out double b1, out double b2, out double z0,
                                    out double z_1, out double z_last, out double z_last_1, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMA2FitObject";
        /// <summary>
        /// Counts the eight native outputs mu, sigma, b1, b2, z0, z_1, z_last and z_last_1; it
        /// sizes the coefficient array and bounds the formula loop.
        /// </summary>
        private int params_cnt = 8;

        public LantarioTimeMA2FitObject()
        {
            // Arguments are data, uncertainty, log returns and init value; empty cells are not
            // converted to 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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

        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string cellAddress;
            int rows = 0;
            int columns = 0;
            // A call covering more than one output cell is refused, because the fit object belongs
            // to a single cell.
            if (Utils.GetOutputCellsCount(out cellAddress, out rows, out columns, ref context) != 1)
                return "Error: Please select single cell";

            double[] data;
            int dataLen;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out dataLen))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool uncertainty = false;
            if (parameters.Count > 1 && !Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";

            bool logReturns = false;
            if (parameters.Count > 2 && !Utils.GetDefaultArgBool(parameters[2], ref logReturns))
                return "Error: Log Returns must be TRUE or FALSE(1 or 0)";

            // Zeros are rejected only when fitting levels; log-returns data may contain them.
            if (!logReturns && Utils.in_array_CYVATRA(data, 0d, dataLen) == 1)
                return "Error: Unable to fit - please remove any zeros from the data set";

            // In log-returns mode the init value stays NaN and the formula's last slot is left
            // empty; otherwise it defaults to the last data element and the fourth argument may
            // override it.
            double initValue = double.NaN;
            if (!logReturns)
            {
                initValue = data[dataLen - 1];
                if (parameters.Count > 3 && !Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.coerce_to_double(parameters[3], ref initValue))
                        return "Error: Init Value is not valid";
                }
            }

            double llh = double.NaN;
            double[] coefficients = new double[params_cnt];
            double[] stats = new double[4];
            // Slots 0 to 7 receive mu, sigma, b1, b2, z0, z_1, z_last and z_last_1 in that order,
            // and the indices skipped in the loop below depend on this order.
            if (LantarioTimeMA2FitP_LLH_Core(0, out llh, out coefficients[0], out coefficients[1], out coefficients[2], out coefficients[3], out coefficients[4],
                                         out coefficients[5], out coefficients[6], out coefficients[7], data, dataLen, uncertainty ? 1 : 0, logReturns ? 1 : 0, -1, error_buffer, stats) != 1)
                return Utils.ReturnErrorStr(ref error_buffer);

            // Example: mu 0.01, sigma 0.2, b1 0.3, b2 0.1, z_last -0.05, z_last_1 0.02, log
            // returns off, init 100 and ',' as delimiter give
            // LantarioTimeMA2(0.01,0.2,0.3,0.1,-0.05,0.02,FALSE,100).
            string formula = "LantarioTimeMA2(";
            string value = "";
            for (int idx = 0; idx < params_cnt; idx++)
            {
                // z0 and z_1 are not part of the model formula
                if (idx == 4 || idx == 5)
                    continue;
                Utils.dbl_to_str_no_lastzeros(ref value, coefficients[idx], 15);
                formula = formula + value + Utils.list_delimiter;
            }
            // The flag comes after the six written values, and its trailing delimiter keeps the
            // init slot present even when it is empty.
            formula = formula + (logReturns ? "TRUE" : "FALSE") + Utils.list_delimiter;
            value = "";
            if (!double.IsNaN(initValue))
                Utils.dbl_to_str_no_lastzeros(ref value, initValue, 15);
            formula = formula + value + ")";

            // Stats are cached under the cell address with the formula, and the fit object for
            // that cell is then returned.
            Utils.FitStatsCache_AddCommon_LIBCore(cellAddress, stats, formula, null);
            return Utils.ReturnFitObject(cellAddress, formula, stats);
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
