/*
 * Provides a spreadsheet custom function for a distribution given by two value/probability pairs
 * and a minimum, and evaluates it through one native routine. Evaluate reads x as a
 * one-dimensional numeric array, then coerces value1, probability1, value2, probability2 and
 * minimum to doubles in that order. The first invalid argument returns error text that names it.
 * The optional Cumulative flag and any extended bounds and shift settings come after these
 * arguments. The native call returns a status byte, and either rc or the message in the static
 * shared error buffer becomes the cell value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    public class LantarioLogLogisticAltProb10 : ICustomFunction
    {
        /// <summary>
        /// Nine slots: x, the two pairs, minimum, Cumulative, and two extended slots. Their
        /// positions match the indices Evaluate reads.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The status byte is zero on failure. The minimum is passed after the two pairs. The
        /// trailing arrays are optional and are passed as null when no custom bounds apply.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogLogisticAltProb10_Core(out double rc, double[] x, int x_count, double value1, double probability1, double value2, double probability2, double minimum,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioLogLogisticAltProb10";

        /// <summary>
        /// One buffer for all instances of this class, filled by the native routine and decoded by
        /// Utils.ReturnErrorStr.
        /// </summary>
        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Six required arguments. Index 6 therefore holds Cumulative, and anything past it feeds
        /// the extended settings.
        /// </summary>
        public static int BaseParametersCount = 6;

        public LantarioLogLogisticAltProb10() {
            // Slot 0 is an array so that a range of x values can be passed; every other slot takes
            // a single value.
            this.functionParameters = new ParameterInfo[] 
            {
                // Inherent paramters
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // value1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // probability1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // value2
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // probability2
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // minimum

                // Extended distribution parameters
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}, // Cumulative
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
            };
        }

        #region ICustomFunction members
        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;

        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            // extended distribution params
            CDistrExtendedParams ex_params = null;

            // main parameters
            // X collection
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";
            // Required values are checked in slot order, and each failure returns at once, so
            // later arguments are not examined.
            double value1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref value1))
                return "Error: value1 is not valid";
            double probability1 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref probability1))
                return "Error: probability1 is not valid";
            double value2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref value2))
                return "Error: value2 is not valid";
            double probability2 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref probability2))
                return "Error: probability2 is not valid";
            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[5], ref minimum))
                return "Error: minimum is not valid";
    
            // extended arguments
            bool bCumulative = false;
            // Example: with 7 arguments only Cumulative is read; with 8 or 9 the extended settings
            // are also built from index 6.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";
        
                // Initializing extended params
                if (parameters.Count > BaseParametersCount + 1) {                    
                    // ReflectDistribBounds validates the settings; on failure its Error string is
                    // returned and the native routine is skipped.
                    ex_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);    
                    if (!ex_params.ReflectDistribBounds())
                        return ex_params.Error;
                }
                
            }
            
            // Convert probability flag form bool to int
            int[] iCumulative = {bCumulative ? 1 : 0};

            // Evaluating the function
            byte res = 0;
            double rc = 0;

            // using default bounds
            if (ex_params == null) {
                // This call passes null for the bounds mode, min, max and shift arrays.
                res = LantarioLogLogisticAltProb10_Core(out rc, x, x_count, value1, probability1, value2, probability2, minimum, iCumulative, null, null, null, null, error_buffer);
            } else {            
                // using custom bounds
                res = LantarioLogLogisticAltProb10_Core(out rc, x, x_count, value1, probability1, value2, probability2, minimum, iCumulative,
                    ex_params.pBoundsMode, ex_params.pMin, ex_params.pMax, ex_params.UseShiftValue ? ex_params.pShift : null, error_buffer);
                ex_params = null;
            }
            
            
            
            // Zero means the native routine failed, and the buffered message is returned as text.
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // The zero-probability marker is returned as Utils.szero; any other rc is returned as
            // a double.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return rc;
        }

        string IFunction.GetName(CultureInfo culture) => functionName;

        #endregion
    }
}
