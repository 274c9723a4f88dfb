/*
 * Registers a spreadsheet custom function that checks its worksheet arguments in C# and hands the
 * numeric work to an exported routine in a native library. Evaluate turns the first argument into
 * an array of doubles and coerces mu, sigma and nu. It then reads an optional Cumulative flag and,
 * when more arguments follow, bound settings gathered by CDistrExtendedParams. The native routine
 * writes its result through an out parameter and returns zero on failure, in which case the
 * message is read back from a static byte buffer shared by every instance. Invalid input yields a
 * text message instead of a number.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet.Functions;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;

    public class LantarioStudent3Prob10 : ICustomFunction
    {
        /// <summary>
        /// Declared signature is x, then three required numbers, then three optional ones, so a
        /// call takes four to seven arguments. Empty cells are not turned into zero before Evaluate
        /// sees them.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioStudent3Prob10";

        public LantarioStudent3Prob10()
        {
            functionParameters = new ParameterInfo[]
                {
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                };
        }

        /// <summary>
        /// Static, so every instance and every evaluation share one buffer. The native routine
        /// writes into it, and Evaluate reads it right after a zero return.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Count of required arguments, and also the index of the Cumulative argument; everything
        /// from this index on is optional.
        /// </summary>
        public static int BaseParametersCount = 4;

        #region External functions

        /// <summary>
        /// A zero byte means failure and a nonzero byte means success. The bound, minimum, maximum
        /// and shift arrays may be null when they are not used.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioStudent3Prob10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStudent3Prob10_Core(out double rc, double[] x, int x_count, double mu, double sigma, double nu,
                                                    [Optional, In] int[]? pCumulative,
                                                    [Optional, In] int[]? pBoundsMode, [Optional, In] double[]? pMin, [Optional, In] double[]? pMax, [Optional, In] double[]? pShiftValue, [Optional, Out] byte[]? error_bufer);
        #endregion

        #region ICustomFunction Members

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            // Not volatile, so the engine need not recalculate the cell unless its inputs change.
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,  // never null
            EvaluationContext context)  // never null
        {
            CDistrExtendedParams ext_param = null;

            double[] x_arr;
            int x_count;
            // Arguments are checked in the order x, mu, sigma, nu, and the first one that fails
            // decides the message.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_arr, out x_count))
                return "Error: x is not valid";

            double mu = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mu))
                return "Error: mu is not valid";

            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[2], ref sigma))
                return "Error: sigma is not valid";

            double nu = 0;
            if (!Utils.coerce_to_double(parameters[3], ref nu))
                return "Error: nu is not valid";

            bool Cumulative = false;   // default value
            // With four arguments Cumulative stays false; with five only the flag is read; with
            // six or seven the remaining arguments are also parsed as bound settings.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the whole list and the Cumulative index. If ReflectDistribBounds
                    // fails, its Error text is returned and no native call is made.
                    ext_param = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ext_param.ReflectDistribBounds())
                        return ext_param.Error;
                }                    
            }
            //OTHER PARAMS VERIFICATION END

            //call C function
            int[] pCumulative = [Cumulative ? 1 : 0];

            byte core_ret_val = 0;
            double rc = 0.0;
            // Without extended settings the four trailing array slots are passed as null.
            // Otherwise the shift array is sent only when UseShiftValue is set. Cumulative travels
            // as a one-element int array holding 1 or 0.
            if (ext_param == null)
                core_ret_val = LantarioStudent3Prob10_Core(out rc, x_arr, x_count, mu, sigma, nu, pCumulative, null, null, null, null, error_buffer);
            else
            {
                core_ret_val = LantarioStudent3Prob10_Core(out rc, x_arr, x_count, mu, sigma, nu, pCumulative, ext_param.pBoundsMode, ext_param.pMin, ext_param.pMax, ext_param.UseShiftValue ? ext_param.pShift : null, error_buffer);
                ext_param = null;
            }
            //call C function END

            if (core_ret_val == 0)
                return Utils.ReturnErrorStr(ref error_buffer);    //return an error if core_ret_val=0 (failure)
            else
            {
                // A result exactly equal to Utils.EVALUATE_RET_ZERO_PROB is replaced by
                // Utils.szero; any other value is returned as the number.
                if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                    return  Utils.szero;
                else
                    return rc;
            }
        }

        /// <summary>
        /// Returns the same name whatever the culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
