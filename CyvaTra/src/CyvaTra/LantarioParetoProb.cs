/*
 * Registers a native routine over x, theta and a as a spreadsheet custom function returning a
 * number. Evaluate checks the three required arguments in order and optionally reads a cumulative
 * flag and extended bound and shift settings. It then calls the native routine and returns its out
 * value. On a zero return byte it returns the message from the static error buffer instead.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;
using System.Globalization;

namespace CyvaTra
{
    //---------------------------------------------------------------

    public class LantarioParetoProb : ICustomFunction
    {
        /// <summary>
        /// Three required descriptors (x, theta, a), followed by three optional ones starting with
        /// the cumulative flag.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioParetoProb";

        /// <summary>
        /// Required-argument count; index 3 is where the optional cumulative flag sits.
        /// </summary>
        public static int BaseParametersCount = 3;
        //---------------------------------------------------------------

        #region // ModelRisk_CoreForLIB.dll
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioParetoProb_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioParetoProb_Core(out double rc, double[] x, int x_count, double theta, double a,
              int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null,
              double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        #endregion

        //---------------------------------------------------------------
        public LantarioParetoProb()
        {
            // Blank cells are not converted to zero before reaching Evaluate.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},

                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}

            };
        }


        //---------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------
        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Static, hence one buffer for all calls of this function, passed to the native routine
        /// and read back when it fails.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ModelRiskParams = null;

            // On failure the function returns text, which ParameterValue holds as a string result
            // rather than a number.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double theta = 0;
            // theta is coerced before a; the first one that fails ends evaluation with its own
            // message.
            if (!Utils.coerce_to_double(parameters[1], ref theta))
                return "Error: theta is not valid";

            double a = 0;
            if (!Utils.coerce_to_double(parameters[2], ref a))
                return "Error: a is not valid";

            bool bCumulative = false;
            // Example: 3 arguments keep cumulative false and skip extended parameters; 4 read the
            // flag at index 3; 5 or 6 also create extended parameters from the list.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1) //  parametryzace Distribution Inputs Editing
                {
                    // Built from the full argument list and base count 3; ReflectDistribBounds
                    // must succeed before the native call.
                    ModelRiskParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ModelRiskParams.ReflectDistribBounds())
                        return ModelRiskParams.Error;
                }
            }

            // Passed as a single-element array, 1 for true and 0 for false, because the native
            // side takes a pointer.
            int[] pBoolCumulative = { (bCumulative ? 1 : 0) };

            byte ucResult = 0;
            double y_result = 0;
            if (ModelRiskParams == null)
            {
                // No extended parameters: bounds mode, min, max and shift are null.
                ucResult = LantarioParetoProb_Core(out y_result, x, x_count, theta, a, pBoolCumulative, null, null, null, null, error_buffer);

            }
            else
            {
                // Shift is null unless UseShiftValue is set.
                ucResult = LantarioParetoProb_Core(out y_result, x, x_count, theta, a, pBoolCumulative,
                  ModelRiskParams.pBoundsMode, ModelRiskParams.pMin, ModelRiskParams.pMax, ModelRiskParams.UseShiftValue ? ModelRiskParams.pShift : null, error_buffer);

                ModelRiskParams = null;
            }

            // A zero byte from the native call returns the buffered error text instead of
            // y_result.
            if (0 == ucResult)
                return Utils.ReturnErrorStr(ref error_buffer);

            return y_result;
        }

        //---------------------------------------------------------------

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    //---------------------------------------------------------------
}
