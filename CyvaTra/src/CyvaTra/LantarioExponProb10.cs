/*
 * Implements a spreadsheet function over an array of x values and a required beta, with an
 * optional cumulative flag and optional Min and Max truncation. Evaluate coerces each argument in
 * turn and returns a text error at the first failure. It then calls the native
 * LantarioExponProb10_Core routine, with or without bounds arrays depending on whether
 * CDistrExtendedParams was built. A class-wide buffer returns the native error text when the
 * status byte is zero, and a sentinel result is mapped to Utils.szero.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioExponProb10 : ICustomFunction
    {
        /// <summary>
        /// One buffer is shared across all instances and calls; native failures leave their message
        /// here for Utils.ReturnErrorStr.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two required arguments (x and beta), so parameters[2] is Cumulative and parameters from
        /// index 3 onward are truncation values.
        /// </summary>
        public static int BaseParametersCount = 2;

        // Function name
        private string functionName = "LantarioExponProb10";
        // Function parameters
        private readonly ParameterInfo[] functionParameters;



        // Variables required for importing external functions from the core library

        [DllImport ("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioExponProb10_Core (out double rc, double[] x, int x_count, double beta, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);


        public LantarioExponProb10 ()
        {
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //beta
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

            // first parameter (required)
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            // optional bounds by default
            bool is_cumulative = false;
            // Example: with x, beta and Cumulative, Count is 3 > 2, so the flag is read, but 3 is
            // not > 3, so no bounds are built.
            if (parameters.Count > BaseParametersCount)
            {
                // A Cumulative value that cannot be read as a boolean ends evaluation with a text
                // error before any native call.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref is_cumulative))
                    return "Error: Cumulative is not valid";

                // process Truncation parameters
                if (parameters.Count > BaseParametersCount + 1)
                {
                    pParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // When the bounds cannot be reflected, the helper's own Error text is returned
                    // and the native routine is not called.
                    if (!pParams.ReflectDistribBounds())
                        return pParams.Error;
                }
            }

            Byte errOk = 0;
            double result = 0;
            // The native routine reads the flag through a one-element int array holding 1 or 0.
            int[] cumulative = { is_cumulative ? 1 : 0 };
            if (pParams == null)
                errOk = LantarioExponProb10_Core (out result, x_array, x_count, beta, cumulative, null, null, null, null, error_buffer);
            else
            {
                errOk = LantarioExponProb10_Core (out result, x_array, x_count, beta, cumulative, pParams.pBoundsMode, pParams.pMin, pParams.pMax, pParams.UseShiftValue ? pParams.pShift : null, error_buffer);
                pParams = null;
            }

            // A zero status byte means failure; the text in error_buffer is returned in place of
            // the result.
            if (errOk == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The zero-probability sentinel is returned as Utils.szero, and all other values are
            // returned as numbers.
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
                return result;


        }
    }
}
