/*
 * Wraps a native probability routine as a spreadsheet function taking x, n, alpha and beta, with
 * optional cumulative and bound arguments. Evaluate validates the arguments in order and returns
 * an error string at the first failure. It then forwards the numbers, a one-element cumulative
 * flag array and any extended arrays to LantarioBetaBinomialProb_Core. A zero return from the
 * native call makes Evaluate return the text held in the static error buffer, and any other return
 * gives the out value.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioBetaBinomialProb : ICustomFunction
    {
        /// <summary>
        /// Four arguments are required, so index 4 is the cumulative flag and index 5 onward holds
        /// the bound arguments.
        /// </summary>
        public static int BaseParametersCount = 4;

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// rc receives the computed value. The return byte is 0 on failure, in which case
        /// error_bufer holds the message.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioBetaBinomialProb_Core")]
        public static extern byte LantarioBetaBinomialProb_Core(out double rc, double[] x, int x_count, double n, double alpha, double beta, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        /// <summary>
        /// Shared by every instance of this class because it is static.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioBetaBinomialProb";

        public LantarioBetaBinomialProb()
        {
            // Entries must stay aligned with the indexes used in Evaluate. With
            // ConvertEmptyValueToZero off, an empty cell is not silently read as 0.
            this.functionParameters = new ParameterInfo[] { 
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // array or value x
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // number of trials n 
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // shape parameter alpha
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // shape parameter beta
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // optional Cumulative
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // optional min bound
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //  optional max bound

            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Number;
            }
        }

        /// <summary>
        /// Not volatile, so the cell recalculates only when its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// For example, 5 arguments set only the cumulative flag, while 6 or 7 also create
        /// CDistrExtendedParams from index 4, whose ReflectDistribBounds check must succeed.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double[] v;
            int v_count;
            CDistrExtendedParams pSpecialParams = null;

            // v_count tells the native routine how many entries of v to read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out v, out v_count))
                return "Error: x is not valid";
            double n = 0;
            if (!Utils.coerce_to_double(parameters[1], ref n))
                return "Error: n is not valid";
            double a = 0;
            if (!Utils.coerce_to_double(parameters[2], ref a))
                return "Error: alpha is not valid";
            double b = 0;
            if (!Utils.coerce_to_double(parameters[3], ref b))
                return "Error: beta is not valid";
            // Defaults to false when the optional argument is missing.
            bool pC = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pC))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // special params
                    pSpecialParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // On failure, the message that CDistrExtendedParams recorded is returned as
                    // the result.
                    if (!pSpecialParams.ReflectDistribBounds())
                        return pSpecialParams.Error;
                }
            }
            // Passed by array to match the int[] native parameter, with 1 for true and 0 for
            // false.
            int[] C = new int[] { pC ? 1 : 0 };
            byte success = 0;
            double val = 0;
            if (pSpecialParams == null)
            {
                success = LantarioBetaBinomialProb_Core(out val, v, v_count, n, a, b, C, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift is sent only when UseShiftValue is set, and null is sent otherwise.
                success = LantarioBetaBinomialProb_Core(out val, v, v_count, n, a, b, C, pSpecialParams.pBoundsMode, pSpecialParams.pMin, pSpecialParams.pMax, pSpecialParams.UseShiftValue ? pSpecialParams.pShift : null, error_buffer);
                pSpecialParams = null;
            }
            // Zero means failure, so the text comes from the error buffer instead of val.
            if (success == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            return val;
        }


        /// <summary>
        /// Returns the same name regardless of culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
