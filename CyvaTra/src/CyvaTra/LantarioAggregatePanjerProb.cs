/*
 * Defines a non-volatile spreadsheet function that returns one number computed by a native
 * routine. Its inputs are an array of x values, a frequency and a severity distribution
 * expression, optional r and p, an optional cumulative flag, and optional extended bounds and
 * shift arguments. Evaluate converts the arguments in order and returns an error string at the
 * first one that fails. The native call writes its result through an out parameter and signals
 * failure with a zero return byte. On failure the message is read from the static error buffer
 * shared by every call to this class.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioAggregatePanjerProb : ICustomFunction, IFunction
    {
        /// <summary>
        /// Eight slots: the x array, two required values and five optional ones;
        /// ConvertEmptyValueToZero is off so a blank cell reaches Evaluate as empty rather than as
        /// 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Each optional array argument carries a single value, and null is passed for those not
        /// supplied; this class always passes UseLog10 as 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregatePanjerProb_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregatePanjerProb_LIBCore(out double rc, double[] x, Int32  x_count, string lpstrFrequency, string lpstrSeverity, Int32[] pR = null, double[] pP = null,
            Int32[] pCumulative = null, Int32[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null, Int32 UseLog10 = 0);

        string functionName = "LantarioAggregatePanjerProb";

        public LantarioAggregatePanjerProb()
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

            // xin_size is the element count handed to the native routine alongside the array.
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

            // r and p are sent as one-element arrays and keep -1 when the argument is omitted or
            // missing.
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
            // With BaseParametersCount 5, index 5 is the cumulative flag. Six arguments give a
            // cumulative flag with no bounds, while seven or eight also build Params from the same
            // offset.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    Params = new CDistrExtendedParams(parameters, BaseParametersCount,false);
                    if (!Params.ReflectDistribBounds())
                        return Params.Error;
                }
            }
            Int32[] pCumul = new Int32[1] { bCumulative ? 1 : 0 };
            byte res = 0;
            double rc = 0.0;


            // Without extended parameters the bounds mode, limits and shift are passed as null;
            // otherwise the shift array is sent only when UseShiftValue is set.
            if (Params == null)
            {
                res = LantarioAggregatePanjerProb_LIBCore(out rc, xin, xin_size, sCFrequency, sCSeverity, pR, pP, pCumul, null, null, null, null, error_buffer, 0);
            }
            else
            {
                res = LantarioAggregatePanjerProb_LIBCore(out rc, xin, xin_size, sCFrequency, sCSeverity, pR, pP, pCumul, Params.pBoundsMode, Params.pMin,
                Params.pMax, Params.UseShiftValue ? Params.pShift : null, error_buffer);
                Params = null;
            }
            if( res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return rc;     
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Shared by all instances and calls; the native routine writes its message here and
        /// ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public static Int32 BaseParametersCount = 5;
    }
}
