/*
 * Spreadsheet function that fits a two-parameter distribution to one data range by calling a
 * native fitting routine and wrapping the result in a fit object for the calling cell. Evaluate
 * validates the output cell count, the data array and its length, then reads truncation bounds and
 * the optional uncertainty flag. It runs the best-fit call and, if requested, a second uncertainty
 * call into its own array. Any failure returns an error string.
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
    public class LantarioLognormalEFitObject : ICustomFunction
    {
        /// <summary>
        /// Fills rc with rc_len fitted values and returns 1 on success, and Evaluate treats
        /// anything else as failure. Parameters after cMax keep their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLognormalEFitP_Core([In,Out] Double[] rc, Int32 rc_len, Double[] data, Int32 data_len, Int32[] uncertainty, Double cMin = 1.0E+100, Double cMax = 1.0E+100, Double[] Shift = null, Byte[] UseStartValues = null, Double[] StartVal = null, Byte bCahingFunction = 0);
        
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two fitted parameters: this sizes the result arrays and is the minimum data length, so a
        /// single value is refused.
        /// </summary>
        static public int rc_len = 2;
        string functionName = "LantarioLognormalEFitObject";
        readonly ParameterInfo[] functionParameters;

        public LantarioLognormalEFitObject()
        {
            // The data array comes first, then an optional uncertainty flag and two optional
            // numbers; empty values are not made zero.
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
            int number_of_cells = Utils.GetOutputCellsCount(out current_address, out rows, out cols, ref context);
            // Exactly one output cell is required, since the fit object is registered under that
            // single address.
            if (number_of_cells != 1) return "Error: Please select 1 cell";

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] data, out int data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            Double truncMin, truncMax;
            Utils.CheckTruncData(out truncMin, out truncMax);

            bool uncertainty_case = false;
            // The flag is parsed only when given; otherwise only the best-fit call is made.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_case)) return "Error: Uncertainty must boolean";
            }

            var rc = new Double[rc_len];
            // The new one-element array holds 0, selecting the best-fit parameters within the
            // truncation bounds.
            byte result = LantarioLognormalEFitP_Core(rc, rc_len, data, data_len, new Int32[1], truncMin, truncMax);
            if (result != 1)
            {
                 return Utils.GetFitCoreError();
            }

            Double[] rcSim = null;
            if (uncertainty_case)
            {
                rcSim = new Double[rc_len];
                // Uncertainty 1 writes into rcSim, keeping rc intact; a failure here also discards
                // the best fit.
                result = LantarioLognormalEFitP_Core(rcSim, rc_len, data, data_len, new Int32[1] { 1 }, truncMin, truncMax);
                if (result != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // When uncertainty is off, rcSim is passed as null alongside the best-fit values and
            // the data.
            return Utils.ReturnDistributionFitObject(current_address, "LantarioLognormalE", rc, rcSim , rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
