/*
 * Exposes a spreadsheet function that computes one number from an x range and three
 * value/probability pairs by calling the native ModelRisk core. Evaluate checks the six pair
 * arguments in order and returns an error string naming the first one that fails to coerce to a
 * double. Any optional trailing arguments become a cumulative flag and a CDistrExtendedParams
 * object. All values then go to LantarioLognormalAlt6Prob10_Core. A zero status returns the text
 * from the static error buffer, and a sentinel result is replaced by Utils.szero.
 */
namespace CyvaTra
{
    using System.Collections.Generic;
    using DevExpress.Spreadsheet;
    using System.Runtime.InteropServices;
    using DevExpress.Spreadsheet.Functions;

    public class LantarioLognormalAlt6Prob10 : ICustomFunction
    {
        /// <summary>
        /// Index 0 takes the whole x range, 1 to 6 hold value1, probability1, value2, probability2,
        /// value3 and probability3, and 7 to 9 are optional. Empty cells are not turned into 0.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The pairs are passed in the same interleaved order as the spreadsheet arguments. The
        /// byte result is the status, 0 meaning failure, and the number comes back through rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalAlt6Prob10_Core(out double rc, double[] x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioLognormalAlt6Prob10";
        /// <summary>
        /// One buffer per class, shared by all instances and calls. The native side receives it on
        /// every call, and it is read only when the status is 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioLognormalAlt6Prob10()
        {
            this.functionParameters = new ParameterInfo[]
                {
                new ParameterInfo(ParameterType.WholeArray) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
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
        /// Not volatile, so the spreadsheet reuses the result until an input changes.
        /// </summary>
        bool IFunction.Volatile
        { get { return false; } }

        /// <summary>
        /// Seven required arguments, so the Cumulative flag is at index 7. Eight arguments add only
        /// the flag, while nine or ten also build extended parameters.
        /// </summary>
        public static int BaseParametersCount = 7;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distrExtendedParams = null;
            // transform of range to array
            double[] pmC; int m_countC;
            // Fails with an error string if the range cannot be flattened into doubles; m_countC
            // carries the element count to the native call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pmC, out m_countC))
                return "Error: x is not valid";

            // get the standard parameter got from Excel
            double dValue1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref dValue1))
                return "Error: value1 is not valid";

            double dProbability1 = 0;
            // Every pair member is checked separately, so an error names the exact argument, for
            // example "probability1", rather than the pair.
            if (!Utils.coerce_to_double(parameters[2], ref dProbability1))
                return "Error: probability1 is not valid";

            double dValue2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref dValue2))
                return "Error: value2 is not valid";

            double dProbability2 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref dProbability2))
                return "Error: probability2 is not valid";

            double dValue3 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref dValue3))
                return "Error: value3 is not valid";

            double dProbability3 = 0;
            if (!Utils.coerce_to_double(parameters[6], ref dProbability3))
                return "Error: probability3 is not valid";

            // get the distribution extend parameters
            bool bCumulativeC = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulativeC))
                    return "Error: Cumulative is not valid";

                // Extended parameters are created only when at least one argument follows
                // Cumulative.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Reads the arguments after the base count. A false result from
                    // ReflectDistribBounds returns its Error text before any native call is made.
                    distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtendedParams.ReflectDistribBounds())
                        return distrExtendedParams.Error;
                }
            }

            // convert cumulative to int array
            int[] pCumC = new int[1];
            // The native side expects the flag as an int array of length one, holding 1 for true
            // and 0 for false.
            pCumC[0] = bCumulativeC ? 1 : 0;

            byte rc = 0;
            double dResult = 0;
            if (distrExtendedParams == null)
            {
                rc = LantarioLognormalAlt6Prob10_Core(out dResult, pmC, m_countC, dValue1, dProbability1, dValue2, dProbability2, dValue3, dProbability3, pCumC, null, null, null, null, error_buffer);
            }
            else
            {
                // Besides the bounds arrays, the shift array is passed only when UseShiftValue is
                // true.
                rc = LantarioLognormalAlt6Prob10_Core(out dResult, pmC, m_countC, dValue1, dProbability1, dValue2, dProbability2, dValue3, dProbability3, pCumC, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax, distrExtendedParams.UseShiftValue ? distrExtendedParams.pShift : null, error_buffer);
                distrExtendedParams = null;
            }

            // A status of 0 means the core failed, and its message is read from error_buffer.
            if (rc == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // A result equal to the core's sentinel is mapped to Utils.szero.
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
