/*
 * Exposes a spreadsheet function that computes one number from an x range plus Mean, High and p by
 * calling the native ModelRisk core through P/Invoke. Evaluate reads and checks the arguments in
 * order, stopping at the first invalid one with an error string. It then optionally reads a
 * cumulative flag and bounds or shift arguments, and passes everything to
 * LantarioLognormalAlt3Prob10_Core. A zero status byte turns the text in the static error buffer
 * into the cell result. A sentinel result becomes Utils.szero.
 */
namespace CyvaTra
{
    using System.Collections.Generic;
    using DevExpress.Spreadsheet;
    using System.Runtime.InteropServices;
    using DevExpress.Spreadsheet.Functions;

    public class LantarioLognormalAlt3Prob10 : ICustomFunction
    {
        /// <summary>
        /// Argument table given to the spreadsheet: index 0 takes the whole x range, 1 to 3 are
        /// required, and 4 to 6 are optional. Empty cells stay empty instead of becoming 0, so the
        /// coercion helpers can reject them.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns a status byte, where 0 means failure, and writes the computed number to rc.
        /// Evaluate passes null for the bounds, min, max and shift arrays when no extended
        /// arguments were supplied.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalAlt3Prob10_Core(out double rc, double[] x, int x_count, double Mean, double High, double p, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioLognormalAlt3Prob10";
        /// <summary>
        /// Static, so one buffer serves every instance and every call of this class.
        /// Utils.ReturnErrorStr reads the failure text from it after a zero status.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioLognormalAlt3Prob10()
        {
            this.functionParameters = new ParameterInfo[]
                {
                new ParameterInfo(ParameterType.WholeArray) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value ) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
                };
        }

        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        { get { return this.functionParameters; } }

        ParameterType IFunction.ReturnType
        { get { return ParameterType.Value; } }

        /// <summary>
        /// Not volatile, so the cell is recalculated only when its inputs change.
        /// </summary>
        bool IFunction.Volatile
        { get { return false; } }

        /// <summary>
        /// This is the number of required arguments and also the index of the Cumulative flag. With
        /// 4, five arguments read only Cumulative, while six or seven also build extended
        /// parameters.
        /// </summary>
        public static int BaseParametersCount = 4;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distrExtendedParams = null;
            // transform of range to array
            double[] pmC; int m_countC;
            // Fills pmC and m_countC from the range; the count is passed beside the array because
            // the native side receives a bare pointer.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pmC, out m_countC))
                return "Error: x is not valid";

            // get the standard parameter got from Excel
            double dMean = 0;
            if (!Utils.coerce_to_double(parameters[1], ref dMean))
                return "Error: Mean is not valid";

            double dXHigh = 0;
            if (!Utils.coerce_to_double(parameters[2], ref dXHigh))
                return "Error: XHigh is not valid";

            double dp = 0;
            if (!Utils.coerce_to_double(parameters[3], ref dp))
                return "Error: p is not valid";

            // get the distribution extend parameters
            bool bCumulativeC = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulativeC))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Gets the whole list and the base count, so it reads its arguments from index
                    // 4 on. ReflectDistribBounds must succeed before pBoundsMode, pMin, pMax or
                    // pShift are used.
                    distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtendedParams.ReflectDistribBounds())
                        return distrExtendedParams.Error;
                }
            }

            // convert cumulative to int array
            int[] pCumC = new int[1];
            // The native API takes the flag as a one-element int array: 1 for cumulative, 0
            // otherwise.
            pCumC[0] = bCumulativeC ? 1 : 0;

            byte rc = 0;
            double dResult = 0;
            if (distrExtendedParams == null)
            {
                rc = LantarioLognormalAlt3Prob10_Core(out dResult, pmC, m_countC, dMean, dXHigh, dp, pCumC, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set, otherwise null.
                rc = LantarioLognormalAlt3Prob10_Core(out dResult, pmC, m_countC, dMean, dXHigh, dp, pCumC, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax, distrExtendedParams.UseShiftValue ? distrExtendedParams.pShift : null, error_buffer);
                distrExtendedParams = null;
            }

            if (rc == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The core signals this case with a sentinel number, which is swapped for Utils.szero
            // rather than shown raw.
            if (dResult == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return dResult;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
