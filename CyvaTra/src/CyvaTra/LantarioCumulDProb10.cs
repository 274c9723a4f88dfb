/*
 * Exposes a spreadsheet function that checks its cell arguments, passes them to a native core
 * routine and turns that routine's outcome into a cell value. Evaluate reads x, min, max, values
 * and probabilities in that order and stops at the first argument that fails, returning an error
 * string. It then reads the optional cumulative flag and, when more arguments follow, bound and
 * shift settings through CDistrExtendedParams. The core writes its result through an out double
 * and signals failure by returning 0. On failure the message is read from the static error_buffer
 * the core was given.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that evaluates the LantarioCumulDProb10 distribution at each point of x
    /// through the native core. It returns a number, or error text in place of a value.
    /// </summary>
    public class LantarioCumulDProb10 : ICustomFunction
    {
        /// <summary>
        /// Eight slots: five required arguments followed by three optional ones, handed to the
        /// spreadsheet through IFunction.Parameters.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One buffer for the whole class, shared by every instance and call; the core writes its
        /// message here and Utils.ReturnErrorStr reads it after a failed call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of required arguments, and also the index of the first optional one, the
        /// cumulative flag; Evaluate compares parameters.Count against it.
        /// </summary>
        public static int BaseParametersCount = 5;
        /// <summary>
        /// Native entry point that returns 0 on failure; optional arrays left null reach it as null
        /// pointers.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCumulDProb10_Core(out double rc, double[] x, int x_count, double min, double max, double[] values, int values_count, double[] probabilities, int probabilities_count, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioCumulDProb10";
        public LantarioCumulDProb10()
        {

            functionParameters = new ParameterInfo[BaseParametersCount + 3];
            // Index 0 is the x array, 1 and 2 are min and max as single values, and 3 and 4 are
            // the values and probabilities arrays, matching the reads in Evaluate.
            functionParameters[0] = new ParameterInfo(ParameterType.ArrayOfValues, ParameterAttributes.Required);
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            functionParameters[3] = new ParameterInfo(ParameterType.ArrayOfValues, ParameterAttributes.Required);
            functionParameters[4] = new ParameterInfo(ParameterType.ArrayOfValues, ParameterAttributes.Required);
            // Empty cells are not turned into 0, so the coercion helpers in Evaluate receive them
            // as empty and decide how to handle them.
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3].ConvertEmptyValueToZero = false;
            functionParameters[4].ConvertEmptyValueToZero = false;

            // Slot 5 is the cumulative flag; slots 6 and 7 are read by CDistrExtendedParams
            // starting from index BaseParametersCount.
            functionParameters[5] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[6] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[7] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[5].ConvertEmptyValueToZero = false;
            functionParameters[6].ConvertEmptyValueToZero = false;
            functionParameters[7].ConvertEmptyValueToZero = false;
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
        /// Not volatile, so the spreadsheet recalculates the cell only when its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Failures come back as text in the cell rather than as a spreadsheet error value, and the
        /// first failing argument wins.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            int x_count;
            double[] x;
            // x_count travels to the core with x, so the core knows how many points to evaluate.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }

            double min = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref min))
                return "Error: min is not valid";

            double max = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref max))
                return "Error: max is not valid";

            double[] values;
            int values_count;
            if (!CDigitsArray.InitArray(parameters[3], out values, out values_count, false))
            {
                return "Error: values is not valid";
            }

            double[] probabilities;
            int probabilities_count;
            if (!CDigitsArray.InitArray(parameters[4], out probabilities, out probabilities_count, false))
            {
                return "Error: probabilities is not valid";
            }

            // Values and probabilities are paired by position, so their counts must agree before
            // the core is called; for example, 4 values with 3 probabilities stop here.
            if (values_count != probabilities_count) return "Error: Values and Prob10abilities arrays must be same size";

            bool bCumulative = false;

            // With 8 arguments, 8 > 5 reads the flag at index 5 and 8 > 6 builds extParams; with 6
            // arguments only the flag is read and the core gets null bounds.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: CumulDtive is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result ends evaluation with the text held in extParams.Error.
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;
                }
            }

            // The core takes the flag through an int array holding 1 for cumulative and 0
            // otherwise; with only the five required arguments it stays 0.
            int[] pCumulative = new int[1] { bCumulative ? 1 : 0 };

            byte ret = 0;
            double rc = 0.0;
            if (extParams == null)
            {
                // Without extended arguments, bounds mode, min, max and shift are all passed as
                // null.
                ret = LantarioCumulDProb10_Core(out rc, x, x_count, min, max, values, values_count, probabilities, probabilities_count, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise the core
                // receives null for it.
                ret = LantarioCumulDProb10_Core(out rc, x, x_count, min, max, values, values_count, probabilities, probabilities_count, pCumulative, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, error_buffer);
                extParams = null;
            }

            // A return of 0 means the core failed, so rc is ignored and the text in error_buffer
            // is returned instead.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // The sentinel Utils.EVALUATE_RET_ZERO_PROB from the core is shown as Utils.szero
            // rather than as the raw number.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;
            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
