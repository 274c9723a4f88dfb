/*
 * Exposes a Dagum probability function to the DevExpress spreadsheet engine. Evaluate converts x
 * to a double array and coerces the three shape values a, b and p to doubles, then reads an
 * optional cumulative flag and bound arguments. It then calls a native core routine that writes
 * the result into rc. The byte the core returns decides the outcome: 0 sends back the text left in
 * the shared static error_buffer, and anything else returns rc. Invalid arguments are reported as
 * error strings in argument order, so only the first failure is shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioDagumProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDagumProb_Core(out double rc, double[] x, int x_count,
            double a, double b, double p, 
            int[] pCumulative = null, 
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// One static buffer for all calls of this function; the core's message sits here after a 0
        /// return, and Utils.ReturnErrorStr reads it out.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// x plus a, b and p make four required arguments, so the cumulative flag sits at index 4;
        /// CDistrExtendedParams gets the same offset.
        /// </summary>
        public static int BaseParametersCount = 4; //(a,b,p and x)

        private string functionName = "LantarioDagumProb";

        public LantarioDagumProb()
        {
            // Positions must line up with Evaluate's indexes: x at 0, a, b and p at 1 to 3, then
            // the optional cumulative flag and bound arguments.
            functionParameters = new[]
            {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) {ConvertEmptyValueToZero = false},//x
                new ParameterInfo(ParameterType.Number,  ParameterAttributes.None) {ConvertEmptyValueToZero = false},//a
                new ParameterInfo(ParameterType.Number,  ParameterAttributes.None) {ConvertEmptyValueToZero = false},//b
                new ParameterInfo(ParameterType.Number,  ParameterAttributes.None) {ConvertEmptyValueToZero = false},//p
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

            double a = 0;
            // coerce_to_double writes into a through ref only on the path Evaluate trusts; a false
            // return stops evaluation with a per-argument message, and b and p follow the same
            // pattern.
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";

            double b = 0;
            if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: b is not valid";

            double p = 0;
            if (!Utils.coerce_to_double(parameters[3], ref p))
                return "Error: p is not valid";

            bool Cumulative = false;
            // Example: five arguments read only the cumulative flag at index 4; six or seven also
            // build CDistrExtendedParams, whose Error text is returned if ReflectDistribBounds
            // reports false.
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

            // Boolean to int for the native signature: true gives {1}, false or omitted gives {0}.
            int[] p_Cumulative = new int[1] { Cumulative == true ? 1 : 0 };
             
            byte rc_core = 0; double rc = 0;

            // A null pDistExtPars means no bound arguments were given, so null is passed for
            // bounds mode, min, max and shift.
            if (pDistExtPars == null)
            {
                rc_core = LantarioDagumProb_Core(out rc, x, x_count, a, b, p, p_Cumulative, null, null, null, null, error_buffer);
            }
            else
            {
                //in this case we may want to have user-defined bounds for the distribution3, 
                //also shift may be defined by user
                rc_core = LantarioDagumProb_Core(out rc, x, x_count, a, b, p, p_Cumulative, 
                    pDistExtPars.pBoundsMode, pDistExtPars.pMin, pDistExtPars.pMax, 
                    pDistExtPars.UseShiftValue == true ? pDistExtPars.pShift : null, error_buffer);

                pDistExtPars = null;
            }

            // Zero from the core is the only failure signal; rc is returned unchanged otherwise.
            if (rc_core == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            return rc;
        }

        /// <summary>
        /// Ignores culture and always gives the fixed function name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
