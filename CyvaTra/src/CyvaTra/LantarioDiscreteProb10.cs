/*
 * Exposes a spreadsheet function over paired values and probabilities arrays, evaluated by a
 * native core routine at the points in x. Evaluate reads x, values and probabilities in order and
 * returns an error string at the first failure. It then rejects arrays of different lengths before
 * doing anything else. After that it reads an optional cumulative flag and, when more arguments
 * follow, bound and shift settings through CDistrExtendedParams. The core signals failure by
 * returning 0 and leaves its message in the static error_buffer; otherwise its out double is the
 * result.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function for LantarioDiscreteProb10, over paired values and probabilities,
    /// evaluated at each point of x by the native core.
    /// </summary>
    public class LantarioDiscreteProb10 : ICustomFunction
    {
        /// <summary>
        /// Six slots: three required arrays, then three optional values.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One buffer for the class, reused by every instance and call; the core writes here on
        /// failure and Utils.ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three required arguments (x, values, probabilities), so index 3 holds the optional
        /// cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Native entry point; each array is followed by its own count, and 0 is returned on
        /// failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDiscreteProb10_Core(out double rc, double[] x, int x_count, double[] values, int values_count, double[] probabilities, int probabilities_count, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioDiscreteProb10";
        public LantarioDiscreteProb10()
        {

            functionParameters = new ParameterInfo[BaseParametersCount + 3];
            // All three required arguments are arrays: x, values and probabilities, in that order.
            functionParameters[0] = new ParameterInfo(ParameterType.ArrayOfValues, ParameterAttributes.Required);
            functionParameters[1] = new ParameterInfo(ParameterType.ArrayOfValues, ParameterAttributes.Required);
            functionParameters[2] = new ParameterInfo(ParameterType.ArrayOfValues, ParameterAttributes.Required);
            // Empty cells are not turned into 0, leaving their handling to the array readers in
            // Evaluate.
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2].ConvertEmptyValueToZero = false;

            // Slot 3 is the cumulative flag; slots 4 and 5 are read by CDistrExtendedParams
            // starting from BaseParametersCount.
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[5] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;
            functionParameters[4].ConvertEmptyValueToZero = false;
            functionParameters[5].ConvertEmptyValueToZero = false;
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        /// <summary>
        /// Not volatile, so the cell is recalculated only when an input changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            int x_count;
            double[] x;
            // x_count goes to the core alongside x.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }

            double[] values;
            int values_count;
            // Each array's count is passed to the core with the array and is also used in the size
            // check below.
            if (!CDigitsArray.InitArray(parameters[1], out values, out values_count, false))
            {
                return "Error: values is not valid";
            }

            double[] probabilities;
            int probabilities_count;
            if (!CDigitsArray.InitArray(parameters[2], out probabilities, out probabilities_count, false))
            {
                return "Error: probabilities is not valid";
            }

            // Values and probabilities are matched by position, so the counts must be equal; for
            // example, 5 values with 4 probabilities end here before the core runs.
            if (values_count != probabilities_count) return "Error: Values and Prob10abilities arrays must be same size";

            bool bCumulative = false;

            // With 6 arguments, 6 > 3 reads the flag at index 3 and 6 > 4 builds extParams; with 4
            // arguments only the flag is read.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Discretetive is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result returns the text in extParams.Error and skips the core.
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;
                }
            }

            // The flag goes to the core as an int array of 1 or 0; it stays 0 when only the three
            // arrays are given.
            int[] pCumulative = new int[1] { bCumulative ? 1 : 0 };

            byte ret = 0;
            double rc = 0.0;
            if (extParams == null)
            {
                // Without extended arguments, bounds mode, min, max and shift go as null.
                ret = LantarioDiscreteProb10_Core(out rc, x, x_count, values, values_count, probabilities, probabilities_count, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift is passed only when UseShiftValue is true; otherwise the core gets
                // null for it.
                ret = LantarioDiscreteProb10_Core(out rc, x, x_count, values, values_count, probabilities, probabilities_count, pCumulative, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, error_buffer);
                extParams = null;
            }

            // ret of 0 means the core failed; the message in error_buffer replaces rc.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // The sentinel Utils.EVALUATE_RET_ZERO_PROB from the core is displayed as Utils.szero.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;
            return rc;
        }

        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
