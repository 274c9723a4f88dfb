/*
 * Exposes a spreadsheet function that takes an x argument plus three value/probability pairs,
 * validates each one, and passes them to a native routine in ModelRisk_CoreForLIB.dll that
 * computes the number returned to the cell. Evaluate converts the arguments in order and stops at
 * the first that fails, returning a message string naming it. An optional cumulative flag at index
 * BaseParametersCount, and any arguments after it, decide whether extended bound and shift arrays
 * are built and passed along. A zero byte from the native call means failure, and the message is
 * then read back from the class-wide error_buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLognormalAlt6Prob : ICustomFunction
    {
        /// <summary>
        /// Signature reported to the spreadsheet: x as Object so it can be a range or array, six
        /// required numbers, then three optional ones (the cumulative flag and two extended
        /// arguments); ConvertEmptyValueToZero false stops an empty argument from arriving as 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// uDF
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalAlt6Prob_Core(out double rc, double[] x, int x_count,
            double value1, double probability1,
            double value2, double probability2,
            double value3, double probability3,
            int[] pCumulative = null,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            byte[] error_bufer = null);

        /// <summary>
        /// Static, so every instance and every call of this class shares the one buffer that the
        /// native routine fills with its failure message and ReturnErrorStr reads back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Count of leading arguments (x plus six numbers); it is also the index of the cumulative
        /// flag and the offset handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 7;
        string functionName = "LantarioLognormalAlt6Prob";
        public LantarioLognormalAlt6Prob()
        {
            functionParameters = new ParameterInfo[] { 
                new ParameterInfo(ParameterType.Object, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
            // x may hold several numbers; px receives them and x_count their count, and both go to
            // the native routine as separate arguments.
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

            double value3 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref value3))
                return "Error: value3 is not valid";


            double probability3 = 0;
            if (!Utils.coerce_to_double(parameters[6], ref probability3))
                return "Error: probability3 is not valid";

            bool cumulative = false;

            // Worked example: with 8 arguments, 8 > 7 so parameters[7] is read as the cumulative
            // flag, but 8 > 8 fails, so ExtParams stays null and the native call gets null bound
            // and shift arrays; a ninth argument makes ExtParams get built.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Create ExtParams structure
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // The bounds must resolve before their arrays are used; on failure the Error
                    // text is returned and the native routine is never called.
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;
                }
            }

            // The flag travels as a one-element int array, 1 for cumulative and 0 otherwise, to
            // fit the int[] pCumulative slot of the native signature.
            int[] p_cumulative = { (cumulative ? 1 : 0) };

            // Call UDF
            byte bResult = 0;
            double rc = 0;

            if (ExtParams == null)
            {
                // Without extended arguments all four bound and shift slots are passed as null.
                bResult = LantarioLognormalAlt6Prob_Core(out rc, px, x_count, value1, probability1, value2, probability2, value3, probability3, p_cumulative,
                null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is sent only when UseShiftValue is set; otherwise that slot is
                // null while the bounds arrays are still passed.
                bResult = LantarioLognormalAlt6Prob_Core(out rc, px, x_count, value1, probability1, value2, probability2, value3, probability3, p_cumulative,
                ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, (ExtParams.UseShiftValue ? ExtParams.pShift : null), error_buffer);
                ExtParams = null;
            }

            // rc is used only when the native call returns nonzero; zero means it wrote a message
            // into error_buffer instead.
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
