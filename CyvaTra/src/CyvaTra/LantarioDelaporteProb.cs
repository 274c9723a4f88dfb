/*
 * Exposes a Delaporte probability function to the DevExpress spreadsheet engine. Evaluate
 * validates x as a double array and coerces alpha, beta and lambda to doubles. It reads the
 * optional cumulative flag and, when more arguments follow, the bound and shift settings through
 * CDistrExtendedParams. All of these go to a native core routine in one call, and the result comes
 * back through the out parameter rc. A zero return byte switches the result to the error text the
 * core left in the static error_buffer, which all calls of this class share.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioDelaporteProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDelaporteProb_Core(out double rc, double[] x, int x_count,
            double alpha, double beta, double lambda, 
            int[] pCumulative = null, 
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Shared by every call because it is static; it holds the core's error message after a 0
        /// return and is sized by Utils.ERROR_BUFFERS_SIZE.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// x plus alpha, beta and lambda make four required arguments; this value is both the
        /// cumulative flag's index and the offset for CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 4; //(alpha,beta,lambda and x)

        private string functionName = "LantarioDelaporteProb";

        public LantarioDelaporteProb()
        {
            // Array order defines argument order: x, alpha, beta, lambda, then three optional
            // numbers for the cumulative flag and bounds.
            functionParameters = new[]
            {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) {ConvertEmptyValueToZero = false},//x
                new ParameterInfo(ParameterType.Number,  ParameterAttributes.None) {ConvertEmptyValueToZero = false},//alpha
                new ParameterInfo(ParameterType.Number,  ParameterAttributes.None) {ConvertEmptyValueToZero = false},//beta
                new ParameterInfo(ParameterType.Number,  ParameterAttributes.None) {ConvertEmptyValueToZero = false},//lambda
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},//Cumul
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},//Boun
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false} //Min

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
            CDistrExtendedParams pDistExtPars = null;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double alpha = 0;
            // Each scalar is coerced separately so the error names the first bad one; for example,
            // a text alpha returns "Error: alpha is not valid" before beta is looked at.
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            double lambda = 0;
            if (!Utils.coerce_to_double(parameters[3], ref lambda))
                return "Error: lambda is not valid";

            bool Cumulative = false;
            // Four arguments skip this block and keep Cumulative false; five read only the flag;
            // six or seven also parse bounds, and a failed ReflectDistribBounds returns its Error
            // text.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    pDistExtPars = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!pDistExtPars.ReflectDistribBounds())
                        return pDistExtPars.Error;
                }
            }

            // The native side expects the flag as an int in a one-element array: 1 for true, 0 for
            // false.
            int[] p_Cumulative = new int[1] { Cumulative == true ? 1 : 0 };
             
            byte rc_core = 0; double rc = 0;

            // Both branches pass the same core arguments; only the four bound and shift arrays
            // differ, being null here.
            if (pDistExtPars == null)
            {
                rc_core = LantarioDelaporteProb_Core(out rc, x, x_count, alpha, beta, lambda, p_Cumulative, null, null, null, null, error_buffer);
            }
            else
            {
                //in this case we may want to have user-defined bounds for the distribution3, 
                //also shift may be defined by user
                rc_core = LantarioDelaporteProb_Core(out rc, x, x_count, alpha, beta, lambda, p_Cumulative, 
                    pDistExtPars.pBoundsMode, pDistExtPars.pMin, pDistExtPars.pMax, 
                    pDistExtPars.UseShiftValue == true ? pDistExtPars.pShift : null, error_buffer);

                pDistExtPars = null;
            }

            // A 0 return means the buffer holds the message and rc is discarded.
            if (rc_core == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            return rc;
        }

        /// <summary>
        /// Culture has no effect on the reported name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
