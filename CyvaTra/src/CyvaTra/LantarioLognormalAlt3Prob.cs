/*
 * Provides a spreadsheet function that takes x, Mean, High and p, plus an optional Cumulative flag
 * and bound settings, and computes its value in a native routine. Evaluate converts each argument
 * in order and returns an "Error: ..." string at the first failure. CDistrExtendedParams is built
 * only when arguments go past Cumulative, and its arrays decide which native call form is used. A
 * zero native return is reported through the static error buffer; otherwise the double in rc is
 * returned.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLognormalAlt3Prob : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        public LantarioLognormalAlt3Prob()
        {
            // Seven slots: the array x, three required numbers (Mean, High, p), then three
            // optional values; blank cells are not converted to 0.
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
			{ ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        #region Base Members

        /// <summary>
        /// Argument order Mean, High, p must match the native signature; a zero return signals
        /// failure with text in error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        unsafe static public extern byte LantarioLognormalAlt3Prob_Core(out double rc, double[] x, int x_count,
                                            double Mean,
                                            double High,
                                            double p,
                                            int[] pCumulative = null,
                                            int[] pBoundsMode = null,
                                            double[] pMin = null,
                                            double[] pMax = null,
                                            double[] pShiftValue = null,
                                            byte[] error_bufer = null
                                        );

        /// <summary>
        /// Shared by all instances and calls of this class and passed to each native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

         /// <summary>
         /// x, Mean, High and p; parameters[4] is Cumulative when supplied.
         /// </summary>
         public static int BaseParametersCount = 4;

        #endregion
      // =========================================================================================
    
        #region IFunction Members
        string functionName = "LantarioLognormalAlt3Prob";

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
            get { return false; }
        }

        /// <summary>
        /// Example: four arguments use Cumulative = false; five read Cumulative; six or seven also
        /// build dp from the extended slots.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dp = null;
            // x_count goes to the native call next to the array so the native side knows its
            // length.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double Mean = 0;
            if (!Utils.coerce_to_double(parameters[1], ref Mean)) return "Error: Mean is not valid";
            double High = 0;
            if (!Utils.coerce_to_double(parameters[2], ref High)) return "Error: XHigh is not valid";
            double p = 0;
            if (!Utils.coerce_to_double(parameters[3], ref p)) return "Error: p is not valid";
            bool Cumulative = false;
            // With exactly four arguments no optional slot is read.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Offset passed is 4 + 0, the Cumulative index; a failed ReflectDistribBounds
                    // returns dp.Error directly.
                    dp = new CDistrExtendedParams(parameters, BaseParametersCount + 0, false);
                    if (!dp.ReflectDistribBounds()) return dp.Error;
                }
            }
            // =========================================
            //       call worker function
            // =========================================

            int[] pCumulative = new[] { Cumulative ? 1 : 0 };
            byte valid_arg = 0;
            double rc = 0;
            if (dp == null)
            {
                // No extended arguments, so every bound pointer is null.
                valid_arg = LantarioLognormalAlt3Prob_Core(out rc, x, x_count, Mean, High, p, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // Bounds come from dp; the shift is forwarded only when dp.UseShiftValue is true.
                valid_arg = LantarioLognormalAlt3Prob_Core(out rc, x, x_count, Mean, High, p, pCumulative, dp.pBoundsMode, dp.pMin, dp.pMax, dp.UseShiftValue ? dp.pShift : null, error_buffer);
                dp = null;
            }
            // Zero means the native routine rejected the inputs, so rc is ignored and the buffer
            // text is returned.
            if (valid_arg == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return rc;
        }

        /// <summary>
        /// Returns functionName regardless of culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
