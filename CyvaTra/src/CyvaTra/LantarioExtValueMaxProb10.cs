/*
 * Registers a non-volatile spreadsheet function that computes one value from an array of x values
 * and the required a and b through the native LantarioExtValueMaxProb10_Core routine. Cumulative,
 * Min and Max are optional. Evaluate validates the inputs in order and returns a text error at the
 * first failure. When truncation arguments follow Cumulative, CDistrExtendedParams turns them into
 * the bounds, min, max and optional shift arrays. The native status byte then decides whether the
 * result or the class-wide error buffer's message is returned.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioExtValueMaxProb10 : ICustomFunction
    {
        /// <summary>
        /// Shared by every instance and call of this class, and passed to the native routine each
        /// time; Utils.ReturnErrorStr reads it when the call fails.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three required arguments (x, a, b); the same value is the index of Cumulative and the
        /// start offset given to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        // Function name
        private string functionName = "LantarioExtValueMaxProb10";
        // Function parameters
        private readonly ParameterInfo[] functionParameters;

        // Variables required for importing external functions from the core library

        [DllImport ("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioExtValueMaxProb10_Core (out double rc, double[] x, int x_count, double a, double b, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);


        public LantarioExtValueMaxProb10 ()
        {
            // Argument order is relied on by index in Evaluate; with ConvertEmptyValueToZero =
            // false, an empty cell is not read as 0.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //a
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //b
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},  //Cumulative
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},  //Min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}  //Max
            };

        }

        //Function name - must be equal to corresponding native excel function name
        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;

        /// <summary>
        /// Not volatile, so the spreadsheet recalculates it only when its inputs change.
        /// </summary>
        bool IFunction.Volatile => false;

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        //Native excel function body
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pParams = null;
            // This function accepts array as x parameter
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x_array, out int x_count))
                return "Error: x is not valid";   //! x cannot be null

            // first parameter (required)
            double a = 0;
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";

            // second parameter (required)
            double b = 0;
            if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: b is not valid";

            // optional bounds by default
            bool is_cumulative = false;
            // Example: with x, a, b, Cumulative and Min, Count is 5 > 3, so the flag is read, and
            // 5 > 4 builds the bounds; with only x, a and b both steps are skipped.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref is_cumulative))
                    return "Error: Cumulative is not valid";

                // process Truncation parameters
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // The final false is passed unchanged to the helper; bounds are only used
                    // after ReflectDistribBounds succeeds.
                    pParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!pParams.ReflectDistribBounds())
                        return pParams.Error;
                }
            }

            Byte errOk = 0;
            double result = 0;
            // The cumulative flag goes to the native routine as a single-element int array, 1 or
            // 0.
            int[] cumulative = { is_cumulative ? 1 : 0 };

            if (pParams == null)
                errOk = LantarioExtValueMaxProb10_Core (out result, x_array, x_count, a, b, cumulative, null, null, null, null, error_buffer);
            else
            {
                // The bounds arrays come from pParams, and the shift array is passed only when
                // UseShiftValue is true.
                errOk = LantarioExtValueMaxProb10_Core (out result, x_array, x_count, a, b, cumulative, pParams.pBoundsMode, pParams.pMin, pParams.pMax, pParams.UseShiftValue ? pParams.pShift : null, error_buffer);
                pParams = null;
            }

            // A zero status byte means failure, so the error buffer's text is returned instead of
            // result.
            if (errOk == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The sentinel EVALUATE_RET_ZERO_PROB becomes Utils.szero; any other value is returned
            // as a number.
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
                return result;

        }

 
    }
}
