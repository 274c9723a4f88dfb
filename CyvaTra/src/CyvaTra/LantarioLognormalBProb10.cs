/*
 * Exposes a spreadsheet function that computes one number from an x range and mu, sigma and Base
 * by calling the native ModelRisk core through P/Invoke. Evaluate converts the range and the three
 * numbers, stopping at the first invalid argument with an error string. It optionally reads a
 * cumulative flag and CDistrExtendedParams bounds or shift. LantarioLognormalBProb10_Core returns
 * a status byte. On failure the cell shows the text in the static error buffer, and a sentinel
 * result is replaced by Utils.szero.
 */
namespace CyvaTra
{
    using System.Collections.Generic;
    using DevExpress.Spreadsheet;
    using System.Runtime.InteropServices;
    using DevExpress.Spreadsheet.Functions;

    public class LantarioLognormalBProb10 : ICustomFunction
    {
        /// <summary>
        /// Index 0 receives the whole x range, 1 to 3 are mu, sigma and Base, and 4 to 6 are
        /// optional. Empty cells are not converted to 0.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns 0 on failure and writes the computed number to rc. Evaluate passes null for the
        /// bounds, min, max and shift arrays when no extended arguments were supplied.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalBProb10_Core(out double rc, double[] x, int x_count, double mu, double sigma, double Base, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioLognormalBProb10";
        /// <summary>
        /// One static buffer per class, so all instances and calls share it. It is read by
        /// Utils.ReturnErrorStr only after a zero status.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioLognormalBProb10()
        {
            this.functionParameters = new ParameterInfo[]
                {
                new ParameterInfo(ParameterType.WholeArray) { ConvertEmptyValueToZero = false },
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
        /// Not volatile, so the spreadsheet recalculates only when inputs change.
        /// </summary>
        bool IFunction.Volatile
        { get { return false; } }

        /// <summary>
        /// Four required arguments place Cumulative at index 4. Five arguments read only the flag,
        /// while six or seven also build extended parameters.
        /// </summary>
        public static int BaseParametersCount = 4;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distrExtendedParams = null;
            // transform of range to array
            double[] pmC; int m_countC;
            // Flattens the range into pmC with its count m_countC, and returns an error string if
            // conversion fails.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pmC, out m_countC))
                return "Error: x is not valid";

            // get the standard parameter got from Excel
            double dmu = 0;
            if (!Utils.coerce_to_double(parameters[1], ref dmu))
                return "Error: mu is not valid";

            double dsigma = 0;
            if (!Utils.coerce_to_double(parameters[2], ref dsigma))
                return "Error: sigma is not valid";

            double dBase = 0;
            if (!Utils.coerce_to_double(parameters[3], ref dBase))
                return "Error: Base is not valid";

            // get the distribution extend parameters
            bool bCumulativeC = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulativeC))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Reads the bounds and shift arguments after the base count.
                    // ReflectDistribBounds must succeed, or its Error text is returned without
                    // calling the core.
                    distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtendedParams.ReflectDistribBounds())
                        return distrExtendedParams.Error;
                }
            }

            // convert cumulative to int array
            int[] pCumC = new int[1];
            // The core takes the flag as a single-element int array holding 1 or 0.
            pCumC[0] = bCumulativeC ? 1 : 0;

            byte rc = 0;
            double dResult = 0;
            if (distrExtendedParams == null)
            {
                rc = LantarioLognormalBProb10_Core(out dResult, pmC, m_countC, dmu, dsigma, dBase, pCumC, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is included only when UseShiftValue is true, otherwise null.
                rc = LantarioLognormalBProb10_Core(out dResult, pmC, m_countC, dmu, dsigma, dBase, pCumC, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax, distrExtendedParams.UseShiftValue ? distrExtendedParams.pShift : null, error_buffer);
                distrExtendedParams = null;
            }

            // A zero status means the core failed, and the message is taken from error_buffer.
            if (rc == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The core's sentinel result is mapped to Utils.szero.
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
