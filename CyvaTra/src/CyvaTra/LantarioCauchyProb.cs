/*
 * Exposes a native probability routine as a spreadsheet function taking x, a and b plus up to
 * three optional arguments. Evaluate converts each argument in order and, at the first one that
 * fails, returns an error string as the cell value. Otherwise it forwards the converted values to
 * LantarioCauchyProb_Core. A zero byte from that call means failure, and the message is then read
 * from a static buffer shared by every call of this class.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;
    #region custom functions

    public class LantarioCauchyProb : ICustomFunction
    {
        #region

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Writes the result through rc and returns 0 on failure, leaving error text in
        /// error_bufer. The trailing pointers are null when there is nothing to pass for them.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCauchyProb_Core(out double rc, double[] x, int x_count, double a, double b, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        #endregion
        #region

        private string functionName = "LantarioCauchyProb";

        public LantarioCauchyProb()
        {
            // Three required entries then three optional ones, so a call takes 3 to 6 arguments.
            // ConvertEmptyValueToZero is false, so an empty cell is not passed as zero.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo( ParameterType.Array, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Floating, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Floating, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Floating, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Floating, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo( ParameterType.Floating, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
            };
        }
        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Floating;

        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? bounds_params = null;
            double[] x;
            int x_count;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";
            double a = 0;
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";
            double b = 0;
            if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: b is not valid";

            bool Cumulative = false;
            // With 4 arguments only parameters[3] is read, as the cumulative flag. With 5 or 6,
            // the extra ones are also parsed by CDistrExtendedParams starting at index 3.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    bounds_params = new CDistrExtendedParams(parameters, BaseParametersCount);
                    if (!bounds_params.ReflectDistribBounds())
                        return bounds_params.Error!;
                }
            }
            // The native side takes the flag as a one-element int array: 1 for true, 0 for false.
            int[] iCumulative = new[] { Cumulative ? 1 : 0 };
            byte coreResult = 0;
            double res = 0;
            if(bounds_params is null)
            {
                coreResult = LantarioCauchyProb_Core(out (res), x, x_count, a,  b,  iCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array goes through only when UseShiftValue is set; otherwise the
                // native side gets null.
                coreResult = LantarioCauchyProb_Core(out (res), x, x_count, a,  b,  iCumulative , bounds_params.pBoundsMode, bounds_params.pMin, bounds_params.pMax, bounds_params.UseShiftValue ? bounds_params.pShift : null, error_buffer);
                bounds_params = null;
            }
            if (coreResult == 0)
            {
                // Failure text written by the native call into error_buffer becomes the returned
                // cell value.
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
        /// Count of required arguments, also used as the index of the cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 3; // these are the parameters that are in the basic fumnction
    } // class
    #endregion
} // namespace
