/*
 * Exposes a spreadsheet custom function that sends an x array with minimum, mode and maximum to a
 * native routine and returns the scalar result. Evaluate validates each argument in turn and
 * returns a named error for the first invalid one. It reads an optional cumulative flag, and when
 * further arguments exist it resolves bounds and shift through CDistrExtendedParams. Those
 * settings go to native code as arrays, or as nulls when not given. Native failure is signalled by
 * a zero byte, and the message is then read from the static error_buffer shared by every instance.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioTriangleProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTriangleProb10";
        /// <summary>
        /// Shared by all instances; every native call receives it, and it is read back only after a
        /// failed call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Four required arguments: x, minimum, mode and maximum. Index 4 is the cumulative flag,
        /// and seven arguments is the most accepted.
        /// </summary>
        public static int BaseParametersCount = 4;


        public LantarioTriangleProb10()
        {
            // Positions must stay in step with Evaluate; empty cells are not turned into zero.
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
        /// Recalculated only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// The optional arrays default to null, which Evaluate relies on when no bounds or shift
        /// are given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangleProb10_Core(out double rc,
         double[] x, // array to process 
         int x_count, // count of x elements
         double minimum,
         double mode,
         double maximum,
         int[] pCumulative = null,              
         int[] pBoundsMode = null,
         double[] pMin = null,
         double[] pMax = null,
         double[] pShiftValue = null,
         byte[] error_bufer = null); // returns nonzero if the function succeeded        


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dParams = null;

            // If x cannot become a one-dimensional double array, nothing else is checked.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[1], ref minimum))
                return "Error: minimum is not valid";

            double mode = 0;
            if (!Utils.coerce_to_double(parameters[2], ref mode))
                return "Error: mode is not valid";

            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[3], ref maximum))
                return "Error: maximum is not valid";
            

            // False unless a fifth argument supplies the flag.
            bool cumulative = false;

            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                {
                    return "Error: Cumulative is not valid";
                }

                // Example: a five-argument call reads only the flag; a six- or seven-argument call
                // also builds dParams.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    dParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // On failure its Error text is returned and the native routine is never
                    // called.
                    if (!dParams.ReflectDistribBounds())
                        return dParams.Error;
                }
            }

            // Flag encoded as 1 or 0 in a one-element array.
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };

            byte ret = 0;
            double rc = 0;
            if (dParams == null)
            {
                ret = LantarioTriangleProb10_Core(out rc, x, x_count, minimum, mode, maximum, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // Bounds, min and max come from dParams; the shift array is sent only if
                // UseShiftValue is set, else null.
                ret = LantarioTriangleProb10_Core(out rc, x, x_count, minimum, mode, maximum, pCumulative,
                dParams.pBoundsMode, dParams.pMin, dParams.pMax, dParams.UseShiftValue ? dParams.pShift : null, error_buffer);
                dParams = null;
            }

            // Zero byte: failure, so the buffered message replaces rc.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The zero-probability sentinel maps to Utils.szero.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return rc;
        }  // end of ParameterValue Evaluate(IList parameters, EvaluationContext context)
        

        string IFunction.GetName(CultureInfo culture)
        {
            // The culture argument is not used.
            return functionName;
        }
    }
}
