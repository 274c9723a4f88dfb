/*
 * Registers a spreadsheet function that checks an x argument, two value/probability pairs and a
 * minimum, then lets a native routine in ModelRisk_CoreForLIB.dll compute the numeric result.
 * Arguments are converted strictly in order, and the first bad one ends the call with a message
 * naming it. If more than the six base arguments are given, the next one is a cumulative flag, and
 * anything beyond that triggers extended bounds and shift handling. Native failure is signalled by
 * a zero return byte, with the message taken from a static buffer shared by the class.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLognormalAltProb : ICustomFunction
    {
        /// <summary>
        /// x is declared as Object so a range or array is accepted, followed by five required
        /// numbers and three optional ones; empty arguments are not turned into 0 by the
        /// spreadsheet.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// uDF
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalAltProb_Core(out double rc, double[] x, int x_count,
            double value1, double probability1,
            double value2, double probability2,
            double minimum,
            int[] pCumulative = null,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            byte[] error_bufer = null);

        /// <summary>
        /// One buffer for the whole class: the native routine writes its failure text here and
        /// ReturnErrorStr decodes it after a zero result.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Six base arguments: x, value1, probability1, value2, probability2 and minimum; index 6
        /// is therefore the cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 6;
        string functionName = "LantarioLognormalAltProb";
        public LantarioLognormalAltProb()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Object, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

                // Extend parameters
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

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
            // Fills px with the numbers in x and x_count with how many there are, both forwarded
            // to the native call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out px, out x_count))
                return "Error: x is not valid";

            double value1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref value1))
                return "Error: value1 is not valid";

            double probability1 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref probability1))
                return "Error: probability1 is not valid";

            double value2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref value2))
                return "Error: value2 is not valid";

            double probability2 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref probability2))
                return "Error: probability2 is not valid";

            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[5], ref minimum))
                return "Error: minimum is not valid";


            bool cumulative = false;

            // Worked example: 7 arguments give 7 > 6, so parameters[6] sets cumulative, while 7 >
            // 7 fails and no extended arrays are built; with 8 or 9 arguments CDistrExtendedParams
            // is created from the list starting at offset 6.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Create ExtParams structure
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // A failure here returns the extended parameters' own Error text before any
                    // native work is done.
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;
                }
            }

            // Wrapped in a one-element int array because the native slot is int[]; 1 means
            // cumulative, 0 the default.
            int[] p_cumulative = { (cumulative ? 1 : 0) };

            // Call UDF
            byte bResult = 0;
            double rc = 0;

            if (ExtParams == null)
            {
                // No extended arguments: bounds mode, minimum, maximum and shift are all passed as
                // null.
                bResult = LantarioLognormalAltProb_Core(out rc, px, x_count, value1, probability1, value2, probability2, minimum, p_cumulative,
                null, null, null, null, error_buffer);
            }
            else
            {
                // pShift is passed only when UseShiftValue is true, so a shift is not applied
                // unless it was requested.
                bResult = LantarioLognormalAltProb_Core(out rc, px, x_count, value1, probability1, value2, probability2, minimum, p_cumulative,
                ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, (ExtParams.UseShiftValue ? ExtParams.pShift : null), error_buffer);
                ExtParams = null;
            }

            // A zero byte means rc was not set to a result and the error text must be read from
            // error_buffer.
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
