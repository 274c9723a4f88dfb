/*
 * Provides a spreadsheet custom function for a distribution described by three value/probability
 * pairs, and evaluates it through one native routine. Evaluate reads x as a one-dimensional
 * numeric array and then converts value1, probability1, value2, probability2, value3 and
 * probability3 in that order. The first argument that fails ends evaluation with error text that
 * names it. An optional Cumulative flag and, when more arguments follow, bounds and shift settings
 * are read after the six pairs. The native call fills rc, or on failure leaves a message in the
 * static error buffer that every instance shares. Evaluate turns either one into the cell value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    public class LantarioLogLogisticAlt6Prob10 : ICustomFunction
    {
        /// <summary>
        /// Ten slots in the order Evaluate reads them: x at 0, the six pair values at 1 to 6,
        /// Cumulative at 7, and two unnamed extended slots at 8 and 9.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// A non-zero return means success and the result is in rc. The six pair values are passed
        /// as separate doubles in pair order. The shift array is sent only when the extended
        /// settings ask for it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogLogisticAlt6Prob10_Core(out double rc, double[] x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioLogLogisticAlt6Prob10";

        /// <summary>
        /// Shared by every instance of this class; the native routine writes error text here, and
        /// the text is read back only when the routine returns zero.
        /// </summary>
        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Seven required arguments, so index 7 is where the optional Cumulative flag is read.
        /// </summary>
        public static int BaseParametersCount = 7;

        public LantarioLogLogisticAlt6Prob10() {
            // Blank cells are not turned into zero, so an empty required value fails coercion and
            // is not treated as 0.
            this.functionParameters = new ParameterInfo[] 
            {
                // Inherent paramters
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // value1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // probability1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // value2
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // probability2
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // value3
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // probability3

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
            // Each required value is coerced in turn. The checks are ordered, so with both value1
            // and probability2 invalid, only the value1 message is returned.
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
            double value3 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref value3))
                return "Error: value3 is not valid";
            double probability3 = 0;
            if (!Utils.coerce_to_double(parameters[6], ref probability3))
                return "Error: probability3 is not valid";
    
            // extended arguments
            bool bCumulative = false;
            // Example: 8 arguments read only Cumulative, while 9 or 10 arguments also build the
            // bounds settings starting at index 7.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";
        
                // Initializing extended params
                if (parameters.Count > BaseParametersCount + 1) {                    
                    // If the bounds settings are rejected, their own Error text becomes the cell
                    // value before any native call is made.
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
                // Without extended settings, the bounds, min, max and shift arrays all go as null.
                res = LantarioLogLogisticAlt6Prob10_Core(out rc, x, x_count, value1, probability1, value2, probability2, value3, probability3, iCumulative, null, null, null, null, error_buffer);
            } else {            
                // using custom bounds
                res = LantarioLogLogisticAlt6Prob10_Core(out rc, x, x_count, value1, probability1, value2, probability2, value3, probability3, iCumulative,
                    ex_params.pBoundsMode, ex_params.pMin, ex_params.pMax, ex_params.UseShiftValue ? ex_params.pShift : null, error_buffer);
                ex_params = null;
            }
            
            
            
            // A zero status returns the buffered error text; rc is not used in that case.
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // The zero-probability marker value is mapped to Utils.szero, and any other result is
            // returned as a number.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return rc;
        }

        string IFunction.GetName(CultureInfo culture) => functionName;

        #endregion
    }
}
