using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;


namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that evaluates the BetaBinomial probability, or cumulative probability,
	/// over the values in x with parameters n, alpha and beta.
	/// </summary>
	public class LantarioBetaBinomialProb10 : ICustomFunction
    {
        #region Constants & Structures
        /// <summary>
        /// The required arguments are x, n, alpha and beta; index 4 is the optional cumulative
        /// flag.
        /// </summary>
        public static int BaseParametersCount = 4;
        #endregion
        #region Variables
        /// <summary>
        /// Static, so one buffer is shared by every instance and call; the native side writes its
        /// error text here and the same buffer is read back after a failed call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        #endregion

        #region Private routines


        /// Prob_BetaBinomialProb_Array_Double
        /// Calculates the  probability mass and cumulative distribution function for the distribution and array of values specified.
        /// rc       -  returned value
        /// x        - Array of values at which to evaluate the distribution
        /// x_count  - the number of values in the x array
        /// n        - The number of trials
        /// alpha    - alpha parameter of BetaBinomial distribution.
        /// beta     - beta parameter.
        /// pCumulative - [default {FALSE}] Returns the cumulative probability.
        /// pBoundsMode - [default {0}] The bounds mode: 0,1,2,3,default is 0
        /// pMin - [default {cell empty}] Set to the minimum permissible value that the distribution can take.
        /// pMax - [default {cell empty}] Set to the maximum permissible value that the distribution can take.
        /// pShiftValue -  [default {cell empty}] To shift (or translate) the distribution by a fixed amount that you select, enter the amount in this cell.
        /// error_bufer - optional pointer to memory buffer of 400b to get error text
        [DllImport("ModelRisk_CoreForLIB.dll",
           CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaBinomialProb10_Core(out double rc,
                double[] x, Int32 x_count, double n, double alpha, double beta,
                int[] pCumulative = null,
                int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
                double[] pShiftValue = null, byte[] error_bufer = null);
        #endregion

        #region ICustomFunction Members

        private string functionName = "LantarioBetaBinomialProb10";
        private readonly ParameterInfo[] functionParameters;
        //-------------------------------------------------------------
        //	Constructor.
        //-------------------------------------------------------------
        public LantarioBetaBinomialProb10()
        {
            // Order must match the indexes in Evaluate. Empty cells are not converted to zero, so
            // a missing optional argument can be told apart from 0.
            this.functionParameters = new ParameterInfo[]{
				//4 base parameters:
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ ConvertEmptyValueToZero=false },    // x - array
				new ParameterInfo(ParameterType.Double, ParameterAttributes.None ){ ConvertEmptyValueToZero=false },    // n
				new ParameterInfo(ParameterType.Double, ParameterAttributes.None ){ ConvertEmptyValueToZero=false },    // alpha
				new ParameterInfo(ParameterType.Double, ParameterAttributes.None ){ ConvertEmptyValueToZero=false },    // beta
				//1 parameter optional:
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false },    // pCumulative
				//2 parameters optional:
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false }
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
            get { return ParameterType.Double; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// n is only coerced to a double here; whether it is a whole number is left to the native
        /// side.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pBddlgs = null;
            double[] x = null;
            int x_count;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }

            double n = 0;
            if (!Utils.coerce_to_double(parameters[1], ref n))   //  conversion to double
                return "Error: n is not valid";

            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[2], ref alpha))   //  conversion to double
                return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[3], ref beta))   //  conversion to double
                return "Error: beta is not valid";

            bool pCumulative = false;
            // With only the four base arguments the cumulative flag stays false and no bounds or
            // shift are passed.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative))   //  conversion to bool
                    return "Error: Cumulative is not valid";


                // Bounds and shift are read only when an argument follows the cumulative flag;
                // otherwise the shorter native call is used.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    pBddlgs = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pBddlgs.ReflectDistribBounds()) return pBddlgs.Error;
                }
            }

            // The native signature takes the flag as a one-element int array, 1 for cumulative and
            // 0 otherwise.
            int[] cumulative = new int[1];
            cumulative[0] = pCumulative == true ? 1 : 0;

            byte ret = 0;
            double val = 0.0;

            if (pBddlgs == null )
            {
                ret = LantarioBetaBinomialProb10_Core(out val, x, x_count, n, alpha, beta, cumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise null tells
                // the native side there is no shift.
                ret = LantarioBetaBinomialProb10_Core(out val, x, x_count, n, alpha, beta, cumulative, 
                    pBddlgs.pBoundsMode, pBddlgs.pMin, pBddlgs.pMax, pBddlgs.UseShiftValue ? pBddlgs.pShift : null, error_buffer);
                pBddlgs = null;
            }

            // A zero return code means failure, and the message is taken from error_buffer.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The sentinel value is returned as Utils.szero instead of the raw double.
            if (val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return val;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
