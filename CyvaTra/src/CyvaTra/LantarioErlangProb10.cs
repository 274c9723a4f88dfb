/*
 * Wraps the native LantarioErlangProb10_Core routine as a non-volatile spreadsheet function over
 * an array of x values and the required m and beta, with optional Cumulative, Min and Max.
 * Evaluate reads the arguments by position, coerces each one and stops with a text error at the
 * first invalid one. When more than one optional argument is given, CDistrExtendedParams turns
 * them into bounds arrays that go to the native call. A class-wide buffer carries the native error
 * text back when the returned status byte is zero.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioErlangProb10 : ICustomFunction
    {
        /// <summary>
        /// Shared by every evaluation of this class and passed to each native call; it holds the
        /// error text read by Utils.ReturnErrorStr.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three required arguments (x, m, beta); this also makes index 3 the Cumulative slot and
        /// the offset handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        // Function name
        private string functionName = "LantarioErlangProb10";
        // Function parameters
        private readonly ParameterInfo[] functionParameters;

        // Variables required for importing external functions from the core library


        [DllImport ("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioErlangProb10_Core (out double rc, double[] x, int x_count, double m, double beta, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);



        public LantarioErlangProb10 ()
        {
            // Evaluate depends on this order because it reads arguments by index;
            // ConvertEmptyValueToZero = false keeps an empty cell from being read as 0.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false},  //m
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
            double m = 0;
            if (!Utils.coerce_to_double(parameters[1], ref m))
                return "Error: m is not valid";

            // second parameter (required)
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            // optional bounds by default
            bool is_cumulative = false;
            // Example: with six arguments Count is 6, so Cumulative at index 3 is read, and since
            // 6 > 4 Min and Max become bounds; with four arguments only the flag is read.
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
            int[] cumulative = { is_cumulative ? 1 : 0 };

            // Without bounds, null is passed for the bounds mode, min, max and shift arrays;
            // otherwise they come from pParams, and the shift is passed only when UseShiftValue is
            // set.
            if (pParams == null)
                errOk = LantarioErlangProb10_Core (out result, x_array, x_count, m, beta, cumulative, null, null, null, null, error_buffer);
            else
            {
                errOk = LantarioErlangProb10_Core (out result, x_array, x_count, m, beta, cumulative, pParams.pBoundsMode, pParams.pMin, pParams.pMax, pParams.UseShiftValue ? pParams.pShift : null, error_buffer);
                pParams = null;
            }

            // A zero status means the call failed, so the buffer's message is returned and result
            // is ignored.
            if (errOk == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The sentinel for a zero-probability result is returned as Utils.szero instead of a
            // number.
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
                return result;


        }
    }
}
