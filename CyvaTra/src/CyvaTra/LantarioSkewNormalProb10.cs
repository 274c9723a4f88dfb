using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that passes x, mu, sigma and alpha, plus the optional cumulative flag
    /// and bounds, to the native skew-normal routine and returns its result or its error text.
    /// </summary>
    public class LantarioSkewNormalProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSkewNormalProb10";

        /// <summary>
        /// The native routine returns 0 on failure and writes its message into error_bufer; the
        /// order of the arguments, with alpha before pCumulative, must match the native export.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSkewNormalProb10_Core(
            out double rc, double[] x, int x_count, double mu, double sigma, double alpha,
            Int32[] pCumulative = null, Int32[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Creates new instance of the LantarioSkewNormalProb10 custom function.
        /// </summary>
        public LantarioSkewNormalProb10()
        {
            // define 7-parameter list accepted
            // by the LantarioSkewNormalProb10 function.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Vector, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Vector          x
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          mu
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          sigma
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          alpha
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     //Double/Variant  Cumulative   Optional 
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },     //Double/Variant  lMin         Optional
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }      //Double/Variant  lMax         Optional
            };
        }
        /// <summary>
        /// Gets the name of the custom function. This name will be used to call
        /// the custom function in a spreadsheet cell (for example "=SQUARE(10)").
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }
        /// <summary>
        /// Gets the information about parameters of the custom function.
        /// </summary>
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        /// <summary>
        /// Gets the type of the result returned by function.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Double; }
        }
        /// <summary>
        /// Gets a value indicating whether the result of the custom function depends
        /// on external data (e.g., system date or current cell). <b>true</b> if
        /// the function should be recalculated with each spreadsheet recalculation;
        /// otherwise, <b>false</b>.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Performs the calculation of the custom function with the specified parameters.
        /// </summary>
        /// <param name="parameters">The input parameter values.</param>
        /// <param name="context">The evaluation context. Provide the service objects used for function evaluation.</param>
        /// <returns>The function result.</returns>
        public static int BaseParametersCount = 4;         // Inlcude up to: alpha
        /// <summary>
        /// Static, so every evaluation of this function shares one 400-byte message buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // DistrExtendedParams object to hold bounds and shift values
            CDistrExtendedParams mDistrParams = null;

            //Parameter: Vector
            double[] x; int x_count;
            // x_count goes to the native side with the array so it knows how many points to
            // evaluate.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            //Parameter: Double
            double mu = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mu)) return "Error: mu is not valid";

            //Parameter: Double
            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[2], ref sigma)) return "Error:  sigma is not valid";

            //Parameter: Double
            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[3], ref alpha)) return "Error:  alpha is not valid";

            bool bCumulative = false;

            // With four required arguments, Cumulative sits at index 4; a call with only the four
            // required arguments returns the density.
            if (parameters.Count > BaseParametersCount) //BaseParametersCount against parameter count to here
            {
                //Parameter: Double/Variant [Optional]
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))   //BaseParametersCount up to :alpha
                    return "Error: Cumulative is not valid";

                // Bounds are read only when at least one argument follows Cumulative.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // CDistrExtendedParams reads the optional cells from BaseParametersCount
                    // onward, so this value must match the count of required parameters.
                    mDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failure here returns the bounds error text before the native routine is
                    // ever called.
                    if (!mDistrParams.ReflectDistribBounds())
                        return mDistrParams.Error;
                }

            }

            // The cumulative flag is sent as an Int32 array of length one: 1 for cumulative and 0
            // for density.
            Int32[] pCumulative = { bCumulative ? 1 : 0 };

            byte bSuccess = 0;
            double dResult = 0;

            //If optional arguments are not present then do not pass empty arrays
            if (mDistrParams == null)
            {
                // When there are no bounds, null is passed for every extended array rather than
                // empty ones.
                bSuccess = LantarioSkewNormalProb10_Core(out dResult, x, x_count, mu, sigma, alpha, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                bSuccess = LantarioSkewNormalProb10_Core(out dResult, x, x_count, mu, sigma, alpha, pCumulative, mDistrParams.pBoundsMode, mDistrParams.pMin,
                                               mDistrParams.pMax, mDistrParams.UseShiftValue ? mDistrParams.pShift : null, error_buffer);
                mDistrParams = null;
            }

            if (bSuccess == 0)
            {
                // A zero return means failure, and the cell then shows the native message.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The sentinel EVALUATE_RET_ZERO_PROB marks a probability of zero and is swapped
                // for Utils.szero instead of a literal 0.
                if (dResult == Utils.EVALUATE_RET_ZERO_PROB)
                {
                    //Error: cannot return zero due to Excel 16bit error
                    return Utils.szero;
                }
                else
                {
                    return dResult;
                }
            }
        }

        /// <summary>
        /// Returns the name of the custom function for the specified culture.
        /// </summary>
        /// <param name="culture">The culture information.</param>
        /// <returns>The name of the function for the specified culture.</returns>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
