/*
 * Provides a spreadsheet function that validates an x range and the numbers alpha and beta, then
 * gets its value from the native LantarioZTPolyaProb10_Core routine. Evaluate checks each argument
 * in order, returning a text that names the first one that fails. An optional cumulative flag, and
 * bound and shift arrays from CDistrExtendedParams when more arguments follow, are forwarded too.
 * A return code of 0 makes the function return the message left in the static error_buffer, shared
 * across all instances, and one sentinel result is returned as Utils.szero.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

#nullable enable

namespace CyvaTra
{
    public class LantarioZTPolyaProb10: ICustomFunction
    {
        /// <summary>
        /// Error text from the native routine lands here and is read only after a return code of 0;
        /// all instances share it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Output goes to rc, success to the byte return code; Evaluate passes null for each
        /// optional array it has no value for.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZTPolyaProb10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTPolyaProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        /// <summary>
        /// x, alpha and beta. This is also the index of the cumulative flag: with 4 arguments it is
        /// parameters[3], and 5 or 6 arguments bring bound settings too.
        /// </summary>
        public static int BaseParametersCount = 2 + 1;

        string functionName = "LantarioZTPolyaProb10";

        public LantarioZTPolyaProb10() 
        {
            // Six slots: x range, alpha, beta and three optional numbers, each keeping an empty
            // cell empty rather than 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.ArrayOfValuesOrReferences){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}
            };
        }

        public string Name
        {
            get { return functionName; }
        }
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

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distrExtendedParams = null;


            // Validation stops at the first bad argument and returns its error text; the native
            // routine runs only after all checks pass.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            bool bCumulative = false;

            if (parameters.Count > BaseParametersCount) //!< 0 item is an array not a parameter
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                // A sixth or later argument means bound settings are present; if they cannot be
                // applied their own error text is returned.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtendedParams.ReflectDistribBounds())
                        return distrExtendedParams.Error;
                }
            }


            // The native signature takes the flag by pointer, so it is wrapped in a one-element
            // array of 1 or 0.
            int[] argCummulative = new int[1] { bCumulative ? 1 : 0 };
            byte retCode = 0;
            double result = 0;
            // All four bound and shift arrays are null without extended settings; with them, the
            // shift array is sent only when UseShiftValue is set.
            if (distrExtendedParams == null)
            {
                retCode = LantarioZTPolyaProb10_Core(out result, x, x_count, alpha, beta, argCummulative, null, null, null, null, error_buffer);
            }
            else
            {
                retCode = LantarioZTPolyaProb10_Core(out result, x, x_count, alpha, beta, argCummulative, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax, (distrExtendedParams.UseShiftValue ? distrExtendedParams.pShift : null), error_buffer);
                distrExtendedParams = null;
            }

            // 0 means the call failed; the text from error_buffer replaces the number.
            if (retCode == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // Utils.szero is returned in place of this sentinel value.
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return result;
        }

        /// <summary>
        /// The same name is returned whatever the culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
