/*
 * Mirrors the base aggregate probability function argument for argument and differs in two places.
 * The native call passes UseLog10 as 1 in both branches, and a result equal to
 * Utils.EVALUATE_RET_ZERO_PROB is replaced by Utils.szero. Evaluate validates x, the two
 * distribution expressions, r, p, the cumulative flag and any extended bounds in that order,
 * stopping with an error string at the first failure. A zero byte from the native routine means
 * failure, and the message comes from a static buffer shared by all calls to this class.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Same calculation as LantarioAggregatePanjerProb, but it asks the core for a log10 result.
    /// </summary>
    public class LantarioAggregatePanjerProb10 : ICustomFunction, IFunction
    {
        /// <summary>
        /// The optional slots cover r, p, cumulative and the extended bound and shift arguments;
        /// blanks are not converted to 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Same entry point as the non-log function; only the final UseLog10 argument differs at
        /// the call sites.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregatePanjerProb_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregatePanjerProb_LIBCore(out double rc, double[] x, Int32  x_count, string lpstrFrequency, string lpstrSeverity, Int32[] pR = null, double[] pP = null,
            Int32[] pCumulative = null, Int32[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null, Int32 UseLog10 = 0);

        string functionName = "LantarioAggregatePanjerProb10";

        public LantarioAggregatePanjerProb10()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double[] xin;
            Int32 xin_size;
            CDistrExtendedParams Params = null;

            // x must form a one-dimensional array; its element count is passed separately to the
            // native routine.
            if (!CDigitsArray.InitSingleDimArray(parameters[0],out xin, out xin_size))
            {
                return "Error: x is not valid";
            }
            string sCFrequency = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out sCFrequency))
                return "Error: Frequency Distribution is not valid";
            string sCSeverity = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[2], out sCSeverity))
                return "Error: Severity Distribution is not valid";

            // Omitted or missing r and p stay at -1 and are still sent, each as a one-element
            // array.
            Int32[] pR=new Int32[1]{-1};
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                    if (!Utils.coerce_to_int(parameters[3], ref pR[0]))
                        return "Error: \"r\" is not valid";
            }
            double[] pP=new double[1] { -1.0 };
            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                    if (!Utils.coerce_to_double(parameters[4], ref pP[0]))
                        return "Error: p is not valid";
            }
            bool bCumulative = false;
            // Argument index 5 is the cumulative flag. A seventh argument triggers
            // CDistrExtendedParams, which receives the list and the same offset and must accept
            // the bounds before the call goes ahead.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    Params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!Params.ReflectDistribBounds())
                        return Params.Error;
                }
            }
            // The flag crosses to native code as 1 or 0 in a one-element array.
            Int32[] pCumul = new Int32[1] { bCumulative ? 1 : 0 };
            byte res = 0;
            double rc = 0.0;


            if (Params == null)
            {
                res = LantarioAggregatePanjerProb_LIBCore(out rc, xin, xin_size, sCFrequency, sCSeverity, pR, pP, pCumul, null, null, null, null, error_buffer, 1);
            }
            else
            {
                // Shift values reach the native routine only when UseShiftValue is set; otherwise
                // null is passed for them.
                res = LantarioAggregatePanjerProb_LIBCore(out rc, xin, xin_size, sCFrequency, sCSeverity, pR, pP, pCumul, Params.pBoundsMode, Params.pMin,
                    Params.pMax, Params.UseShiftValue ? Params.pShift : null, error_buffer, 1);
                Params = null;
            }
            if( res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // This sentinel is checked only after a successful call, so a failure still returns
            // the buffer message.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return rc;     
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static, so every evaluation of this function shares one buffer that the native routine
        /// fills on failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public static Int32 BaseParametersCount = 5;
    }
}
