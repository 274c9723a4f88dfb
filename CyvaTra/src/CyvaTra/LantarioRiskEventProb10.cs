/*
 * Registers a spreadsheet function that checks an x array, a probability, a distribution
 * expression and an optional cumulative flag, then evaluates them through the native
 * LantarioRiskEventProb10_LIBCore routine. The argument checks run in order and stop at the first
 * failure with a text error, so the native call happens only once all inputs convert. After the
 * call, the status and the value are checked in turn. A failure status returns the text held in
 * the static error_buffer, the Utils.EVALUATE_RET_ZERO_PROB marker returns Utils.szero, and any
 * other value is returned as a number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using NLog;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Same arguments and checks as LantarioRiskEventProb but calls a different core entry and maps
    /// a special zero-probability value to its own cell result.
    /// </summary>
    public class LantarioRiskEventProb10 : ICustomFunction
    {
        /// <summary>
        /// One buffer per class, shared by all instances of this class and separate from the one in
        /// LantarioRiskEventProb.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Same signature as LantarioRiskEventProb_LIBCore; when it returns 0, Evaluate ignores rc
        /// and reports the text in the error buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioRiskEventProb10_LIBCore(out Double rc,
                                                              Double[] x, Int32 x_count,
                                                              Double Probability,
                                                              String lpstrDistr,
                                                              Int32[] pCumulative = null,
                                                              Byte[] error_bufer = null);

        /// <summary>
        /// x, Probability and Distribution are required; the argument at this index is Cumulative,
        /// and later ones feed CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioRiskEventProb10()
        {
            // x is declared as an Array and the other five as References; only the first three are
            // required, and blanks are not converted to 0.
            functionParameters = new ParameterInfo[]{ new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
                                                    };
        }
        private string functionName = "LantarioRiskEventProb10";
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
            get { return ParameterType.Reference; }
        }

        Boolean IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ExtParams = null;
            Double[] pxValue;
            Int32 vLength;

            // On failure this returns the x error before Probability is read; otherwise pxValue
            // and vLength go straight to the core as x and x_count.
            bool bresult = CDigitsArray.InitSingleDimArray(parameters[0], out pxValue, out vLength);
            if (!bresult)
                return "Error: x is not valid";

            Double prob = 0;
            if (!Utils.coerce_to_double(parameters[1], ref prob))
                return "Error: Probability is not valid";

            string strDistr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[2], out strDistr))
                return "Error: Distribution is not valid";

            Boolean cumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                // Reached only when a fourth argument is supplied; if that argument cannot be read
                // as a boolean, the call ends here.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Needs at least five arguments; if ReflectDistribBounds rejects them, its
                    // Error text becomes the cell result and the core is never called.
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!(ExtParams.ReflectDistribBounds()))
                        return ExtParams.Error;
                }
            }

            // Passed as a one-element array: true becomes {1} and false becomes {0}.
            Int32[] _cumulative = new Int32[1] { (cumulative == true) ? 1 : 0 };
            Byte res = 0;
            Double value = 0;

            res = LantarioRiskEventProb10_LIBCore(out value,
                                            pxValue, vLength,
                                            prob, strDistr,
                                            _cumulative,
                                            error_buffer);

            if (res == 0)
            {
                return Utils.ReturnErrorStr ( ref error_buffer);
            }
            // Checked only after a successful call, by exact equality with the marker; on a match
            // the cell gets Utils.szero instead of the number.
            if (value == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return value;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
