/*
 * Exposes a spreadsheet function that computes one number from an x range, two value/probability
 * pairs and a minimum by calling the native ModelRisk core. Evaluate reads the x range first, then
 * the five numeric arguments, returning an error string at the first one that is not a valid
 * double. Optional arguments after the minimum supply a cumulative flag and, when present, bounds
 * and shift settings through CDistrExtendedParams. A zero status from
 * LantarioLognormalAltProb10_Core returns the message in the static error buffer. A sentinel
 * result is turned into Utils.szero.
 */
namespace CyvaTra
{
    using System.Collections.Generic;
    using DevExpress.Spreadsheet;
    using System.Runtime.InteropServices;
    using DevExpress.Spreadsheet.Functions;

    public class LantarioLognormalAltProb10 : ICustomFunction
    {
        /// <summary>
        /// Index 0 is the whole x range, 1 to 5 are value1, probability1, value2, probability2 and
        /// minimum, and 6 to 8 are optional. Empty cells reach the helpers as empty rather than 0.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The status byte is 0 on failure, and the computed number is written to rc. The minimum
        /// is passed after the two pairs, matching the argument order in the spreadsheet.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalAltProb10_Core(out double rc, double[] x, int x_count, double value1, double probability1, double value2, double probability2, double minimum, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioLognormalAltProb10";
        /// <summary>
        /// Static, so every instance and call of this class writes to and reads from the same
        /// buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioLognormalAltProb10()
        {
            this.functionParameters = new ParameterInfo[]
                {
                new ParameterInfo(ParameterType.WholeArray) { ConvertEmptyValueToZero = false },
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
        /// Not volatile, so the spreadsheet recalculates only when an input changes.
        /// </summary>
        bool IFunction.Volatile
        { get { return false; } }

        /// <summary>
        /// Six required arguments put Cumulative at index 6. With seven arguments only the flag is
        /// read, while eight or nine also build extended parameters from index 6 on.
        /// </summary>
        public static int BaseParametersCount = 6;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distrExtendedParams = null;
            // transform of range to array
            double[] pmC; int m_countC;
            // Converts the x range into a double array plus its length, both needed by the native
            // call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pmC, out m_countC))
                return "Error: x is not valid";

            // get the standard parameter got from Excel
            double dValue1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref dValue1))
                return "Error: value1 is not valid";

            double dProbability1 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref dProbability1))
                return "Error: probability1 is not valid";

            double dValue2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref dValue2))
                return "Error: value2 is not valid";

            double dProbability2 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref dProbability2))
                return "Error: probability2 is not valid";

            double dMinimum = 0;
            // The minimum is checked last among the required arguments, so an invalid pair member
            // is reported before it.
            if (!Utils.coerce_to_double(parameters[5], ref dMinimum))
                return "Error: minimum is not valid";

            // get the distribution extend parameters
            bool bCumulativeC = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulativeC))
                    return "Error: Cumulative is not valid";

                // Bounds and shift are looked at only when arguments exist beyond the Cumulative
                // flag.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Takes the full list and the base count, and its bounds must pass
                    // ReflectDistribBounds before its arrays are sent to the core.
                    distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtendedParams.ReflectDistribBounds())
                        return distrExtendedParams.Error;
                }
            }

            // convert cumulative to int array
            int[] pCumC = new int[1];
            // The flag is passed as a one-element int array: 1 means cumulative, 0 means not.
            pCumC[0] = bCumulativeC ? 1 : 0;

            byte rc = 0;
            double dResult = 0;
            if (distrExtendedParams == null)
            {
                // Without extended arguments, null is passed for bounds mode, min, max and shift.
                rc = LantarioLognormalAltProb10_Core(out dResult, pmC, m_countC, dValue1, dProbability1, dValue2, dProbability2, dMinimum, pCumC, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is sent only when UseShiftValue is set.
                rc = LantarioLognormalAltProb10_Core(out dResult, pmC, m_countC, dValue1, dProbability1, dValue2, dProbability2, dMinimum, pCumC, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax, distrExtendedParams.UseShiftValue ? distrExtendedParams.pShift : null, error_buffer);
                distrExtendedParams = null;
            }

            // A status of 0 means failure, and the message comes from error_buffer.
            if (rc == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The core's sentinel value becomes Utils.szero instead of the raw number.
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
