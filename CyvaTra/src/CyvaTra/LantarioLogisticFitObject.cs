/*
 * Fits a two-parameter distribution to a spreadsheet data range through a native routine and
 * returns a fit object bound to the calling cell. Evaluate rejects a call that does not occupy
 * exactly one cell, bad data, too few values or a non-boolean uncertainty flag. It then runs the
 * native fit for best-fit parameters and, if uncertainty was requested, a second time for a
 * separate set. Both sets go to the fit object together.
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
    public class LantarioLogisticFitObject : ICustomFunction
    {
        /// <summary>
        /// Returns 1 when rc has been filled with rc_len fitted values, and Evaluate converts any
        /// other result into an error. Arguments after cMax are left at their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLogisticFitP_Core([In,Out] Double[] rc, Int32 rc_len, Double[] data, Int32 data_len, Int32[] uncertainty, Double cMin = 1.0E+100, Double cMax = 1.0E+100, Double[] Shift = null, Byte[] UseStartValues = null, Double[] StartVal = null, Byte bCahingFunction = 0);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Fitted parameter count: it sizes the result arrays and is the minimum number of data
        /// values, so 1 value is refused and 2 are accepted.
        /// </summary>
        static public int rc_len = 2;
        string functionName = "LantarioLogisticFitObject";
        readonly ParameterInfo[] functionParameters;

        public LantarioLogisticFitObject()
        {
            // Data array, optional uncertainty flag and two optional numbers, in that order; empty
            // cells are not read as zeros.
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

        /// <summary>
        /// Volatile, so the fit is recomputed by the native routine on each recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string current_address = "";
            int rows = 0;
            int cols = 0;
            // The fit object needs a single target address, so multi-cell formulas are rejected
            // first.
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
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_case)) return "Error: Uncertainty must boolean";
            }

            var rc = new Double[rc_len];
            // new Int32[1] holds 0, meaning no uncertainty, so rc receives the best-fit
            // parameters.
            byte result = LantarioLogisticFitP_Core(rc, rc_len, data, data_len, new Int32[1], truncMin, truncMax);
            if (result != 1)
            {
                 return Utils.GetFitCoreError();
            }

            Double[] rcSim = null;
            if (uncertainty_case)
            {
                rcSim = new Double[rc_len];
                // The uncertainty run writes into rcSim, leaving rc unchanged; if it fails, the
                // whole call returns an error.
                result = LantarioLogisticFitP_Core(rcSim, rc_len, data, data_len, new Int32[1] { 1 }, truncMin, truncMax);
                if (result != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // rcSim is null here unless the uncertainty flag was true.
            return Utils.ReturnDistributionFitObject(current_address, "LantarioLogistic", rc, rcSim , rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
