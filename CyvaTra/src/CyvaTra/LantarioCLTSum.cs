/*
 * Exposes a volatile four-argument spreadsheet function that validates N, mu, sigma and an
 * optional U, then has a native routine produce one simulated value of the additive CLT
 * approximation of a sum of N components. Evaluate coerces each argument in order and returns the
 * first failure as a text message. On success the native result comes back as a number; on native
 * failure the text written into the shared static error buffer is returned instead.
 */
namespace CyvaTra
{
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using DevExpress.Spreadsheet.Functions;
    using DevExpress.Spreadsheet;

    public class LantarioCLTSum : ICustomFunction
    {
        /// <summary>
        /// Descriptors in call order: N, mu, sigma, then optional U. Empty cells are not turned
        /// into zero, so a blank is never silently read as 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        const string functionName = "LantarioCLTSum";
        #region  #LantarioCLTSum
        /* 
		 =====================================================================================================
		 '   #LantarioCLTSum
		 '   DESCRIPTION   : Simulates a variable determined by the additive CLT approximation of the sum of two/many components.
		 =====================================================================================================
		 */
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioCLTSum_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCLTSum_Core(out double rc, double N, double mu, double sigma, ref double U, int idTwister = -1, byte[] error_bufer = null);

        #endregion
        #region error buffer
        /// <summary>
        /// Static, so one buffer serves every instance and every call. The native routine writes
        /// its error text here, and the buffer is then handed to ReturnErrorStr.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		#endregion

        public LantarioCLTSum()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Number) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        /// <summary>
        /// Volatile makes the spreadsheet re-evaluate the cell on every recalculation, so it gives
        /// a fresh simulated value even when the inputs are unchanged.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // check up type
            int N = 0;
            // N is coerced to an integer, then widened back to double when it is passed to the
            // native call.
            if (!Utils.coerce_to_int(parameters[0], ref N)) return "Error: N is not valid";

            // check up type
            double mu = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mu)) return "Error: mu is not valid";

            // check up type
            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[2], ref sigma)) return "Error: sigma is not valid";

            // -1 is the value sent when U is omitted or blank. For example, =LantarioCLTSum(10, 0,
            // 1) passes U = -1.
            double U = -1;
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.coerce_to_double(parameters[3], ref U)) return "Error: U is not valid";
                }
            }

            byte res = 0;

            double ret;
            // idTwister is fixed at -1. A return code of 0 means failure; any other code means ret
            // holds the result.
            res = LantarioCLTSum_Core(out ret, N, mu, sigma, ref U, -1, error_buffer);
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            
            return ret;

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // return a name of our custom function
            return functionName;
        }
    }
}
