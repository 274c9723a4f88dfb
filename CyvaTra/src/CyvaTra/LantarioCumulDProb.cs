/*
 * Wraps LantarioCumulDProb_Core as a spreadsheet function with five required arguments (x, min,
 * max, values, probabilities) and up to three optional ones: a cumulative flag and bounds
 * settings. Evaluate validates the inputs in order and returns an error string as the cell value
 * as soon as one fails, including when the values and probabilities arrays differ in length. Valid
 * input is forwarded to the native routine. Its byte result chooses between the double written
 * through rc and an error message read from a buffer shared by all calls of this class.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;
    #region custom functions

    public class LantarioCumulDProb : ICustomFunction
    {
        #region
        
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Optional trailing pointers default to null, so a caller may leave out the cumulative
        /// flag, bounds and error buffer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCumulDProb_Core(out double rc, double[] x, int x_count, double min, double max, double[] values, int values_count, double[] probabilities, int probabilities_count, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);


        #endregion
        #region
        private string functionName = "LantarioCumulDProb";

        public LantarioCumulDProb()
        {
            // The entry order fixes the argument positions Evaluate reads: 0 x, 1 min, 2 max, 3
            // values, 4 probabilities, and 5 to 7 optional.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo( ParameterType.Array, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Floating, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Floating, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Array, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Array, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Floating, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Floating, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Floating, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
            };
        }
        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Floating;

        /// <summary>
        /// Non-volatile, so the engine re-evaluates only when an input changes.
        /// </summary>
        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? bounds_params = null;
            double[] x;
            int x_count;
            // Each conversion helper reports failure through its bool result. The first false ends
            // the evaluation with a message naming the argument.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";
            double min = 0;
            if (!Utils.coerce_to_double(parameters[1], ref min))
                return "Error: min is not valid";
            double max = 0;
            if (!Utils.coerce_to_double(parameters[2], ref max))
                return "Error: max is not valid";
            double[] values;
            int values_count;
            if (! CDigitsArray.InitArray(parameters[3], out values, out values_count, false))
            {
                return "Error: values is not valid";
            }
            double[] probabilities;
            int probabilities_count;
            if (! CDigitsArray.InitArray(parameters[4], out probabilities , out probabilities_count, false))
            {
                return "Error: probabilities is not valid";
            }
            // Example: a 5-cell values range with a 5-cell probabilities range passes, while 5
            // against 4 stops here before any native call.
            if (values_count != probabilities_count)
                return "Error: Values and Probabilities arrays must be same size";

            bool Cumulative = false;
            // With eight arguments, parameters[5] is the cumulative flag and CDistrExtendedParams
            // reads the bounds starting at index 5. Six arguments give the flag only.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: CumulDtive is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    bounds_params = new CDistrExtendedParams(parameters, BaseParametersCount);
                    if (!bounds_params.ReflectDistribBounds())
                        return bounds_params.Error!;
                }
            }
            // The flag crosses to the native side as a one-element int array holding 1 or 0.
            int[] iCumulative = new[] { Cumulative ? 1 : 0 };
            byte coreResult = 0;
            double res = 0;
            if(bounds_params is null)
            {
                coreResult = LantarioCumulDProb_Core(out (res), x, x_count, min,  max,  values,  values_count,  probabilities,  probabilities_count,  iCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                coreResult = LantarioCumulDProb_Core(out (res), x, x_count, min,  max,  values,  values_count,  probabilities,  probabilities_count,  iCumulative , bounds_params.pBoundsMode, bounds_params.pMin, bounds_params.pMax, bounds_params.UseShiftValue ? bounds_params.pShift : null, error_buffer);
                bounds_params = null;
            }
            // A zero byte is failure, and error_buffer then holds the text returned to the cell.
            if (coreResult == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return res;
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of required arguments, reused as the index of the first optional one.
        /// </summary>
        public static int BaseParametersCount = 5; // these are the parameters that are in the basic fumnction
    } // class
    #endregion
} // namespace
