using System;
using System.Collections.Generic;
using System.Collections;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;


namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that evaluates the Bernoulli probability, or cumulative probability,
	/// over the values in x by handing every checked argument to the native library.
	/// </summary>
	public class LantarioBernoulliProb10 : ICustomFunction
    {
        #region Constants & Structures
        /// <summary>
        /// Argument positions from this index on are optional: the cumulative flag first, then the
        /// bounds and shift arguments read by CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;
        #endregion
        #region Variables

        /// <summary>
        /// Static, so one buffer is shared by every instance and call; the native side writes its
        /// error text here and the same buffer is read back after a failed call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        #endregion

        #region Private routines


        /// Prob_BernoulliProb_Array_Double
        /// Calculates the  probability mass and cumulative distribution function for the distribution and array of values specified.
        /// rc       -  returned value
        /// x        - Array of values at which to evaluate the distribution
        /// x_count  - the number of values in the x array
        /// p       - The probability of success
        /// pCumulative - [default {FALSE}] Returns the cumulative probability.
        /// pBoundsMode - [default {0}] The bounds mode: 0,1,2,3,default is 0
        /// pMin - [default {cell empty}] Set to the minimum permissible value that the distribution can take.
        /// pMax - [default {cell empty}] Set to the maximum permissible value that the distribution can take.
        /// pShiftValue -  [default {cell empty}] To shift (or translate) the distribution by a fixed amount that you select, enter the amount in this cell.
        /// error_bufer - optional pointer to memory buffer of 400b to get error text
        [DllImport("ModelRisk_CoreForLIB.dll",
           CharSet = CharSet.Unicode)]
        public static extern byte LantarioBernoulliProb10_Core(out double rc,
                double[] x, Int32 x_count, double p, int[] pCumulative = null,
                int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
                double[] pShiftValue = null,
                byte[] error_bufer = null);
        #endregion

        #region ICustomFunction Members

        private string functionName = "LantarioBernoulliProb10";
        private readonly ParameterInfo[] functionParameters;
        //-------------------------------------------------------------
        //	Constructor.
        //-------------------------------------------------------------
        public LantarioBernoulliProb10()
        {
            // Order must match the argument indexes read in Evaluate: x, p, then the optional
            // cumulative flag and two more optional slots. ConvertEmptyValueToZero=false leaves
            // empty cells empty instead of turning them into 0.
            this.functionParameters = new ParameterInfo[]{
				//2 base parameters:
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ ConvertEmptyValueToZero=false },    // x - array
				new ParameterInfo(ParameterType.Double, ParameterAttributes.None ){ ConvertEmptyValueToZero=false },    // p 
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
        /// Checks are done in argument order, so the first bad argument decides the error text.
        /// Every failure returns a string instead of a number.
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

            double p = 0;
            if (!Utils.coerce_to_double(parameters[1], ref p))   //  conversion to double
                return "Error: p is not valid";

            bool pCumulative = false;
            // With only the two base arguments the cumulative flag stays false and no bounds or
            // shift are passed.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative))   //  conversion to bool
                    return "Error: Cumulative is not valid";

                // Bounds and shift are read only when something follows the cumulative flag;
                // otherwise pBddlgs stays null and the shorter native call below is used.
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

            if (pBddlgs == null)
            {
                ret = LantarioBernoulliProb10_Core(out val, x, x_count, p, cumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise null tells
                // the native side there is no shift.
                ret = LantarioBernoulliProb10_Core(out val, x, x_count, p, cumulative, pBddlgs.pBoundsMode, 
                    pBddlgs.pMin, pBddlgs.pMax, pBddlgs.UseShiftValue ? pBddlgs.pShift : null, error_buffer);
                pBddlgs = null;
            }

            // A zero return code means the native call failed, and the message is read from
            // error_buffer.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer); 
            }

            // The sentinel value from the native side is turned into Utils.szero, so it is never
            // shown as an ordinary number.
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
