/*
 * Gives the spreadsheet a function that passes an array of x values and three required numbers,
 * mu, sigma and nu, to the native LantarioErrorProb10_Core routine. It can also pass a cumulative
 * flag and truncation bounds. Evaluate validates the arguments from first to last and returns text
 * naming the first bad one. The optional Min and Max are turned into bounds arrays by
 * CDistrExtendedParams. The native status byte selects between returning the result and returning
 * the message left in the static error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioErrorProb10 : ICustomFunction
    {
        /// <summary>
        /// Static, so every instance and every call reuse the same buffer; Utils.ReturnErrorStr
        /// reads it after a failed native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Four required arguments (x, mu, sigma, nu); index 4 is therefore Cumulative, and
        /// truncation arguments start at index 5.
        /// </summary>
        public static int BaseParametersCount = 4;

        // Function name
        private string functionName = "LantarioErrorProb10";
        // Function parameters
        private readonly ParameterInfo[] functionParameters;

        // Variables required for importing external functions from the core library

        [DllImport ("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioErrorProb10_Core (out double rc, double[] x, int x_count, double mu, double sigma, double nu, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);


        public LantarioErrorProb10 ()
        {
            // Positions here must match the indexes used in Evaluate; ConvertEmptyValueToZero =
            // false means an empty cell is not passed in as 0.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //mu
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //sigma
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //nu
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

        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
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
            double mu = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mu))
                return "Error: mu is not valid";

            // second parameter (required)
            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[2], ref sigma))
                return "Error: sigma is not valid";
            // third parameter (required)
            double nu = 0;
            if (!Utils.coerce_to_double(parameters[3], ref nu))
                return "Error: nu is not valid";

            // optional bounds by default
            bool is_cumulative = false;
            // Example: with seven arguments Count is 7 > 4, so Cumulative is parsed, and 7 > 5
            // builds bounds from index 4 on; with exactly five arguments pParams stays null.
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
            // The flag is marshalled as a single-element int array, 1 for true and 0 for false.
            int[] cumulative = { is_cumulative ? 1 : 0 };

            // This branch sends null for every bounds array, so no truncation is applied on the
            // native side.
            if (pParams == null)
                errOk = LantarioErrorProb10_Core (out result, x_array, x_count, mu, sigma, nu, cumulative, null, null, null, null, error_buffer);
            else
            {
                // Shift values are sent only when pParams.UseShiftValue is set; otherwise that
                // argument stays null.
                errOk = LantarioErrorProb10_Core (out result, x_array, x_count, mu, sigma, nu, cumulative, pParams.pBoundsMode, pParams.pMin, pParams.pMax, pParams.UseShiftValue ? pParams.pShift : null, error_buffer);
                pParams = null;
            }

            // A zero return byte signals failure, and the native error text is converted to the
            // returned string.
            if (errOk == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // A result equal to EVALUATE_RET_ZERO_PROB is reported as Utils.szero, and any other
            // result is returned as is.
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
                return result;


        }
    }
}
