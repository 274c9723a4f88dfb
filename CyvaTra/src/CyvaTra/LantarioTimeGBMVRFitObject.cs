/*
 * Fits a model to one data column as a DevExpress spreadsheet function, and returns a fit object
 * holding a LantarioTimeGBMVR formula call. Evaluate checks the data, the uncertainty flag and an
 * optional init value. It then calls the native routine, which returns three coefficients and
 * fills four stats, writes those coefficients and the init value into the formula, and caches it
 * with the stats against the calling cell before returning the fit object. Failures come back as
 * strings, and native error text is read from a static buffer that every evaluation of this class
 * shares.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{

    public class LantarioTimeGBMVRFitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeGBMVRFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double Mu, out double Sigma, out double alpha, double[] data, int data_len, int Uncertainty, int idTwister, byte[] error_buffer, double[] stats = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeGBMVRFitObject";
        /// <summary>
        /// Sizes the coefficient array and bounds the formula loop, so it must match the three
        /// coefficient out slots passed to the native call.
        /// </summary>
        private int params_cnt = 3;

        public LantarioTimeGBMVRFitObject()
        {
            // Arguments are data, uncertainty and init value; empty cells are not converted to 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
            // A call spanning more than one output cell is refused, since the fit object is tied
            // to a single cell address.
            if (Utils.GetOutputCellsCount(out cellAddress, out rows, out columns, ref context) != 1)
                return "Error: Please select single cell";

            double[] data;
            int dataLen;
            // Unlike the time-stamped fit, this step does no NaN removal, so the data goes to the
            // native routine as parsed.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out dataLen))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool uncertainty = false;
            if (parameters.Count > 1 && !Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";

            // Zeros are refused whatever the flags, because this fit has no log-returns mode.
            if (Utils.in_array_CYVATRA(data, 0d, dataLen) == 1)
                return "Error: Unable to fit - please remove any zeros from the data set";

            // The init value defaults to the last data element and is replaced only when a third
            // argument is present and coerces to a number.
            double initValue = data[dataLen - 1];
            if (parameters.Count > 2 && !Utils.param_is_missing(parameters[2]))
            {
                if (!Utils.coerce_to_double(parameters[2], ref initValue))
                    return "Error: Init Value is not valid";
            }

            double llh = double.NaN;
            double[] coefficients = new double[params_cnt];
            double[] stats = new double[4];
            // Coefficients arrive in the order mu, sigma, alpha; llh is filled but not used
            // afterwards.
            if (LantarioTimeGBMVRFitP_LLH_Core(0, out llh, out coefficients[0], out coefficients[1], out coefficients[2], data, dataLen, uncertainty ? 1 : 0, -1, error_buffer, stats) != 1)
                return Utils.ReturnErrorStr(ref error_buffer);

            // Example: coefficients 0.01, 0.2, 0.5, init 100 and ',' as delimiter give
            // LantarioTimeGBMVR(0.01,0.2,0.5,100); a NaN init leaves the last slot empty.
            string formula = "LantarioTimeGBMVR(";
            string value = "";
            for (int idx = 0; idx < params_cnt; idx++)
            {
                Utils.dbl_to_str_no_lastzeros(ref value, coefficients[idx], 15);
                formula = formula + value + Utils.list_delimiter;
            }
            value = "";
            if (!double.IsNaN(initValue))
                Utils.dbl_to_str_no_lastzeros(ref value, initValue, 15);
            formula = formula + value + ")";

            Utils.FitStatsCache_AddCommon_LIBCore(cellAddress, stats, formula, null);
            return Utils.ReturnFitObject(cellAddress, formula, stats);
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
