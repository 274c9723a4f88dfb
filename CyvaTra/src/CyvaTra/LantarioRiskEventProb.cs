/*
 * Exposes a spreadsheet custom function that checks an x array, a probability and a distribution
 * expression, then passes them to the native ModelRisk_CoreForLIB routine and returns its single
 * result. Evaluate reads the arguments in order and returns a text error at the first one that
 * fails to convert, so the native call happens only after every input is read. A failed native
 * call is turned into text from error_buffer, a static buffer shared by every instance of the
 * class. The function declares itself non-volatile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using NLog;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioRiskEventProb : ICustomFunction
    {
        /// <summary>
        /// Static, so all LantarioRiskEventProb instances share one buffer; it is passed to the
        /// core and read back by ReturnErrorStr only when the call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Native entry point: it fills rc with the result and returns a Byte status, and Evaluate
        /// treats 0 as failure; pCumulative is a one-element array, so the flag is passed as a
        /// pointer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioRiskEventProb_LIBCore(out Double rc,
                                                            Double[] x, Int32 x_count,
                                                            Double Probability,
                                                            String lpstrDistr,
                                                            Int32[] pCumulative = null,
                                                            Byte[] error_bufer = null);

        /// <summary>
        /// Number of required arguments (x, Probability, Distribution); the argument at this index
        /// is the optional Cumulative flag, and anything after it goes to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioRiskEventProb()
        {
            // Six slots: x is declared as an Array and the rest as References, and the last three
            // are optional; ConvertEmptyValueToZero is off, so blank cells are not turned into 0.
            functionParameters = new ParameterInfo[]{ new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
                                                    };
        }
        private string functionName = "LantarioRiskEventProb";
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

            // x is flattened into pxValue with its element count in vLength, which the core
            // receives as x_count.
            bool bresult = CDigitsArray.InitSingleDimArray(parameters[0], out pxValue, out vLength);
            if (!bresult)
                return "Error: x is not valid";

            Double prob = 0;
            if (!Utils.coerce_to_double(parameters[1], ref prob))
                return "Error: Probability is not valid";

            string strDistr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[2], out strDistr))
                return "Error: Distribution is not valid";

            // Defaults to false, so a call with only the three required arguments sends 0 to the
            // core.
            Boolean cumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when a fifth argument exists; if ReflectDistribBounds fails, its
                    // Error text becomes the result and the native call is skipped.
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!(ExtParams.ReflectDistribBounds()))
                        return ExtParams.Error;
                }
            }

            // Example: cumulative true gives {1}, and false gives {0}.
            Int32[] _cumulative = new Int32[1] { (cumulative == true) ? 1 : 0 };
            Byte res = 0;
            Double value = 0;

            res = LantarioRiskEventProb_LIBCore(out value,
                                            pxValue, vLength,
                                            prob, strDistr,
                                            _cumulative,
                                            error_buffer);

            // Status 0 makes the cell show the message from error_buffer instead of value.
            if (res == 0)
            {
                return Utils.ReturnErrorStr ( ref error_buffer);
            }
            return value;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
