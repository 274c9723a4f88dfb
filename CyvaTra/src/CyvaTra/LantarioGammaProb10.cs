/*
 * Provides the LantarioGammaProb10 spreadsheet function, which takes an x array, alpha, beta and
 * up to three optional arguments, and gets its value from the native LantarioGammaProb10_Core
 * export. Evaluate checks x, alpha and beta in order and returns an error string at the first
 * invalid one. It then reads an optional Cumulative flag and, when there are more arguments,
 * bounds settings. The native status byte decides whether the cell shows the shared buffer's error
 * text or the computed double.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioGammaProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGammaProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Static, so all instances of this class write to and read from the same buffer when the
        /// native call fails.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioGammaProb10";
        /// <summary>
        /// Index of Cumulative after x, alpha and beta; any argument at this index or later is
        /// optional.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioGammaProb10()
        {
            // Three required and three optional slots; with ConvertEmptyValueToZero false, empty
            // cells are not passed on as 0.
            functionParameters = new[] {new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false },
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

            bool I_Cumulative = false;
            CDistrExtendedParams distrExtParams = null;
            // Example: 4 arguments set only Cumulative from index 3; 5 or 6 also create bounds
            // settings.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref I_Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1) // bounds exist
                {
                    // A ReflectDistribBounds failure returns distrExtParams.Error as the result
                    // before the native call.
                    distrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtParams.ReflectDistribBounds())
                        return distrExtParams.Error;
                }
            }

            // The native side takes Cumulative as an int array, so true becomes 1 and false or
            // missing becomes 0.
            int[] icum = new int[] { I_Cumulative ? 1 : 0 };
            byte byte_ret = 0;
            double rc_value = 0;
            // With no bounds arguments, null goes in for bounds mode, min, max and shift.
            if (distrExtParams == null) byte_ret = LantarioGammaProb10_Core(out rc_value, pI_x, I_x_Lenth, pI_alpha, pI_beta, icum, null, null, null, null, error_buffer);
            else
            {
                byte_ret = LantarioGammaProb10_Core(out rc_value, pI_x, I_x_Lenth, pI_alpha, pI_beta, icum, distrExtParams.pBoundsMode, distrExtParams.pMin, distrExtParams.pMax, distrExtParams.UseShiftValue ? distrExtParams.pShift : null, error_buffer);
                distrExtParams = null;
            }
            // On a zero status, the error text replaces the numeric result.
            if (byte_ret == 0) return Utils.ReturnErrorStr(ref error_buffer);
            // Utils.EVALUATE_RET_ZERO_PROB is shown as Utils.szero rather than as a number.
            if (rc_value == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
            return rc_value;
        }


        /// <summary>
        /// Culture is ignored, so the same name is returned for every locale.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
