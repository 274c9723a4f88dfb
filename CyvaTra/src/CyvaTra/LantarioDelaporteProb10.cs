/*
 * Exposes a spreadsheet function that reads an x array and the scalar parameters alpha, beta and
 * lambda, then calls a native core routine to get a single number. Evaluate checks the arguments
 * in order and returns an error string at the first one that fails. It then reads an optional
 * cumulative flag and, when further arguments follow, bound and shift settings through
 * CDistrExtendedParams. The core reports failure by returning 0 and leaves its message in the
 * class's static error_buffer; otherwise its out double is returned.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function for LantarioDelaporteProb10: evaluates with alpha, beta and lambda at
    /// each point of x in the native core.
    /// </summary>
    public class LantarioDelaporteProb10 : ICustomFunction
    {
        /// <summary>
        /// Seven slots: the four required arguments come first, followed by three optional ones.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Shared across all instances and calls of this class; the core fills it on failure and
        /// Utils.ReturnErrorStr turns it into the returned text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Counts x, alpha, beta and lambda; it is also the index where the optional arguments
        /// begin.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// Native entry point; a byte result of 0 means failure, and null optional arrays are
        /// marshalled as null pointers.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDelaporteProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta, double lambda, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioDelaporteProb10";
        public LantarioDelaporteProb10()
        {

            functionParameters = new ParameterInfo[BaseParametersCount + 3];
            // x is the only array argument; alpha, beta and lambda follow as single values in the
            // order Evaluate reads them.
            functionParameters[0] = new ParameterInfo(ParameterType.ArrayOfValues, ParameterAttributes.Required);
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            // Empty cells stay empty instead of becoming 0, so an empty alpha, beta or lambda is
            // handled by Utils.coerce_to_double rather than being read silently as zero.
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3].ConvertEmptyValueToZero = false;

            // Index 4 is the cumulative flag; indexes 5 and 6 belong to CDistrExtendedParams,
            // which reads from BaseParametersCount.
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
            // The point count from here is passed to the core with x.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }

            double alpha = 0.0;
            // Each scalar is coerced by reference from a 0.0 start; a false result returns that
            // argument's message, so later arguments are never read.
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            double lambda = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref lambda))
                return "Error: lambda is not valid";

            bool bCumulative = false;

            // With 6 arguments, 6 > 4 reads the flag and 6 > 5 builds extParams; with exactly 5,
            // only the flag is read and the bounds stay null.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If ReflectDistribBounds fails, extParams.Error is returned as the cell
                    // value.
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;
                }
            }

            // The flag is carried as an int array of 1 or 0; it defaults to 0 when no optional
            // argument is given.
            int[] pCumulative = new int[1] { bCumulative ? 1 : 0 };

            byte ret = 0;
            double rc = 0.0;
            if (extParams == null)
            {
                // Without extended arguments, bounds mode, min, max and shift are all passed as
                // null.
                ret = LantarioDelaporteProb10_Core(out rc, x, x_count, alpha, beta, lambda, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array goes to the core only when UseShiftValue is set, and null
                // otherwise.
                ret = LantarioDelaporteProb10_Core(out rc, x, x_count, alpha, beta, lambda, pCumulative, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, error_buffer);
                extParams = null;
            }

            // A zero ret means failure; the result in rc is dropped and the buffered message is
            // returned.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // The core's sentinel Utils.EVALUATE_RET_ZERO_PROB is returned as Utils.szero.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;
            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
