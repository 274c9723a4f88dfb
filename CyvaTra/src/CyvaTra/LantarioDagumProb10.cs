/*
 * Exposes a spreadsheet function that reads an x array and three scalar parameters a, b and p,
 * passes them to a native core routine and returns its result or an error string. Evaluate coerces
 * each argument in order and stops at the first that fails. It then optionally reads a cumulative
 * flag and, when more arguments are present, bound and shift settings through
 * CDistrExtendedParams. A core return of 0 means failure, and the message is then taken from the
 * static error_buffer handed to the core.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function for LantarioDagumProb10: evaluates the distribution with parameters a,
    /// b, p at each point of x via the native core.
    /// </summary>
    public class LantarioDagumProb10 : ICustomFunction
    {
        /// <summary>
        /// Seven slots: four required arguments, then three optional ones.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One buffer shared by every instance and call of this class; the core writes failure text
        /// here for Utils.ReturnErrorStr to read.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Four required arguments (x, a, b, p), so index 4 holds the optional cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// Native entry point; returns 0 on failure, and null optional arrays arrive as null
        /// pointers.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDagumProb10_Core(out double rc, double[] x, int x_count, double a, double b, double p, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioDagumProb10";
        public LantarioDagumProb10()
        {
            functionParameters = new ParameterInfo[BaseParametersCount + 3];
            // Only x is an array; a, b and p are single values, in the same order Evaluate reads
            // them.
            functionParameters[0] = new ParameterInfo(ParameterType.ArrayOfValues, ParameterAttributes.Required);
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            // Empty cells are not converted to 0, so Utils.coerce_to_double receives them as empty
            // and decides whether they are valid.
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3].ConvertEmptyValueToZero = false;

            // Slot 4 is the cumulative flag; slots 5 and 6 are read by CDistrExtendedParams from
            // index BaseParametersCount onward.
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[5] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[6] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[4].ConvertEmptyValueToZero = false;
            functionParameters[5].ConvertEmptyValueToZero = false;
            functionParameters[6].ConvertEmptyValueToZero = false;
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
        /// Not volatile, so the cell is recalculated only when its inputs change.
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
            // x_count is passed alongside x so the core knows how many points it holds.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }

            double a = 0.0;
            // Each scalar starts at 0.0 and is filled in by reference; a false result returns that
            // parameter's message immediately, so later arguments are not read.
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";

            double b = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: b is not valid";

            double p = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref p))
                return "Error: p is not valid";

            bool bCumulative = false;

            // With 7 arguments, 7 > 4 reads the flag at index 4 and 7 > 5 builds extParams; with 5
            // arguments only the flag is read.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result ends evaluation with the message from extParams.Error.
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;
                }
            }

            // The flag goes to the core as a single int, 1 for cumulative and 0 otherwise; with
            // only four arguments it stays 0.
            int[] pCumulative = new int[1] { bCumulative ? 1 : 0 };

            byte ret = 0;
            double rc = 0.0;
            if (extParams == null)
            {
                // Without extended arguments, every bound and shift array is passed as null.
                ret = LantarioDagumProb10_Core(out rc, x, x_count, a, b, p, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // pShift is passed only when UseShiftValue is true; otherwise the core gets null
                // for the shift.
                ret = LantarioDagumProb10_Core(out rc, x, x_count, a, b, p, pCumulative, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, error_buffer);
                extParams = null;
            }

            // ret of 0 means the core failed, so rc is ignored and the buffered message is
            // returned.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // The sentinel Utils.EVALUATE_RET_ZERO_PROB is shown as Utils.szero instead of as the
            // number itself.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;
            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
