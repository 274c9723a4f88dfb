/*
 * Registers LantarioFProb10 as a non-volatile spreadsheet function whose result comes from the
 * native LantarioFProb10_Core export. Evaluate turns the first argument into a one-dimensional
 * double array with its length, then coerces nu1 and nu2 to doubles. After that it reads an
 * optional Cumulative flag and, if more arguments follow, builds bounds settings from them. Each
 * step that fails returns an error string at once, so the native code is called only with inputs
 * that passed every check. Its byte status decides whether the cell shows the computed double or
 * the text left in the shared error buffer.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioFProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The native export returns a byte status, and its result arrives through rc; the optional
        /// trailing arrays are passed as null when Evaluate has no bounds to send.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioFProb10_Core(out double rc, double[] x, int x_count, double nu1, double nu2, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioFProb10";
        /// <summary>
        /// Cumulative sits at this index, right after x, nu1 and nu2.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioFProb10()
        {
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

        /// <summary>
        /// Non-volatile: the spreadsheet recalculates the cell only when one of its inputs changes.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double[] pI_x;
            int I_x_Lenth;
            // Yields both the array and its length, and the length is passed to the native call as
            // x_count.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pI_x, out I_x_Lenth))
                return "Error: x is not valid";

            double pI_nu1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pI_nu1))
                return "Error: nu1 is not valid";

            double pI_nu2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pI_nu2))
                return "Error: nu2 is not valid";

            bool I_Cumulative = false;
            CDistrExtendedParams distrExtParams = null;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref I_Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1) // bounds exist
                {
                    // CDistrExtendedParams reads the trailing arguments from offset
                    // BaseParametersCount; if ReflectDistribBounds fails, its Error text becomes
                    // the cell result.
                    distrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtParams.ReflectDistribBounds())
                        return distrExtParams.Error;
                }
            }

            // No Cumulative argument leaves the flag false, so the array then holds 0.
            int[] icum = new int[] { I_Cumulative ? 1 : 0 };
            byte byte_ret = 0;
            double rc_value = 0;
            if (distrExtParams == null) byte_ret = LantarioFProb10_Core(out rc_value, pI_x, I_x_Lenth, pI_nu1, pI_nu2, icum, null, null, null, null, error_buffer);
            else
            {
                // The shift array is sent only when UseShiftValue is set; otherwise null takes its
                // place.
                byte_ret = LantarioFProb10_Core(out rc_value, pI_x, I_x_Lenth, pI_nu1, pI_nu2, icum, distrExtParams.pBoundsMode, distrExtParams.pMin, distrExtParams.pMax, distrExtParams.UseShiftValue ? distrExtParams.pShift : null, error_buffer);
                distrExtParams = null;
            }
            if (byte_ret == 0) return Utils.ReturnErrorStr(ref error_buffer);
            if (rc_value == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
            return rc_value;
        }


        /// <summary>
        /// Ignores the culture, so the function has the same name in every locale.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
