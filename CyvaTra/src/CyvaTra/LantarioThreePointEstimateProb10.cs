/*
 * Backs a custom worksheet function taking x plus minimum, mode, X and P, whose computation lives
 * in the native LantarioThreePointEstimateProb10_Core export. Evaluate coerces the arguments in
 * order and returns a message at the first invalid one. It then reads an optional Cumulative flag
 * and any further bound settings, and makes one native call. The result comes back through an out
 * double; a zero byte return means failure, and the message is taken from a static buffer shared
 * by all instances.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet.Functions;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;

    public class LantarioThreePointEstimateProb10 : ICustomFunction
    {
        /// <summary>
        /// Five required arguments (x, minimum, mode, X, P) and three optional ones, so five to
        /// eight arguments are accepted. Empty cells are not converted to zero.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioThreePointEstimateProb10";

        public LantarioThreePointEstimateProb10()
        {
            functionParameters = new ParameterInfo[]
                {
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                };
        }

        /// <summary>
        /// Shared by every instance and every evaluation; the native routine writes a message into
        /// it when it reports failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Cumulative sits at parameters[5], and parameters[6] and [7] are read through
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 5;

        #region External functions

        /// <summary>
        /// The byte return is zero on failure; the trailing arrays may be null when no bound or
        /// shift is supplied.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioThreePointEstimateProb10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioThreePointEstimateProb10_Core(out double rc, double[] x, int x_count, double minimum, double mode, double X, double P,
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
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,  // never null
            EvaluationContext context)  // never null
        {
            CDistrExtendedParams ext_param = null;

            double[] x_arr;
            int x_count;
            // x is converted into an array and its element count, and both are passed to the
            // native routine.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_arr, out x_count))
                return "Error: x is not valid";

            // For minimum, mode, X and P only conversion to double is checked here; how they
            // relate to each other, such as minimum against mode, is not checked in this method.
            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[1], ref minimum))
                return "Error: minimum is not valid";

            double mode = 0;
            if (!Utils.coerce_to_double(parameters[2], ref mode))
                return "Error: mode is not valid";

            double X = 0;
            if (!Utils.coerce_to_double(parameters[3], ref X))
                return "Error: X is not valid";

            double P = 0;
            if (!Utils.coerce_to_double(parameters[4], ref P))
                return "Error: P is not valid";
            
            bool Cumulative = false;   // default value
            // Five arguments keep both defaults; six set only Cumulative; seven or eight also
            // build ext_param.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount+1) {
                    // Gets the full list and the Cumulative index. A failing ReflectDistribBounds
                    // returns its Error text and skips the native call.
                    ext_param = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ext_param.ReflectDistribBounds())
                        return ext_param.Error;
                }
            }

            //call C function
            int[] pCumulative = [Cumulative ? 1 : 0];

            byte core_ret_val = 0;
            double rc = 0.0;
            // With no extended settings the four trailing arrays are null. Otherwise shift is
            // included only when UseShiftValue is true. The flag is sent as a one-element int
            // array, 1 or 0.
            if (ext_param == null)
                core_ret_val = LantarioThreePointEstimateProb10_Core(out rc, x_arr, x_count, minimum, mode, X, P, pCumulative, null, null, null, null, error_buffer);
            else
            {
                core_ret_val = LantarioThreePointEstimateProb10_Core(out rc, x_arr, x_count, minimum, mode, X, P, pCumulative, ext_param.pBoundsMode, ext_param.pMin, ext_param.pMax, ext_param.UseShiftValue ? ext_param.pShift : null, error_buffer);
                ext_param = null;
            }
            //call C function END

            if (core_ret_val == 0)
                return Utils.ReturnErrorStr(ref error_buffer);    //return an error if core_ret_val=0 (failure)
            else
            {
                // An exact match with Utils.EVALUATE_RET_ZERO_PROB returns Utils.szero; every
                // other value is returned as the number.
                if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                    return Utils.szero;
                else
                    return rc;
            }
        }

        /// <summary>
        /// Returns the fixed name regardless of culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
