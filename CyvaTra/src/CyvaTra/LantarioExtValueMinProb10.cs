/*
 * Exposes a spreadsheet function named LantarioExtValueMinProb10 through the DevExpress
 * custom-function interface and hands its work to the native LantarioExtValueMinProb10_Core
 * export. Evaluate reads the arguments in a fixed order: the x array, then a, then b, then an
 * optional Cumulative flag, then optional bounds settings. It stops at the first one that fails
 * and returns an error string naming it. Only when every argument is accepted does it make the
 * native call, which returns its double through an out parameter and a byte status. A status of 0
 * makes the message in the shared error buffer the cell result.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioExtValueMinProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExtValueMinProb10_Core(out double rc, double[] x, int x_count, double a, double b, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Static, so every instance of this class shares one buffer; the native call writes
        /// failure text into it, and Utils.ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioExtValueMinProb10";
        /// <summary>
        /// Index of the Cumulative argument: x, a and b fill indexes 0 to 2, so every argument from
        /// index 3 on is optional.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioExtValueMinProb10()
        {
            // Six slots: x (an array), a and b are required, and three optional doubles follow;
            // ConvertEmptyValueToZero false stops an empty cell from turning into 0 before the
            // coercion helpers see it.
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

            double pI_a = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pI_a))
                return "Error: a is not valid";

            double pI_b = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pI_b))
                return "Error: b is not valid";

            bool I_Cumulative = false;
            CDistrExtendedParams distrExtParams = null;
            // Example: with 3 arguments Cumulative stays false and no bounds are built; with 4,
            // only the flag at index 3 is read; with 5 or 6, bounds settings are built as well.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref I_Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1) // bounds exist
                {
                    distrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtParams.ReflectDistribBounds())
                        return distrExtParams.Error;
                }
            }

            // The native signature takes Cumulative as int[], so the flag goes in as a one-element
            // array holding 1 for true or 0 for false.
            int[] icum = new int[] { I_Cumulative ? 1 : 0 };
            byte byte_ret = 0;
            double rc_value = 0;
            if (distrExtParams == null) byte_ret = LantarioExtValueMinProb10_Core(out rc_value, pI_x, I_x_Lenth, pI_a, pI_b, icum, null, null, null, null, error_buffer);
            else
            {
                byte_ret = LantarioExtValueMinProb10_Core(out rc_value, pI_x, I_x_Lenth, pI_a, pI_b, icum, distrExtParams.pBoundsMode, distrExtParams.pMin, distrExtParams.pMax, distrExtParams.UseShiftValue ? distrExtParams.pShift : null, error_buffer);
                distrExtParams = null;
            }
            // Status 0 means the native call failed, so the error text is returned in place of
            // rc_value.
            if (byte_ret == 0) return Utils.ReturnErrorStr(ref error_buffer);
            // A result equal to Utils.EVALUATE_RET_ZERO_PROB is replaced by Utils.szero instead of
            // being returned as a plain number.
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
