/*
 * Wraps a native routine taking x and the two numbers b and q as a spreadsheet custom function,
 * with an optional cumulative flag and further optional arguments for bounds and shift. Evaluate
 * validates in order and chooses between a plain and an extended native call. It turns a zero
 * return byte into the error text held in the class's static buffer.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;
using System.Globalization;

namespace CyvaTra
{
    //---------------------------------------------------------------

    public class LantarioPareto2Prob : ICustomFunction
    {
        /// <summary>
        /// Six descriptors: x, b and q required, then three optional arguments starting with the
        /// cumulative flag.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioPareto2Prob";

        /// <summary>
        /// Counts x, b and q; the same number doubles as the index of the cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 3;
        //---------------------------------------------------------------

        #region // ModelRisk_CoreForLIB.dll
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioPareto2Prob_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPareto2Prob_Core(out double rc, double[] x, int x_count, double b, double q,
              int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null,
              double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        #endregion

        //---------------------------------------------------------------
        public LantarioPareto2Prob()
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
        /// Not volatile: the spreadsheet recalculates it only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Shared by every call of this class because it is static; it is passed to the native
        /// routine and read back on failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ModelRiskParams = null;

            // x becomes a double array plus count; if that fails, nothing else is examined.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double b = 0;
            // b is checked before q, so when both are bad only b's message appears.
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: b is not valid";

            double q = 0;
            if (!Utils.coerce_to_double(parameters[2], ref q))
                return "Error: q is not valid";

            bool bCumulative = false;
            // With 3 arguments cumulative stays false and no extended parameters exist; 4 reads
            // index 3 as the flag; 5 or 6 also build extended parameters.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1) //  parametryzace Distribution Inputs Editing
                {
                    ModelRiskParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failed bounds check returns the helper's Error text before any native
                    // call.
                    if (!ModelRiskParams.ReflectDistribBounds())
                        return ModelRiskParams.Error;
                }
            }

            // A one-element array carries the flag to native code by pointer, as 1 or 0.
            int[] pBoolCumulative = { (bCumulative ? 1 : 0) };

            byte ucResult = 0;
            double y_result = 0;
            if (ModelRiskParams == null)
            {
                // Plain call: bounds mode, min, max and shift go as null.
                ucResult = LantarioPareto2Prob_Core(out y_result, x, x_count, b, q, pBoolCumulative, null, null, null, null, error_buffer);

            }
            else
            {
                // Shift values are forwarded only when UseShiftValue is true.
                ucResult = LantarioPareto2Prob_Core(out y_result, x, x_count, b, q, pBoolCumulative,
                  ModelRiskParams.pBoundsMode, ModelRiskParams.pMin, ModelRiskParams.pMax, ModelRiskParams.UseShiftValue ? ModelRiskParams.pShift : null, error_buffer);

                ModelRiskParams = null;
            }

            // Zero means the native routine failed; its message is read back from error_buffer.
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
