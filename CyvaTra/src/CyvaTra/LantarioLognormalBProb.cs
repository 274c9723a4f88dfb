/*
 * Provides a spreadsheet function taking x, mu, sigma and Base, which converts each to numbers and
 * has a native routine in ModelRisk_CoreForLIB.dll compute the cell's numeric result. Conversion
 * runs in argument order and returns a message string at the first failure. A fifth argument is
 * read as a cumulative flag, and a sixth or seventh causes extended bound and shift arrays to be
 * built and sent. When the native routine returns zero, the message it left in the shared static
 * error_buffer is returned instead of rc.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLognormalBProb : ICustomFunction
    {
        /// <summary>
        /// Declared as x (Object, so ranges are accepted), three required numbers, then the
        /// optional cumulative flag and two extended arguments; empty arguments keep their empty
        /// state.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// uDF
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalBProb_Core(out double rc, double[] x, int x_count,
            double mu, double sigma, double Base,
            int[] pCumulative = null,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            byte[] error_bufer = null);

        /// <summary>
        /// Shared by every call of this class; it holds the native routine's message only after a
        /// failed call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// x, mu, sigma and Base; index 4 is then the cumulative flag and the start offset for
        /// extended parameters.
        /// </summary>
        public static int BaseParametersCount = 4;
        string functionName = "LantarioLognormalBProb";
        public LantarioLognormalBProb()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Object, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

                // Extend parameters
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        // IFunction interface members.
        string IFunction.GetName(CultureInfo culture) { return functionName; }
        bool IFunction.Volatile { get { return false; } }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams ExtParams = null;
            double[] px;
            int x_count;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out px, out x_count))
                return "Error: x is not valid";

            double mu = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mu))
                return "Error: mu is not valid";

            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[2], ref sigma))
                return "Error: sigma is not valid";

            double Base = 0;
            if (!Utils.coerce_to_double(parameters[3], ref Base))
                return "Error: Base is not valid";


            bool cumulative = false;

            // Worked example: 5 arguments give 5 > 4, so parameters[4] sets cumulative, but 5 > 5
            // fails and no extended arrays exist; 6 or 7 arguments build ExtParams.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Create ExtParams structure
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // On failure the bounds error text is returned and the native routine is
                    // skipped.
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;
                }
            }

            // One-element int array, 1 or 0, to fit the native int[] pCumulative parameter.
            int[] p_cumulative = { (cumulative ? 1 : 0) };

            // Call UDF
            byte bResult = 0;
            double rc = 0;

            if (ExtParams == null)
            {
                bResult = LantarioLognormalBProb_Core(out rc, px, x_count, mu, sigma, Base, p_cumulative,
                null, null, null, null, error_buffer);
            }
            else
            {
                // pShift goes through only when UseShiftValue is set; otherwise the shift slot is
                // null.
                bResult = LantarioLognormalBProb_Core(out rc, px, x_count, mu, sigma, Base, p_cumulative,
                ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, (ExtParams.UseShiftValue ? ExtParams.pShift : null), error_buffer);
                ExtParams = null;
            }

            // Zero means failure: rc is ignored and the message in error_buffer is returned.
            if (bResult == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return rc;
        }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
    }
}
