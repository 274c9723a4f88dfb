/*
 * Registers LantarioGammaAltProb10, a spreadsheet function whose required inputs are an x array
 * and three value/probability pairs, and whose result comes from the native
 * LantarioGammaAltProb10_Core export. Evaluate coerces each of the six numbers in turn, and the
 * first one that fails ends the call with an error string naming it. After the required arguments
 * it may read a Cumulative flag and then bounds settings built by CDistrExtendedParams. The native
 * call returns a byte status and writes its double through an out parameter. A zero status returns
 * the message from the class-wide error buffer instead.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioGammaAltProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The pairs are passed as separate doubles in the order value1, probability1, value2,
        /// probability2, value3, probability3, and the optional arrays follow them.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGammaAltProb10_Core(out double rc, double[] x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Static and shared by every instance; it holds the native failure message that
        /// Utils.ReturnErrorStr reads back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioGammaAltProb10";
        /// <summary>
        /// Seven because x plus six pair values fill indexes 0 to 6, putting Cumulative at index 7.
        /// </summary>
        public static int BaseParametersCount = 7;

        public LantarioGammaAltProb10()
        {
            // Ten slots: the x array, six required doubles for the three pairs, then three
            // optional doubles.
            functionParameters = new[] {new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false },
                                       new ParameterInfo(ParameterType.Double, 0) { ConvertEmptyValueToZero = false },
                                       new ParameterInfo(ParameterType.Double, 0) { ConvertEmptyValueToZero = false },
                                       new ParameterInfo(ParameterType.Double, 0) { ConvertEmptyValueToZero = false },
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
            // Fails when the first argument cannot become a one-dimensional double array; on
            // success the length becomes x_count.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pI_x, out I_x_Lenth))
                return "Error: x is not valid";

            double pI_value1 = 0;
            // Each pair member is checked separately, so the error message names the exact
            // argument that failed, such as probability2.
            if (!Utils.coerce_to_double(parameters[1], ref pI_value1))
                return "Error: value1 is not valid";

            double pI_probability1 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pI_probability1))
                return "Error: probability1 is not valid";

            double pI_value2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pI_value2))
                return "Error: value2 is not valid";

            double pI_probability2 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref pI_probability2))
                return "Error: probability2 is not valid";

            double pI_value3 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref pI_value3))
                return "Error: value3 is not valid";

            double pI_probability3 = 0;
            if (!Utils.coerce_to_double(parameters[6], ref pI_probability3))
                return "Error: probability3 is not valid";

            bool I_Cumulative = false;
            CDistrExtendedParams distrExtParams = null;
            // Example: 8 arguments read only Cumulative at index 7; 9 or 10 also build bounds
            // settings starting at index 7.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref I_Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1) // bounds exist
                {
                    // Built from the full argument list at offset BaseParametersCount; if
                    // ReflectDistribBounds fails, its Error text is returned and no native call
                    // happens.
                    distrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtParams.ReflectDistribBounds())
                        return distrExtParams.Error;
                }
            }

            // Passed as a one-element int array: 1 if Cumulative is true, otherwise 0, including
            // when the argument is absent.
            int[] icum = new int[] { I_Cumulative ? 1 : 0 };
            byte byte_ret = 0;
            double rc_value = 0;
            if (distrExtParams == null) byte_ret = LantarioGammaAltProb10_Core(out rc_value, pI_x, I_x_Lenth, pI_value1, pI_probability1, pI_value2, pI_probability2, pI_value3, pI_probability3, icum, null, null, null, null, error_buffer);
            else
            {
                // Bounds mode, min and max come from distrExtParams, and the shift is sent only
                // when UseShiftValue is set.
                byte_ret = LantarioGammaAltProb10_Core(out rc_value, pI_x, I_x_Lenth, pI_value1, pI_probability1, pI_value2, pI_probability2, pI_value3, pI_probability3, icum, distrExtParams.pBoundsMode, distrExtParams.pMin, distrExtParams.pMax, distrExtParams.UseShiftValue ? distrExtParams.pShift : null, error_buffer);
                distrExtParams = null;
            }
            // A zero status means failure, so the buffered text is returned instead of the number.
            if (byte_ret == 0) return Utils.ReturnErrorStr(ref error_buffer);
            // The Utils.EVALUATE_RET_ZERO_PROB result is replaced by Utils.szero; every other
            // result is returned unchanged as a double.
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
