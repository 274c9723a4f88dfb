/*
 * Spreadsheet function that fits a two-parameter distribution to one range of data. The data goes
 * to a native fitting routine, and the parameters it returns are wrapped in a fit object tied to
 * the calling cell. Evaluate checks the output cell count, the data and the optional uncertainty
 * flag in that order. It fits once for best-fit values and, when asked, once more for a separate
 * uncertainty parameter set. Each failure returns an error string.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;

namespace CyvaTra
{
    public class LantarioLogLogisticFitObject : ICustomFunction
    {
        /// <summary>
        /// The native routine fills rc with rc_len values and reports success as 1, and Evaluate
        /// treats every other return as an error. Only the arguments through cMax are passed, so
        /// Shift, start values and the caching byte stay at their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLogLogisticFitP_Core([In,Out] Double[] rc, Int32 rc_len, Double[] data, Int32 data_len, Int32[] uncertainty, Double cMin = 1.0E+100, Double cMax = 1.0E+100, Double[] Shift = null, Byte[] UseStartValues = null, Double[] StartVal = null, Byte bCahingFunction = 0);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two parameters are estimated: this sizes rc and rcSim and sets the smallest accepted
        /// data length, so one value fails the check and two pass.
        /// </summary>
        static public int rc_len = 2;
        string functionName = "LantarioLogLogisticFitObject";
        readonly ParameterInfo[] functionParameters;

        public LantarioLogLogisticFitObject()
        {
            // Data array first, then an optional logical uncertainty flag and two optional
            // numbers; empty values stay empty instead of becoming 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Logical, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        #region ICustomFunction Members

        public string Name
        {
            get { return functionName; }
        }

        #endregion

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Numeric; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string current_address = "";
            int rows = 0;
            int cols = 0;
            // Only a single output cell is allowed, because the fit object is registered against
            // that one address.
            int number_of_cells = Utils.GetOutputCellsCount(out current_address, out rows, out cols, ref context);
            if (number_of_cells != 1) return "Error: Please select 1 cell";

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] data, out int data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            Double truncMin, truncMax;
            Utils.CheckTruncData(out truncMin, out truncMax);

            bool uncertainty_case = false;
            // If the flag is absent, uncertainty_case stays false and only the best-fit call runs.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_case)) return "Error: Uncertainty must boolean";
            }

            var rc = new Double[rc_len];
            // The one-element uncertainty array defaults to 0, selecting the plain best fit.
            byte result = LantarioLogLogisticFitP_Core(rc, rc_len, data, data_len, new Int32[1], truncMin, truncMax);
            if (result != 1)
            {
                 return Utils.GetFitCoreError();
            }

            Double[] rcSim = null;
            if (uncertainty_case)
            {
                rcSim = new Double[rc_len];
                // Repeats the fit with uncertainty 1 into its own array; an error here discards
                // the already computed best fit.
                result = LantarioLogLogisticFitP_Core(rcSim, rc_len, data, data_len, new Int32[1] { 1 }, truncMin, truncMax);
                if (result != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // Passes both parameter sets, with rcSim null when uncertainty is off, plus the
            // distribution name and the raw data.
            return Utils.ReturnDistributionFitObject(current_address, "LantarioLogLogistic", rc, rcSim , rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
