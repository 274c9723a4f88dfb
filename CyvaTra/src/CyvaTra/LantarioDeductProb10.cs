/*
 * Registers a second spreadsheet function with the same argument list and parsing as
 * LantarioDeductProb, returning one natively computed number or an error string. Evaluate reads
 * arguments in fixed positions and fills one-element arrays for deductible, max limit, zeros and
 * cumulative. It builds CDistrExtendedParams for bounds only when extra arguments follow. The
 * native call fills result and signals failure with a zero byte, leaving its text in this class's
 * buffer. After a successful call the result is compared against a sentinel before being returned.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Dynamic;
using DevExpress.Spreadsheet.Mathml;
using System.Collections;

using System.Resources;
using System.Globalization;

using System.Runtime.CompilerServices;

using System.Threading;

namespace CyvaTra
{
    /// <summary>
    /// Same inputs as LantarioDeductProb, but the core is called with UseLog10 set to 1, and a
    /// zero-probability sentinel gets special handling.
    /// </summary>
    public class LantarioDeductProb10 : ICustomFunction
    {

        private string functionName = "LantarioDeductProb10";
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Position of the cumulative flag, after x, distribution, deductible, max limit and zeros.
        /// Any argument past it makes Evaluate build extended bounds parameters.
        /// </summary>
        public static int BaseParametersCount = 5;

        public LantarioDeductProb10()
        {
            // Only x and the distribution are required. Empty cells stay empty rather than
            // becoming 0, so the optional arguments can be recognised as missing.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //distrib
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //D
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //L
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //Zeros
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //Cumulative
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //boundsMode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //min
            };
        }
        /// <summary>
        /// One buffer shared by all calls of this class, separate from the one in
        /// LantarioDeductProb.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// On success it returns a nonzero byte and writes the value to rc. Deductible, max limit,
        /// zeros and cumulative each arrive as a pointer to a one-element array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern byte LantarioDeductProb_LIBCore(out double rc, double[] x, int x_count, string Distr, double[] Deductible, double[] MaxLimit, int[] Zeros,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null, int UseLog10 = 1);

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

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double[] xx;

            CDistrExtendedParams dp = null;
            int arrLen;
            // An x argument that cannot be read as a single-dimension array stops evaluation
            // before any other argument is looked at.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out xx, out arrLen))
            {
                return (ParameterValue)"Error: x is not valid";
            }

            string Distr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out Distr))
                return (ParameterValue)"Error: Distribution is not valid";

            //next Deductible
            double[] pDeduct = new double[1] { 0.0 };
            // Deductible and max limit default to 0.0 and are only coerced when present and not
            // missing. For example, with three arguments, max limit stays 0.0.
            if (parameters.Count >= 3)
            {
                if (!Utils.param_is_missing(parameters[2]))
                    if (!Utils.coerce_to_double(parameters[2], ref pDeduct[0]))
                        return (ParameterValue)"Error: Deductible is not valid";
            }

            //next MaxLimit
            double[] pMaxLimit = new double[1] { 0.0 };
            if (parameters.Count >= 4)
            {
                if (!Utils.param_is_missing(parameters[3]))
                    if (!Utils.coerce_to_double(parameters[3], ref pMaxLimit[0]))
                        return (ParameterValue)"Error: MaxLimit is not valid";
            }

            //next Zeros
            int[] pZeros = new int[1];
            // The zeros flag is turned into 1 or 0 for the native side; with fewer than five
            // arguments it stays 0.
            if (parameters.Count >= 5)
            {
                bool bZ = false;
                if (!Utils.GetDefaultArgBool(parameters[4], ref bZ))
                    return (ParameterValue)"Error: Zeros is not valid";

                pZeros[0] = (bZ == true) ? 1 : 0;
            }

            //next Cumulative
            bool bC = false;
            // Index 5 holds the cumulative flag. A seventh argument makes dp, whose
            // ReflectDistribBounds failure is returned as dp.Error.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bC)) return (ParameterValue)"Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    dp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!dp.ReflectDistribBounds()) return (ParameterValue)dp.Error;
                }
            }
            int[] pAC = new int[] { (bC == true) ? 1 : 0 };

            byte retVoid;
            double result;

            // Both branches pass UseLog10 as 1. They differ only in whether bounds mode, min, max
            // and the optional shift come from dp or are null.
            if (dp == null)
            {
                retVoid = LantarioDeductProb_LIBCore(out result, xx, arrLen, Distr, pDeduct, pMaxLimit, pZeros, pAC, null, null, null, null, error_buffer, UseLog10: 1);
            }
            else
            {
                retVoid = LantarioDeductProb_LIBCore(out result, xx, arrLen, Distr, pDeduct, pMaxLimit, pZeros, pAC, dp.pBoundsMode, dp.pMin, dp.pMax, (dp.UseShiftValue) ? dp.pShift : null, error_buffer, UseLog10: 1);

                dp = null;
            }

            // The error check runs before the sentinel check, so a failed call is always reported
            // as an error string.
            if (retVoid == 0) return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);

            // A result equal to Utils.EVALUATE_RET_ZERO_PROB is returned as Utils.szero rather
            // than as a number.
            if (result == Utils.EVALUATE_RET_ZERO_PROB) return (ParameterValue)Utils.szero;
            return (ParameterValue)result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
