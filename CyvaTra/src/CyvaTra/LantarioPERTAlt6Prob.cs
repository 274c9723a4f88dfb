/*
 * Exposes a native distribution routine as a spreadsheet custom function taking x, three
 * value/probability pairs and up to three optional trailing arguments. Evaluate coerces each
 * argument in turn, reads an optional cumulative flag, and builds extended bound and shift
 * settings only when more arguments follow that flag. The native call writes its result to an out
 * parameter and returns zero on failure. In that case the text read back from the shared error
 * buffer is returned as the cell value.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;
using System.Globalization;

namespace CyvaTra
{
    //---------------------------------------------------------------

    public class LantarioPERTAlt6Prob : ICustomFunction
    {
        /// <summary>
        /// Ten descriptors, built once in the constructor and handed to the spreadsheet through
        /// IFunction.Parameters: x, six required numbers, then three optional ones.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioPERTAlt6Prob";

        /// <summary>
        /// Count of required arguments, x plus six numbers; it is also the index of the optional
        /// cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 7;
        //---------------------------------------------------------------

        #region // ModelRisk_CoreForLIB.dll
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioPERTAlt6Prob_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTAlt6Prob_Core(out double rc, double[] x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3,
              int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null,
              double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        #endregion

        //---------------------------------------------------------------
        public LantarioPERTAlt6Prob()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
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
        /// Static, so all calls of this function share one array for native error text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null unless arguments follow the cumulative flag; the null test below picks
            // which native call is made.
            CDistrExtendedParams ModelRiskParams = null;

            // The first argument is flattened into a double array plus its element count, which
            // are passed together to the native routine.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            // Arguments are coerced in order, value before probability; the first one that fails
            // returns its own message, so later ones are never checked.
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

            bool bCumulative = false;
            // Example: with 7 arguments neither block runs and cumulative stays false; with 8,
            // index 7 is read as the flag; with 9 or 10, the flag is read and extended parameters
            // are built too.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1) //  parametryzace Distribution Inputs Editing
                {
                    // Receives the whole argument list and the base count 7; when
                    // ReflectDistribBounds fails, its Error text becomes the cell result.
                    ModelRiskParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ModelRiskParams.ReflectDistribBounds())
                        return ModelRiskParams.Error;
                }
            }

            // The native routine takes the flag by pointer, so it travels as a one-element array
            // holding 1 or 0.
            int[] pBoolCumulative = { (bCumulative ? 1 : 0) };

            byte ucResult = 0;
            double y_result = 0;
            if (ModelRiskParams == null)
            {
                // Without extended parameters the bounds mode, min, max and shift slots are all
                // null.
                ucResult = LantarioPERTAlt6Prob_Core(out y_result, x, x_count, value1, probability1, value2, probability2, value3, probability3, pBoolCumulative, null, null, null, null, error_buffer);

            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise that slot
                // stays null while bounds are still supplied.
                ucResult = LantarioPERTAlt6Prob_Core(out y_result, x, x_count, value1, probability1, value2, probability2, value3, probability3, pBoolCumulative,
                  ModelRiskParams.pBoundsMode, ModelRiskParams.pMin, ModelRiskParams.pMax, ModelRiskParams.UseShiftValue ? ModelRiskParams.pShift : null, error_buffer);

                ModelRiskParams = null;
            }

            // A zero return byte means failure, and the text read back from error_buffer is
            // returned in place of a number.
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
