/*
 * Exposes a spreadsheet custom function that evaluates x values against three value/probability
 * pairs in native code and returns one scalar. Evaluate validates x as a one-dimensional array and
 * coerces the six pair members in argument order. It then reads an optional cumulative flag at
 * index 7, and uses CDistrExtendedParams when an eighth or later argument is present. The native
 * routine gets nulls for bounds and shift when those settings are absent. It reports failure
 * through a zero byte and a message in the shared static error_buffer. A sentinel result is
 * returned as Utils.szero, and any other result is returned as the number itself.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioTriangleAlt6Prob10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTriangleAlt6Prob10";
        /// <summary>
        /// One buffer per class, shared by all instances and calls; the native routine receives it
        /// on every call, and it is read only when that routine reports failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Seven required arguments: x and the six pair members. The same number is the index of
        /// the cumulative flag, so the full signature has ten arguments.
        /// </summary>
        public static int BaseParametersCount = 7;


        public LantarioTriangleAlt6Prob10()
        {
            // Indices here drive Evaluate: 0 is x, 1 to 6 alternate value and probability, and 7
            // to 9 are optional. Turning off empty-to-zero keeps blank cells distinguishable from
            // a real 0.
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
        /// Pairs are passed interleaved, value then probability, matching the argument order users
        /// type.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangleAlt6Prob10_Core(out double rc,
         double[] x, // array to process 
         int x_count, // count of x elements
         double value1,         
         double probability1,   
         double value2,         
         double probability2,   
         double value3,         
         double probability3,   
         int[] pCumulative = null,              
         int[] pBoundsMode = null,
         double[] pMin = null,
         double[] pMax = null,
         double[] pShiftValue = null,
         byte[] error_bufer = null); // returns nonzero if the function succeeded        


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dParams = null;

            // Any failure to turn the first argument into a double array stops evaluation before
            // the scalars are read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double value1 = 0;
            // Each coercion writes into its local only on success; the first bad argument returns
            // its named error, so later arguments are never checked.
            if (!Utils.coerce_to_double(parameters[1], ref value1))
                return "Error: value1 is not valid";

            double probability1 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref probability1))
                return "Error: probability1 is not valid";

            double value2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref value2))
                return "Error: value2 is not valid";

            double probability2 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref probability2))
                return "Error: probability2 is not valid";

            double value3 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref value3))
                return "Error: value3 is not valid";

            double probability3 = 0;
            if (!Utils.coerce_to_double(parameters[6], ref probability3))
                return "Error: probability3 is not valid";

            // Default when the caller supplies only the seven required arguments.
            bool cumulative = false;

            // With eight arguments only the flag is read; with nine or ten, dParams is built from
            // the same starting index.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                {
                    return "Error: Cumulative is not valid";
                }

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Receives the whole argument list and the base count, and the false flag is
                    // passed through as is; ReflectDistribBounds then fills the bound, min, max
                    // and shift arrays used below.
                    dParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!dParams.ReflectDistribBounds())
                        return dParams.Error;
                }
            }

            // Native code reads the flag from a one-element int array: 1 for cumulative, 0
            // otherwise.
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };

            byte ret = 0;
            double rc = 0;
            if (dParams == null)
            {
                // Passing null for every optional array tells the routine that no bounds or shift
                // apply.
                ret = LantarioTriangleAlt6Prob10_Core(out rc, x, x_count, value1, probability1, value2, probability2, value3,
                    probability3, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                ret = LantarioTriangleAlt6Prob10_Core(out rc, x, x_count, value1, probability1, value2, probability2, value3,
                    probability3, pCumulative, dParams.pBoundsMode, dParams.pMin, dParams.pMax, dParams.UseShiftValue ? dParams.pShift : null, error_buffer);
                dParams = null;
            }

            // Zero means the native call failed and its message sits in error_buffer.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Exact equality with the zero-probability sentinel switches the result to
            // Utils.szero.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return rc;
        }  // end of ParameterValue Evaluate(IList parameters, EvaluationContext context)
        

        string IFunction.GetName(CultureInfo culture)
        {
            // Same name for every culture.
            return functionName;
        }
    }
}
