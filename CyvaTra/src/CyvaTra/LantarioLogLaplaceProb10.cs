/*
 * Provides a spreadsheet custom function that validates cell arguments and passes them to one
 * native routine for a four-argument distribution. Evaluate reads x as a one-dimensional numeric
 * array and converts alpha, beta and delta to doubles, stopping at the first argument that fails
 * and returning error text that names it. It then reads an optional Cumulative flag and, when more
 * arguments follow, builds bounds and shift settings. The native call writes its number into rc
 * and any message into the shared static error buffer, and Evaluate turns these into a cell value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    public class LantarioLogLaplaceProb10 : ICustomFunction
    {
        /// <summary>
        /// Argument slots in the order Evaluate reads them by index: x at 0, the three required
        /// values at 1 to 3, then the optional Cumulative flag and two extended slots.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The native routine returns zero on failure and non-zero on success; on success it puts
        /// the result in rc. Null optional arrays are passed when no custom bounds were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogLaplaceProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta, double delta,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioLogLaplaceProb10";

        /// <summary>
        /// Static, so every instance and every evaluation shares one buffer; the native call writes
        /// its error text here and Utils.ReturnErrorStr reads it back.
        /// </summary>
        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of required arguments, which is also the index of the Cumulative slot: with 4
        /// required arguments, Cumulative sits at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;

        public LantarioLogLaplaceProb10() {
            // ConvertEmptyValueToZero is false on every slot, so a blank cell reaches the
            // validators as empty instead of being read as zero.
            this.functionParameters = new ParameterInfo[] 
            {
                // Inherent paramters
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // alpha
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // beta
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // delta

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
            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";
            double delta = 0;
            if (!Utils.coerce_to_double(parameters[3], ref delta))
                return "Error: delta is not valid";
    
            // extended arguments
            bool bCumulative = false;
            // With 5 arguments only Cumulative is read; with 6 or 7 the extended bounds are built
            // from index 4 onward.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";
        
                // Initializing extended params
                if (parameters.Count > BaseParametersCount + 1) {                    
                    // Extended settings start from the Cumulative index; if ReflectDistribBounds
                    // fails, its Error text is returned and the native routine is not called.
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
                res = LantarioLogLaplaceProb10_Core(out rc, x, x_count, alpha, beta, delta, iCumulative, null, null, null, null, error_buffer);
            } else {            
                // using custom bounds
                res = LantarioLogLaplaceProb10_Core(out rc, x, x_count, alpha, beta, delta, iCumulative,
                    ex_params.pBoundsMode, ex_params.pMin, ex_params.pMax, ex_params.UseShiftValue ? ex_params.pShift : null, error_buffer);
                ex_params = null;
            }
            
            
            
            // A zero status ends evaluation with the text the native routine left in error_buffer,
            // and rc is ignored.
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // A result equal to the zero-probability marker is returned as Utils.szero instead of
            // the raw number.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return rc;
        }

        string IFunction.GetName(CultureInfo culture) => functionName;

        #endregion
    }
}
