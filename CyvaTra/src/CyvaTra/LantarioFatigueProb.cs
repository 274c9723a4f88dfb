/*
 * Evaluates a native routine from a spreadsheet cell for a range of x values with alpha, beta and
 * gamma. Evaluate converts the required arguments in order, reads the optional cumulative flag
 * next, and builds CDistrExtendedParams only when arguments follow that flag. It then calls
 * LantarioFatigueProb_Core with bounds and shift pointers that are either null or taken from that
 * object. A zero result byte from the native call turns into the text read back from the shared
 * error_buffer; otherwise the value in rc is returned.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioFatigueProb. Argument order is x (a range or array), alpha,
    /// beta, gamma, then up to three optional values: the cumulative flag first, then the values
    /// read by CDistrExtendedParams. Every input or native failure is returned as an "Error: ..."
    /// text instead of being thrown, so the cell shows the message.
    /// </summary>
    public class LantarioFatigueProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        // Native method DLL import
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioFatigueProb_Core(out double rc, double[] x, int x_count, double alpha, double beta, double gamma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        // Constructor
        private string functionName = "LantarioFatigueProb";
        /// <summary>
        /// One buffer per class, shared by all instances. Each native call may write into it, and
        /// it is read only after a call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three parameters follow x, so index 4 is the cumulative flag. With 5 arguments only the
        /// flag is read; with 6 or 7 the bounds object is also built.
        /// </summary>
        public static int BaseParametersCount = 4;
        public LantarioFatigueProb()
        {
            // Get parameter info
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        // Function name
        public string Name { get { return functionName; } }

        #region IFunction

        // Get parameters info
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        // Get result type
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        // Get if volatile
        bool IFunction.Volatile { get { return false; } }

        // Evaluate
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams DistrParams = null;
            {
                double[] x_values;
                int num_x;
                    if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_values, out num_x)) return "Error: x is not valid";

                double alpha = 0;
                if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";
                double beta = 0;
                if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";
                double gamma = 0;
                // Arguments are checked in order and the first bad one names the message, so a
                // text alpha reports alpha even if gamma is bad as well.
                if (!Utils.coerce_to_double(parameters[3], ref gamma)) return "Error: gamma is not valid";



                bool cumulative_flag = false;
                // parameters.Count counts only supplied arguments, so with exactly 4 the flag
                // stays false and every bounds and shift pointer is null.
                if (parameters.Count > BaseParametersCount) // Optionals exists
                {
                    if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative_flag)) return "Error: Cumulative is not valid";
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        DistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        // When the bounds cannot be applied, the message prepared by
                        // CDistrExtendedParams becomes the cell value and the native routine is
                        // not called.
                        if (!DistrParams.ReflectDistribBounds()) return DistrParams.Error;
                    }
                }

                // 1 for cumulative and 0 otherwise, in a one-element array as the native signature
                // expects.
                int[] iarg_cumulativ = new int[1] { cumulative_flag ? 1 : 0 };
                byte cresult = 0;
                double rc = 0;
                if (DistrParams == null)
                {
                    cresult = LantarioFatigueProb_Core(out rc, x_values, num_x, alpha, beta, gamma, iarg_cumulativ, null, null, null, null, error_buffer);
                }
                else
                {
                    cresult = LantarioFatigueProb_Core(out rc, x_values, num_x,  alpha, beta, gamma, iarg_cumulativ, DistrParams.pBoundsMode, DistrParams.pMin, DistrParams.pMax, DistrParams.UseShiftValue ? DistrParams.pShift : null, error_buffer);
                    DistrParams = null;
                }
                // Zero means the native call failed, and Utils.ReturnErrorStr builds the returned
                // text from error_buffer; any other byte returns rc.
                if (cresult == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else return rc;
            }
        }

        // Localize
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion // IFunction
    }
}
