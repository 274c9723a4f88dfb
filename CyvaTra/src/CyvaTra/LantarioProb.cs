/*
 * Computes one value for the points x under a distribution, through the native
 * LantarioProb_LIBCore entry, which writes a single double. x is flattened to one dimension by
 * InitSingleDimArray, the distribution text comes from GetDistributionExpressionOnly, and the
 * optional third argument is read as a cumulative flag. Any further arguments feed
 * CDistrExtendedParams for bounds and shift. The raw double is then mapped to special results: the
 * zero-probability marker and the infinities each become a Utils constant, and other values are
 * returned as numbers.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using System.Reflection;
using System.Runtime.InteropServices;

using NLog;


namespace CyvaTra
{
    public class LantarioProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioProb";

        /// <summary>
        /// Static, so every instance and every call share one buffer; the native call writes its
        /// message here and ReturnErrorStr reads it back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index of the cumulative flag, which follows x and the distribution.
        /// </summary>
        static public int BaseParametersCount = 2;


        public LantarioProb()
        {
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value,  ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
            };

        }

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioProb_LIBCore(out double rc, double[] x, int x_count, string lpstrDistribution,  int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        #region IFunction Members

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Volatile, so the function is recalculated on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distrExParam = null;

            double[] x;
            int x_len;
            // x must reduce to a single-dimension array; x_len is passed to the native side as the
            // point count.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_len))
            {
                return ("Error: x is not valid");
            }

            string lpstrDistribution = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out lpstrDistribution)) return ("Error: Distribution is not valid");

            bool bCumul = false;
            // bCumul starts false and can change only through GetDefaultArgBool, which runs only
            // when a third argument is present; an unreadable flag ends the call with an error.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumul)) return ("Error: Cumulative is not valid");
                // Extended bounds and shift parameters are built only when at least one argument
                // follows the cumulative flag.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    distrExParam = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExParam.ReflectDistribBounds()) return (distrExParam.Error);
                }
            }


            // The native entry takes the flag as an int array: 1 for cumulative, 0 otherwise.
            int[] pCumulativeValue = new int[] { bCumul ? 1 : 0 };

            byte ret = 0;

            double result;

            if (distrExParam == null)
            {
                ret = LantarioProb_LIBCore(out result, x, x_len, lpstrDistribution, pCumulativeValue,null, null, null, null, -1, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise null goes in
                // its place.
                ret = LantarioProb_LIBCore(out result, x, x_len, lpstrDistribution, pCumulativeValue, distrExParam.pBoundsMode, distrExParam.pMin, distrExParam.pMax, distrExParam.UseShiftValue ? distrExParam.pShift : null, -1, error_buffer);
                distrExParam = null;
            }
           

            // The native entry reports failure with 0; result is not used in that case.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The order of checks matters: a value matching an earlier test never reaches a later
            // one. Example: exactly Double.MaxValue returns INFINITE_POSITIVE and never reaches
            // is_infinity.
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return (Utils.szero);

            if (result == Double.MaxValue)
                return (Utils.INFINITE_POSITIVE);
            if (result == Double.MinValue)
                return (Utils.INFINITE_NEGATIVE);

            // Remaining infinite values, not matched by the exact MaxValue or MinValue tests, all
            // map to INFINITE_ALL.
            if (Utils.is_infinity(result))
                return (Utils.INFINITE_ALL);

            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion


    }
}
