/*
 * Exposes a native probability routine as a spreadsheet function with two required arguments, x
 * and nu, and up to three optional ones. Evaluate validates them in order, returning an error
 * string as the cell value at the first bad one, and passes the converted values to
 * LantarioChiProb_Core. The native call reports success through its byte return value. On zero,
 * the text it left in the class-wide static error buffer is returned instead of a number.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;
    #region custom functions

    public class LantarioChiProb : ICustomFunction
    {
        #region

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// rc receives the result, and the return byte is 0 on failure. Optional pointer arguments
        /// default to null.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioChiProb_Core(out double rc, double[] x, int x_count, double nu, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        #endregion
        #region

        private string functionName = "LantarioChiProb";

        public LantarioChiProb()
        {
            // Two required entries and three optional ones, so 2 to 5 arguments are accepted.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo( ParameterType.Array, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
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
            // x is read as a one-dimensional array, and x_count is passed to the native call
            // alongside it.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";
            double nu = 0;
            if (!Utils.coerce_to_double(parameters[1], ref nu))
                return "Error: nu is not valid";

            bool Cumulative = false;
            // Because BaseParametersCount is 2, a third argument is the cumulative flag, and a
            // fourth or fifth triggers bounds parsing from index 2.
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
            int[] iCumulative = new[] { Cumulative ? 1 : 0 };
            byte coreResult = 0;
            double res = 0;
            // Without bounds the four bounds pointers are null. With them, the shift array is
            // added only when UseShiftValue is true.
            if(bounds_params is null)
            {
                coreResult = LantarioChiProb_Core(out (res), x, x_count, nu,  iCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                coreResult = LantarioChiProb_Core(out (res), x, x_count, nu,  iCumulative , bounds_params.pBoundsMode, bounds_params.pMin, bounds_params.pMax, bounds_params.UseShiftValue ? bounds_params.pShift : null, error_buffer);
                bounds_params = null;
            }
            // Zero from the core means failure, with the reason in error_buffer.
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
        /// <summary>
        /// Shared by all evaluations of this class, not allocated per call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public static int BaseParametersCount = 2; // these are the parameters that are in the basic fumnction
    } // class
    #endregion
} // namespace
