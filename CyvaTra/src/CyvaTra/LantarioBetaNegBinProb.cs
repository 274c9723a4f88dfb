/*
 * Wraps a native probability routine as a spreadsheet function taking x, s, alpha and beta, with
 * optional cumulative and bound arguments. Evaluate reads the arguments in order, and any that
 * fail to convert end the call with an error string. The numbers, a one-element cumulative flag
 * array and, when present, the extended bound arrays go to LantarioBetaNegBinProb_Core. A zero
 * return makes Evaluate return the message from the static error buffer, and otherwise it returns
 * the out value.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioBetaNegBinProb : ICustomFunction
    {
        /// <summary>
        /// Four required arguments, so the cumulative flag sits at index 4 and bound arguments
        /// start at index 5.
        /// </summary>
        public static int BaseParametersCount = 4;

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// rc receives the result. A 0 return means failure, with the message written into
        /// error_bufer, and null trailing arrays mean those options are unused.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioBetaNegBinProb_Core")]
        public static extern byte LantarioBetaNegBinProb_Core(out double rc, double[] x, int x_count, double s, double alpha, double beta, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        /// <summary>
        /// Static, so all instances of this class share this error buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioBetaNegBinProb";

        public LantarioBetaNegBinProb()
        {
            // This order must match the indexes read in Evaluate. An empty cell stays empty
            // instead of becoming 0.
            this.functionParameters = new ParameterInfo[] { 
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // array or value x
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // number of successes s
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
        /// Not volatile, so the cell recomputes only when its arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// For example, 5 arguments read just the cumulative flag, while 6 or 7 also build
        /// CDistrExtendedParams from index 4, and a failed ReflectDistribBounds ends the call with
        /// its Error text.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double[] v;
            int v_count;
            CDistrExtendedParams pSpecialParams = null;

            // v_count is passed along so the native side knows the length of v.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out v, out v_count))
                return "Error: x is not valid";
            double s = 0;
            if (!Utils.coerce_to_double(parameters[1], ref s))
                return "Error: s is not valid";
            double a = 0;
            if (!Utils.coerce_to_double(parameters[2], ref a))
                return "Error: alpha is not valid";
            double b = 0;
            if (!Utils.coerce_to_double(parameters[3], ref b))
                return "Error: beta is not valid";
            // Defaults to false when the cumulative argument is omitted.
            bool pC = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pC))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // special params
                    pSpecialParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pSpecialParams.ReflectDistribBounds())
                        return pSpecialParams.Error;
                }
            }
            // The flag is sent as an int array, with 1 for true and 0 for false.
            int[] C = new int[] { pC ? 1 : 0 };
            byte success = 0;
            double val = 0;
            // Without extended arguments, the four optional arrays are passed as null.
            if (pSpecialParams == null)
            {
                success = LantarioBetaNegBinProb_Core(out val, v, v_count, s, a, b, C, null, null, null, null, error_buffer);
            }
            else
            {
                // pShift is forwarded only when UseShiftValue is set.
                success = LantarioBetaNegBinProb_Core(out val, v, v_count, s, a, b, C, pSpecialParams.pBoundsMode, pSpecialParams.pMin, pSpecialParams.pMax, pSpecialParams.UseShiftValue ? pSpecialParams.pShift : null, error_buffer);
                pSpecialParams = null;
            }
            // A zero byte means failure, so the buffered text replaces val.
            if (success == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            return val;
        }


        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
