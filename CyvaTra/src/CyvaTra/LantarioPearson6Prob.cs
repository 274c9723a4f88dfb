/*
 * Binds a native routine over x and three numbers, alpha1, alpha2 and beta, to a spreadsheet
 * custom function. Evaluate checks those four required arguments in order, then an optional
 * cumulative flag at index 4. It builds extended bound and shift settings only when arguments
 * follow that flag. The native result comes back through an out parameter. A zero return byte
 * makes the function return the message from the class's static error buffer instead.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;
using System.Globalization;

namespace CyvaTra
{
    //---------------------------------------------------------------

    public class LantarioPearson6Prob : ICustomFunction
    {
        /// <summary>
        /// Seven descriptors: four required (x, alpha1, alpha2, beta) and three optional.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioPearson6Prob";

        /// <summary>
        /// Four required arguments; index 4 holds the cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 4;
        //---------------------------------------------------------------

        #region // ModelRisk_CoreForLIB.dll
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioPearson6Prob_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPearson6Prob_Core(out double rc, double[] x, int x_count, double alpha1, double alpha2, double beta,
              int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null,
              double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        #endregion

        //---------------------------------------------------------------
        public LantarioPearson6Prob()
        {
            // ConvertEmptyValueToZero is off for every descriptor, so blank cells are not read as
            // zero.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},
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
        /// Static buffer shared by all calls of this function; it goes to the native routine and is
        /// read back on failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ModelRiskParams = null;

            // x is flattened into an array and count before the scalars are looked at.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double alpha1 = 0;
            // alpha1, alpha2 and beta are coerced in that order; the first failure returns at once
            // with its own message.
            if (!Utils.coerce_to_double(parameters[1], ref alpha1))
                return "Error: alpha1 is not valid";

            double alpha2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref alpha2))
                return "Error: alpha2 is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[3], ref beta))
                return "Error: beta is not valid";

            bool bCumulative = false;
            // Example: 4 arguments leave cumulative false; 5 read index 4 as the flag; 6 or 7 also
            // build extended parameters.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1) //  parametryzace Distribution Inputs Editing
                {
                    // Gets the full argument list and base count 4; a failed ReflectDistribBounds
                    // returns its Error text.
                    ModelRiskParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ModelRiskParams.ReflectDistribBounds())
                        return ModelRiskParams.Error;
                }
            }

            // A single-element int array, 1 or 0, because the native side takes the flag by
            // pointer.
            int[] pBoolCumulative = { (bCumulative ? 1 : 0) };

            byte ucResult = 0;
            double y_result = 0;
            if (ModelRiskParams == null)
            {
                // Plain call with null bounds mode, min, max and shift.
                ucResult = LantarioPearson6Prob_Core(out y_result, x, x_count, alpha1, alpha2, beta, pBoolCumulative, null, null, null, null, error_buffer);

            }
            else
            {
                // Shift is passed only if UseShiftValue is set; bounds mode, min and max come from
                // the extended parameters here.
                ucResult = LantarioPearson6Prob_Core(out y_result, x, x_count, alpha1, alpha2, beta, pBoolCumulative,
                  ModelRiskParams.pBoundsMode, ModelRiskParams.pMin, ModelRiskParams.pMax, ModelRiskParams.UseShiftValue ? ModelRiskParams.pShift : null, error_buffer);

                ModelRiskParams = null;
            }

            // A zero return byte means failure; the error text in error_buffer is returned as the
            // cell value.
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
