/*
 * Exposes an Erf probability function to the DevExpress spreadsheet engine. Evaluate converts x to
 * a double array and coerces the single parameter h. It reads an optional cumulative flag and,
 * when more arguments follow, bound and shift settings through CDistrExtendedParams. It then calls
 * a native core routine that writes the result into rc. A zero return byte makes the result the
 * message from the static error_buffer that all calls of this class share, and any other byte
 * returns rc.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioErfProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErfProb_Core(out double rc, double[] x, int x_count,
            double h, 
            int[] pCumulative = null, 
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Static, so calls of this function share it; the core leaves its message here when it
        /// returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// x and h are the only required arguments, so the cumulative flag sits at index 2 and
        /// CDistrExtendedParams uses 2 as its offset.
        /// </summary>
        public static int BaseParametersCount = 2; //(h and x)

        private string functionName = "LantarioErfProb";

        public LantarioErfProb()
        {
            // x at 0 and h at 1, then three optional numbers for the cumulative flag and bounds.
            functionParameters = new[]
            {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) {ConvertEmptyValueToZero = false},//x
                new ParameterInfo(ParameterType.Number,  ParameterAttributes.None) {ConvertEmptyValueToZero = false},//h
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

            double h = 0;
            // A failed coercion of h ends evaluation with a named error before any optional
            // argument is read.
            if (!Utils.coerce_to_double(parameters[1], ref h))
                return "Error: h is not valid";


            bool Cumulative = false;
            // Two arguments keep Cumulative false; three read only the flag; four or five also
            // parse bounds, and a false ReflectDistribBounds returns its Error text.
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

            // True maps to {1} and false or omitted to {0}, the int form the core's signature
            // takes.
            int[] p_Cumulative = new int[1] { Cumulative == true ? 1 : 0 };
             
            byte rc_core = 0; double rc = 0;

            // No extended parameters means the four bound and shift arrays are passed as null.
            if (pDistExtPars == null)
            {
                rc_core = LantarioErfProb_Core(out rc, x, x_count, h, p_Cumulative, null, null, null, null, error_buffer);
            }
            else
            {
                //in this case we may want to have user-defined bounds for the distribution3, 
                //also shift may be defined by user
                rc_core = LantarioErfProb_Core(out rc, x, x_count, h, p_Cumulative, 
                    pDistExtPars.pBoundsMode, pDistExtPars.pMin, pDistExtPars.pMax, 
                    pDistExtPars.UseShiftValue == true ? pDistExtPars.pShift : null, error_buffer);

                pDistExtPars = null;
            }

            // rc is meaningful only when the core returns a nonzero byte.
            if (rc_core == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            return rc;
        }

        /// <summary>
        /// The name does not vary with culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
