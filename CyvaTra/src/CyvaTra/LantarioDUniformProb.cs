/*
 * Exposes a DUniform probability function to the DevExpress spreadsheet engine. Evaluate turns the
 * x argument and the values array into double arrays and reads the optional cumulative flag and
 * bound arguments. It then passes everything to a native core routine, which writes the result
 * into rc. A zero byte from the core signals failure, and the message is then read from the static
 * error_buffer that every call shares. Each validation step returns an error string as the cell
 * value instead of throwing, so the first bad argument decides the message.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioDUniformProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// pCumulative carries the cumulative flag. A return of 0 means an error, with the
        /// message in error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDUniformProb_Core(out double rc, double[] x, int x_count,
            double[] values, int values_count,
            int[] pCumulative = null, 
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Static, so every call of this function reuses one buffer of Utils.ERROR_BUFFERS_SIZE
        /// bytes; after a 0 return from the core, ReturnErrorStr turns its contents into the cell's
        /// error text.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Counts the leading required arguments (x and values). Evaluate uses it as the index of
        /// the cumulative flag and as the offset given to CDistrExtendedParams, so it must match
        /// the first entries of functionParameters.
        /// </summary>
        public static int BaseParametersCount = 2; //(values and x)

        private string functionName = "LantarioDUniformProb";

        public LantarioDUniformProb()
        {
            // Order fixes argument positions: x at 0, values at 1, then the optional cumulative
            // flag and bound arguments; ConvertEmptyValueToZero = false keeps blank cells from
            // arriving as 0.
            functionParameters = new[]
            {
                //(values and x)
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) {ConvertEmptyValueToZero = false}, //x
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) {ConvertEmptyValueToZero = false}, //values
 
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

            // x goes through InitSingleDimArray, while values goes through InitArray with false as
            // its last argument; either failing ends evaluation with a named error before the core
            // is reached.
            if (!CDigitsArray.InitArray(parameters[1], out double[] values, out int values_count, false))
                return "Error: values is not valid";
      
            bool Cumulative = false;
            // With exactly three arguments only the cumulative flag is read; with four or five,
            // CDistrExtendedParams is also built from the whole list, and its Error text becomes
            // the result if ReflectDistribBounds fails.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: DUniformtive is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    pDistExtPars = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!pDistExtPars.ReflectDistribBounds())
                        return pDistExtPars.Error;
                }
            }

            // The core takes the flag through an int array, so true becomes {1} and false,
            // including an omitted argument, becomes {0}.
            int[] p_Cumulative = new int[1] { Cumulative == true ? 1 : 0 };
             
            byte rc_core = 0; double rc = 0;

            // Without extended parameters all four bound and shift arrays are null; otherwise the
            // shift array is passed only when UseShiftValue is true.
            if (pDistExtPars == null)
            {
                rc_core = LantarioDUniformProb_Core(out rc, x, x_count, values, values_count, p_Cumulative,  null, null, null, null, error_buffer);
            }
            else
            {
                //in this case we may want to have user-defined bounds for the distribution3, 
                //also shift may be defined by user
                rc_core = LantarioDUniformProb_Core(out rc, x, x_count, values, values_count,  p_Cumulative, 
                    pDistExtPars.pBoundsMode, pDistExtPars.pMin, pDistExtPars.pMax, 
                    pDistExtPars.UseShiftValue == true ? pDistExtPars.pShift : null, error_buffer);

                pDistExtPars = null;
            }

            // A 0 from the core means rc is not used; any other value returns rc as a numeric cell
            // value.
            if (rc_core == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            return rc;
        }

        /// <summary>
        /// Returns the same fixed name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
