/*
 * Provides a spreadsheet custom function for a two-argument distribution and evaluates it through
 * one native routine. Evaluate reads x as a one-dimensional numeric array and coerces alpha and
 * beta to doubles, returning error text for the first one that fails. It then reads an optional
 * Cumulative flag and, when further arguments are present, bounds and shift settings. It calls the
 * native core and returns rc, Utils.szero, or the text from the static error buffer shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    public class LantarioLogLogisticProb10 : ICustomFunction
    {
        /// <summary>
        /// Six slots: x at 0, alpha and beta at 1 and 2, Cumulative at 3, and two unnamed extended
        /// slots at 4 and 5.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The routine returns zero when it fails and writes a message into error_bufer; on success
        /// the value is in rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogLogisticProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioLogLogisticProb10";

        /// <summary>
        /// Static and shared by every instance and every call; the text in it is read only after a
        /// zero status.
        /// </summary>
        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three required arguments, so Cumulative is at index 3.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioLogLogisticProb10() {
            // Empty cells are kept empty rather than converted to zero, so a blank alpha or beta
            // is reported as not valid by the coercion helper.
            this.functionParameters = new ParameterInfo[] 
            {
                // Inherent paramters
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // alpha
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // beta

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
    
            // extended arguments
            bool bCumulative = false;
            // Example: 4 arguments set only the Cumulative flag, and 5 or 6 arguments also create
            // the extended settings from index 3.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";
        
                // Initializing extended params
                if (parameters.Count > BaseParametersCount + 1) {                    
                    // A failed ReflectDistribBounds returns its own Error text, so invalid bounds
                    // never reach the native routine.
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
                // Default-bounds call: every optional array except the flag and the error buffer
                // is null.
                res = LantarioLogLogisticProb10_Core(out rc, x, x_count, alpha, beta, iCumulative, null, null, null, null, error_buffer);
            } else {            
                // using custom bounds
                res = LantarioLogLogisticProb10_Core(out rc, x, x_count, alpha, beta, iCumulative,
                    ex_params.pBoundsMode, ex_params.pMin, ex_params.pMax, ex_params.UseShiftValue ? ex_params.pShift : null, error_buffer);
                ex_params = null;
            }
            
            
            
            // A zero status returns the buffered error message as the cell value.
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // rc equal to the zero-probability marker is returned as Utils.szero instead of the
            // number.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return rc;
        }

        string IFunction.GetName(CultureInfo culture) => functionName;

        #endregion
    }
}
