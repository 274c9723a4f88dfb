/*
 * Makes a native routine over x, alpha and beta callable from spreadsheet cells. Evaluate coerces
 * the arguments one by one and reads an optional cumulative flag. It adds extended bound and shift
 * settings only when arguments follow that flag. It returns the native out value, or text when a
 * step or the native call fails.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;
using System.Globalization;

namespace CyvaTra
{
    //---------------------------------------------------------------

    public class LantarioPearson5Prob : ICustomFunction
    {
        /// <summary>
        /// x, alpha and beta are required; the three trailing descriptors are optional.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioPearson5Prob";

        /// <summary>
        /// Also the position of the cumulative flag in the argument list.
        /// </summary>
        public static int BaseParametersCount = 3;
        //---------------------------------------------------------------

        #region // ModelRisk_CoreForLIB.dll
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioPearson5Prob_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPearson5Prob_Core(out double rc, double[] x, int x_count, double alpha, double beta,
              int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null,
              double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        #endregion

        //---------------------------------------------------------------
        public LantarioPearson5Prob()
        {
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

        /// <summary>
        /// Volatile is false, so the cell is recalculated only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Static: every evaluation of this function shares this one native error buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ModelRiskParams = null;

            // Produces the array and element count that are later passed to the native routine as
            // a pair.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double alpha = 0;
            // alpha is coerced before beta; evaluation stops at the first that cannot be coerced.
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            bool bCumulative = false;
            // With 3 arguments there is no flag and no extended parameters; with 4 the flag is
            // read from index 3; with 5 or 6 there is a flag plus extended parameters.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1) //  parametryzace Distribution Inputs Editing
                {
                    // Takes the full argument list and base count 3; when bounds cannot be
                    // reflected, its Error text is returned as the result.
                    ModelRiskParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ModelRiskParams.ReflectDistribBounds())
                        return ModelRiskParams.Error;
                }
            }

            // The native routine reads the flag through a pointer, so it is held in a one-element
            // int array, 1 or 0.
            int[] pBoolCumulative = { (bCumulative ? 1 : 0) };

            byte ucResult = 0;
            double y_result = 0;
            if (ModelRiskParams == null)
            {
                // Plain path: the four extended slots are null.
                ucResult = LantarioPearson5Prob_Core(out y_result, x, x_count, alpha, beta, pBoolCumulative, null, null, null, null, error_buffer);

            }
            else
            {
                // pShift goes to native code only when UseShiftValue is true; otherwise that slot
                // is null.
                ucResult = LantarioPearson5Prob_Core(out y_result, x, x_count, alpha, beta, pBoolCumulative,
                  ModelRiskParams.pBoundsMode, ModelRiskParams.pMin, ModelRiskParams.pMax, ModelRiskParams.UseShiftValue ? ModelRiskParams.pShift : null, error_buffer);

                ModelRiskParams = null;
            }

            // A zero return byte signals failure, reported through the text read from
            // error_buffer.
            if (0 == ucResult)
                return Utils.ReturnErrorStr(ref error_buffer);

            // On success this is the out value from the native routine.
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
