/*
 * Same pattern with a single shape argument. Evaluate turns the first argument into a double array
 * with its count, coerces nu, then optionally reads Cumulative and bound settings before calling
 * the native LantarioStudentProb10_Core export. A zero return from the export means failure, and
 * the message comes from the shared static error_buffer. Otherwise the out value rc is returned,
 * with one sentinel value swapped for Utils.szero.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet.Functions;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;

    public class LantarioStudentProb10 : ICustomFunction
    {
        /// <summary>
        /// Two required arguments, x and nu, followed by three optional ones, so two to five
        /// arguments are accepted.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioStudentProb10";

        public LantarioStudentProb10()
        {
            functionParameters = new ParameterInfo[]
                {
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                };
        }

        /// <summary>
        /// One buffer for the whole class, shared across calls and overwritten by each native call
        /// that writes a message.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Index where the optional arguments start: parameters[2] is Cumulative, and indexes 3 and
        /// 4 are read through CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;

        #region External functions

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioStudentProb10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStudentProb10_Core(out double rc, double[] x, int x_count, double nu,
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
            // An argument that cannot become a one-dimensional double array stops evaluation
            // before nu is checked.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_arr, out x_count))
                return "Error: x is not valid";

            double nu = 0;
            if (!Utils.coerce_to_double(parameters[1], ref nu))
                return "Error: nu is not valid";

            bool Cumulative = false;   // default value
            // A two-argument call keeps both defaults. A three-argument call reads only the flag.
            // Four or five arguments also build ext_param.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount+1) {
                    ext_param = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ext_param.ReflectDistribBounds())
                        return ext_param.Error;
                }                
            }

            //call C function
            int[] pCumulative = [Cumulative ? 1 : 0];

            byte core_ret_val = 0;
            double rc = 0.0;
            // ext_param stays null whenever it was never built, so this branch covers both the
            // two- and three-argument calls.
            if (ext_param == null)
                core_ret_val = LantarioStudentProb10_Core(out rc, x_arr, x_count, nu, pCumulative, null, null, null, null, error_buffer);
            else
            {
                core_ret_val = LantarioStudentProb10_Core(out rc, x_arr, x_count, nu, pCumulative, ext_param.pBoundsMode, ext_param.pMin, ext_param.pMax, ext_param.UseShiftValue ? ext_param.pShift : null, error_buffer);
                ext_param = null;
            }
            //call C function END

            if (core_ret_val == 0)
                return  Utils.ReturnErrorStr(ref error_buffer);    //return an error if core_ret_val=0 (failure)
            else
            {
                // Uses exact equality against the sentinel; any other value, including 0, is
                // returned unchanged.
                if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                    return Utils.szero;
                else
                    return rc;
            }
        }

        /// <summary>
        /// The culture is ignored.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
