/*
 * Exposes a spreadsheet custom function that passes an x array, low, mode and high values and two
 * probabilities to native code and returns the scalar it computes. Evaluate checks the arguments
 * in order and stops at the first one that cannot be converted, returning a message that names it.
 * An optional cumulative flag follows the required arguments. Two more optional arguments, when
 * present, go through CDistrExtendedParams to produce bound, min, max and shift arrays. A zero
 * byte from the native call means failure, and the message then comes from the static error_buffer
 * that every instance shares.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioTriangleAltProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTriangleAltProb10";
        /// <summary>
        /// Static and shared; each native call receives it, and on failure Utils.ReturnErrorStr
        /// builds the returned text from it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Six required arguments: x, low, mode, high, lowP and highP. Index 6 therefore holds the
        /// cumulative flag, and nine arguments is the maximum.
        /// </summary>
        public static int BaseParametersCount = 6;


        public LantarioTriangleAltProb10()
        {
            // Argument positions follow Evaluate's reads, with only the last three optional. Blank
            // cells stay empty rather than becoming 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Variant)
                {
                    ConvertEmptyValueToZero = false,       
                },
                new ParameterInfo(ParameterType.Scalar)
                {
                     ConvertEmptyValueToZero = false,                
                },
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false },

                new ParameterInfo(ParameterType.Scalar,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };

        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Scalar; } }

        /// <summary>
        /// Not volatile, so it is recalculated only when an input changes.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Scalars come before the optional arrays; the defaulted null parameters let Evaluate
        /// leave bounds and shift out.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangleAltProb10_Core(out double rc,
         double[] x, // array to process 
         int x_count, // count of x elements
         double low,
         double mode,
         double high,
         double lowP,
         double highP,
         int[] pCumulative = null,              
         int[] pBoundsMode = null,
         double[] pMin = null,
         double[] pMax = null,
         double[] pShiftValue = null,
         byte[] error_bufer = null); // returns nonzero if the function succeeded        


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dParams = null;

            // Accepts a range or array because the first parameter is a Variant; x_count is
            // returned alongside x.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double low = 0;
            if (!Utils.coerce_to_double(parameters[1], ref low))
                return "Error: low is not valid";

            double mode = 0;
            if (!Utils.coerce_to_double(parameters[2], ref mode))
                return "Error: mode is not valid";

            double high = 0;
            if (!Utils.coerce_to_double(parameters[3], ref high))
                return "Error: high is not valid";

            // lowP and highP are coerced like the other scalars, with no range check here;
            // validity is left to the native routine.
            double lowP = 0;
            if (!Utils.coerce_to_double(parameters[4], ref lowP))
                return "Error: lowP is not valid";

            double highP = 0;
            if (!Utils.coerce_to_double(parameters[5], ref highP))
                return "Error: highP is not valid";
            

            // Remains false for a six-argument call.
            bool cumulative = false;

            // Example: with 7 arguments only the flag at index 6 is read; with 8 or 9, dParams is
            // created too.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                {
                    return "Error: Cumulative is not valid";
                }

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    dParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // The bound arrays are only meaningful after this succeeds; on failure the
                    // call returns dParams.Error.
                    if (!dParams.ReflectDistribBounds())
                        return dParams.Error;
                }
            }

            // A one-element array carries the flag: true maps to 1 and false to 0.
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };

            byte ret = 0;
            double rc = 0;
            if (dParams == null)
            {
                // Without extended settings, all four bound and shift pointers are null.
                ret = LantarioTriangleAltProb10_Core(out rc, x, x_count, low, mode, high, lowP, highP, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array goes out only when UseShiftValue holds; otherwise null is sent.
                ret = LantarioTriangleAltProb10_Core(out rc, x, x_count, low, mode, high, lowP, highP, pCumulative,
                dParams.pBoundsMode, dParams.pMin, dParams.pMax, dParams.UseShiftValue ? dParams.pShift : null, error_buffer);
                dParams = null;
            }

            // Failure: the value in rc is discarded in favour of the buffered message.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The zero-probability sentinel is returned as Utils.szero, not as its numeric value.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return rc;
        }  // end of ParameterValue Evaluate(IList parameters, EvaluationContext context)
        

        string IFunction.GetName(CultureInfo culture)
        {
            // Returns the same name whatever the culture.
            return functionName;
        }
    }
}
