/*
 * Fits a three-parameter distribution to a range of spreadsheet data and returns a fit object tied
 * to the calling cell. Beyond the data and uncertainty flag, Evaluate reads a number n, defaulting
 * to 10, and hands it to the native routine as its Base argument. The routine runs once for
 * best-fit parameters and, when uncertainty is requested, once more into a separate array. Any
 * invalid input or native failure returns an error string.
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
    public class LantarioLognormalBFitObject : ICustomFunction
    {
        /// <summary>
        /// Unlike the other fits, this signature has a Base argument between Shift and the start
        /// values. Evaluate passes Shift as null and n as Base, leaving the rest at defaults.
        /// Success is a return value of 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLognormalBFitP_Core([In,Out] Double[] rc, Int32 rc_len, Double[] data, Int32 data_len, Int32[] uncertainty, Double cMin = 1.0E+100, Double cMax = 1.0E+100, Double[] Shift = null, Double Base = 1.0E+100, Byte[] UseStartValues = null, Double[] StartVal = null, Byte bCahingFunction = 0);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three parameters are estimated, which sizes rc and rcSim and requires at least 3 data
        /// values.
        /// </summary>
        static public int rc_len = 3;
        string functionName = "LantarioLognormalBFitObject";
        readonly ParameterInfo[] functionParameters;

        public LantarioLognormalBFitObject()
        {
            // Five arguments: data array, optional uncertainty flag, then three optional numbers,
            // the first of which Evaluate reads as n. Empty cells are not converted to zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Logical, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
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
            // The fit object is bound to one cell address, so a formula covering more or fewer
            // cells is refused.
            if (number_of_cells != 1) return "Error: Please select 1 cell";

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] data, out int data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            Double truncMin, truncMax;
            Utils.CheckTruncData(out truncMin, out truncMax);

            bool uncertainty_case = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_case)) return "Error: Uncertainty must boolean";
            }

            // Without a third argument n stays 10. A supplied value that is not a valid number
            // stops the call here.
            Double n = 10;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref n)) 
                {
                    return "Error: n is invalid";
                }
            }

            // This length check runs after the arguments are parsed, so 2 values with a bad n
            // return the n error rather than the size error.
            if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            var rc = new Double[rc_len];
            // The uncertainty array holds 0, requesting the best-fit values, and n is passed as
            // Base.
            byte result = LantarioLognormalBFitP_Core(rc, rc_len, data, data_len, new Int32[1], truncMin, truncMax,null,n);
            if (result != 1)
            {
                 return Utils.GetFitCoreError();
            }

            Double[] rcSim = null;
            if (uncertainty_case)
            {
                rcSim = new Double[rc_len];
                // The same call with uncertainty 1 fills rcSim, so rc keeps the best fit. A
                // failure returns an error even though the first fit worked.
                result = LantarioLognormalBFitP_Core(rcSim, rc_len, data, data_len, new Int32[1] { 1 }, truncMin, truncMax,null,n);
                if (result != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // rcSim is null unless uncertainty was requested.
            return Utils.ReturnDistributionFitObject(current_address, "LantarioLognormalB", rc, rcSim , rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
