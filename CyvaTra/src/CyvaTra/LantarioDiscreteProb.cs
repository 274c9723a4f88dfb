/*
 * Exposes a Discrete probability function to the DevExpress spreadsheet engine. Evaluate converts
 * x, a values array and a probabilities array to double arrays, and checks that the two lists have
 * the same count. It then reads an optional cumulative flag and bound arguments and calls a native
 * core routine that writes its result into rc. Every failure before the native call comes back as
 * an error string. After the call, a zero return byte means the result is the message taken from
 * the static error_buffer that all calls share.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioDiscreteProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// values_count and probabilities_count are passed separately, and the caller makes them
        /// equal. pCumulative is the cumulative flag.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDiscreteProb_Core(out double rc, double[] x, int x_count,
            double[] values, int values_count,
            double[] probabilities, int probabilities_count,
            int[] pCumulative = null, 
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// One static buffer reused across calls; after a 0 return from the core, its contents
        /// become the cell's error text.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// x, values and probabilities are the three required arguments, so the cumulative flag is
        /// at index 3 and CDistrExtendedParams starts from that offset.
        /// </summary>
        public static int BaseParametersCount = 3; //(values, probabilities and x)

        private string functionName = "LantarioDiscreteProb";

        public LantarioDiscreteProb()
        {
            // Three Variant entries accept array or range input for x, values and probabilities;
            // the last three optional numbers carry the cumulative flag and bounds.
            functionParameters = new[]
            {
                //(values, probabilities and x)
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) {ConvertEmptyValueToZero = false}, //x
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) {ConvertEmptyValueToZero = false}, //values
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) {ConvertEmptyValueToZero = false},//probabilities
 

                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},//Cumulative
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

            if (!CDigitsArray.InitArray(parameters[1], out double[] values, out int values_count, false))
                return "Error: values is not valid";

            // Probabilities are parsed the same way as values, with false as InitArray's last
            // argument, so both lists arrive as double arrays with their own counts.
            if (!CDigitsArray.InitArray(parameters[2], out double[] probabilities, out int probabilities_count, false))
                return "Error: probabilities is not valid";

            // The core receives each count separately, so the two must agree; for example, three
            // values with two probabilities stop here and never reach the native call.
            if (values_count != probabilities_count)
              return "Error: Values and Probabilities arrays must be same size";

            bool Cumulative = false;
            // Three arguments leave Cumulative false; four read only the flag; five or six also
            // build CDistrExtendedParams and return its Error text if ReflectDistribBounds fails.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Discretetive is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    pDistExtPars = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!pDistExtPars.ReflectDistribBounds())
                        return pDistExtPars.Error;
                }
            }

            // The flag travels to the core as a one-element int array, {1} for true and {0} for
            // false.
            int[] p_Cumulative = new int[1] { Cumulative == true ? 1 : 0 };
             
            byte rc_core = 0; double rc = 0;

            // With no bound arguments, null is passed for bounds mode, min, max and shift.
            if (pDistExtPars == null)
            {
                rc_core = LantarioDiscreteProb_Core(out rc, x, x_count, values, values_count, probabilities, probabilities_count, p_Cumulative,  null, null, null, null, error_buffer);
            }
            else
            {
                //in this case we may want to have user-defined bounds for the distribution3, 
                //also shift may be defined by user
                rc_core = LantarioDiscreteProb_Core(out rc, x, x_count, values, values_count, probabilities, probabilities_count, p_Cumulative, 
                    pDistExtPars.pBoundsMode, pDistExtPars.pMin, pDistExtPars.pMax, 
                    pDistExtPars.UseShiftValue == true ? pDistExtPars.pShift : null, error_buffer);

                pDistExtPars = null;
            }

            // A zero byte means failure and the buffered message is returned; any other byte
            // returns rc.
            if (rc_core == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            return rc;
        }

        /// <summary>
        /// Returns the fixed name whatever the culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
