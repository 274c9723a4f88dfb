/*
 * Exposes a spreadsheet function that takes an array of x values, a value h and optional
 * Cumulative, Min and Max arguments, and returns one value computed by the native
 * LantarioErfProb10_Core routine. Evaluate checks the arguments in order and returns a text error
 * at the first that fails. It then builds truncation bounds through CDistrExtendedParams when they
 * are given. The native call uses a class-wide error buffer, and its status byte decides whether
 * the number or the buffer's message is returned.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioErfProb10 : ICustomFunction
    {
        /// <summary>
        /// One buffer for the whole class, shared by every instance and call; it is handed to the
        /// native routine and read back by Utils.ReturnErrorStr when the status byte is zero.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Count of required arguments (x and h), which is also the index of Cumulative, so
        /// parameters[2] is Cumulative and any truncation arguments follow it.
        /// </summary>
        public static int BaseParametersCount = 2;

        // Function name
        private string functionName = "LantarioErfProb10";
        // Function parameters
        private readonly ParameterInfo[] functionParameters;

        // Variables required for importing external functions from the core library

        [DllImport ("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioErfProb10_Core (out double rc, double[] x, int x_count, double h, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        public LantarioErfProb10 ()
        {
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //h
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

            // h parameter (required)
            double h = 0;
            if (!Utils.coerce_to_double(parameters[1], ref h))
                return "Error: h is not valid";

            // optional bounds by default
            bool is_cumulative = false;
            // Example: with x, h, Cumulative and Min, Count is 4 > 2, so Cumulative is parsed, and
            // 4 > 3 also builds the bounds; with only three arguments no bounds are passed.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref is_cumulative))
                    return "Error: Cumulative is not valid";

                // process Truncation parameters
                if (parameters.Count > BaseParametersCount + 1)
                {
                    pParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!pParams.ReflectDistribBounds())
                        return pParams.Error;
                }
            }

            Byte errOk = 0;
            double result = 0;
            // The native routine takes the flag as a one-element int array, 1 for cumulative and 0
            // otherwise.
            int[] cumulative = { is_cumulative ? 1 : 0 };
            if (pParams == null)
                errOk = LantarioErfProb10_Core (out result, x_array, x_count, h, cumulative, null, null, null, null, error_buffer);
            else
            {
                errOk = LantarioErfProb10_Core (out result, x_array, x_count, h, cumulative, pParams.pBoundsMode, pParams.pMin, pParams.pMax, pParams.UseShiftValue ? pParams.pShift : null, error_buffer);
                pParams = null;
            }

            // A zero status byte means failure, and the message comes from error_buffer instead of
            // the result.
            if (errOk == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // EVALUATE_RET_ZERO_PROB is a sentinel result that is replaced by Utils.szero; every
            // other value is returned as a number.
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
                return result;


        }
    }
}
