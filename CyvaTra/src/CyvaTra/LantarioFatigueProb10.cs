/*
 * Adds LantarioFatigueProb10 as a DevExpress spreadsheet function taking an x array, three
 * required numbers (alpha, beta and gamma) and up to three optional arguments. Evaluate validates
 * these in order, returning an error string at the first failure. It then calls the native
 * LantarioFatigueProb10_Core export, passing bounds arrays only if the caller supplied arguments
 * past Cumulative. The native byte status chooses between the error text in the class-wide buffer
 * and the returned double. A special result value is mapped to Utils.szero.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioFatigueProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Signature with three shape doubles before the optional arrays; Cumulative, bounds mode,
        /// min, max and shift are each passed as arrays, and any of them can be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioFatigueProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta, double gamma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// One buffer shared by all instances of this class; the native call fills it on failure
        /// and Utils.ReturnErrorStr turns it into the returned string.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioFatigueProb10";
        /// <summary>
        /// Four here because the three shape parameters follow x, so Cumulative sits at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;

        public LantarioFatigueProb10()
        {
            // Seven slots: the x array and three required doubles, then three optional doubles for
            // Cumulative and the bounds settings.
            functionParameters = new[] {new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false },
                                       new ParameterInfo(ParameterType.Double, 0) { ConvertEmptyValueToZero = false },
                                       new ParameterInfo(ParameterType.Double, 0) { ConvertEmptyValueToZero = false },
                                       new ParameterInfo(ParameterType.Double, 0) { ConvertEmptyValueToZero = false },
                                       new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                       new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                       new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        #region ICustomFunction Members

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double[] pI_x;
            int I_x_Lenth;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pI_x, out I_x_Lenth))
                return "Error: x is not valid";

            double pI_alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pI_alpha))
                return "Error: alpha is not valid";

            double pI_beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pI_beta))
                return "Error: beta is not valid";

            double pI_gamma = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pI_gamma))
                return "Error: gamma is not valid";

            bool I_Cumulative = false;
            CDistrExtendedParams distrExtParams = null;
            // Example: 5 arguments read only Cumulative from index 4; 6 or 7 also build bounds
            // settings from index 4 onward.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref I_Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1) // bounds exist
                {
                    // The extended settings start at the same offset as Cumulative, and a failed
                    // ReflectDistribBounds returns its own Error text.
                    distrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtParams.ReflectDistribBounds())
                        return distrExtParams.Error;
                }
            }

            int[] icum = new int[] { I_Cumulative ? 1 : 0 };
            byte byte_ret = 0;
            double rc_value = 0;
            // With no bounds arguments, the four bounds-related arrays all go in as null.
            if (distrExtParams == null) byte_ret = LantarioFatigueProb10_Core(out rc_value, pI_x, I_x_Lenth, pI_alpha, pI_beta, pI_gamma, icum, null, null, null, null, error_buffer);
            else
            {
                byte_ret = LantarioFatigueProb10_Core(out rc_value, pI_x, I_x_Lenth, pI_alpha, pI_beta, pI_gamma, icum, distrExtParams.pBoundsMode, distrExtParams.pMin, distrExtParams.pMax, distrExtParams.UseShiftValue ? distrExtParams.pShift : null, error_buffer);
                distrExtParams = null;
            }
            // A zero status marks failure, so the native message is returned and rc_value is
            // ignored.
            if (byte_ret == 0) return Utils.ReturnErrorStr(ref error_buffer);
            // The Utils.EVALUATE_RET_ZERO_PROB sentinel is shown as Utils.szero, while any other
            // value is returned as a double.
            if (rc_value == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
            return rc_value;
        }


        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
