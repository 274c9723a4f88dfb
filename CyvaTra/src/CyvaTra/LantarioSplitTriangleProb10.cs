using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that passes x, three values with their three probabilities, plus the
    /// optional cumulative flag and bounds, to the native split-triangle routine.
    /// </summary>
    public class LantarioSplitTriangleProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSplitTriangleProb10";

        /// <summary>
        /// The six shape values come after x_count in the order low, medium, high, lowP, mediumP,
        /// highP; swapping any of them changes the result without raising an error.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSplitTriangleProb10_Core(
            out double rc, double[] x, int x_count, double low, double medium, double high, double lowP, double mediumP, double highP,
            Int32[] pCumulative = null, Int32[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Creates new instance of the LantarioSplitTriangleProb10 custom function.
        /// </summary>
        public LantarioSplitTriangleProb10()
        {
            // define 10-parameter list accepted
            // by the LantarioSplitTriangleProb10 function.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Vector, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Vector          x
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          low
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          medium
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          high
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          lowP
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          mediumP
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          highP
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
        public static int BaseParametersCount = 7;          // Inlcude up to   highP
        /// <summary>
        /// Static and shared, so concurrent evaluations of this function would share the same
        /// 400-byte message buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // DistrExtendedParams object to hold bounds and shift values
            CDistrExtendedParams mDistrParams = null;

            //Parameter: Vector
            double[] x; int x_count;
            // x_count travels with the array so the native side reads exactly that many points.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            //Parameter: Double
            double low = 0;
            // Each required value is checked in order, and the first one that cannot be read
            // returns a message naming it.
            if (!Utils.coerce_to_double(parameters[1], ref low)) return "Error: low is not valid";

            //Parameter: Double
            double medium = 0;
            if (!Utils.coerce_to_double(parameters[2], ref medium)) return "Error: medium is not valid";

            //Parameter: Double
            double high = 0;
            if (!Utils.coerce_to_double(parameters[3], ref high)) return "Error: high is not valid";

            //Parameter: Double
            double lowP = 0;
            if (!Utils.coerce_to_double(parameters[4], ref lowP)) return "Error: lowP is not valid";

            //Parameter: Double
            double mediumP = 0;
            if (!Utils.coerce_to_double(parameters[5], ref mediumP)) return "Error: mediumP is not valid";

            //Parameter: Double
            double highP = 0;
            if (!Utils.coerce_to_double(parameters[6], ref highP)) return "Error: highP is not valid";

            bool bCumulative = false;

            // With seven required arguments, Cumulative is at index 7; a call with only the seven
            // required arguments returns the density.
            if (parameters.Count > BaseParametersCount) //7 base parameters up to highP
            {
                //Parameter: Double/Variant [Optional]
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative)) //BaseParametersCount up to highP
                    return "Error: Cumulative is not valid";

                // Bounds are read only when at least one argument follows Cumulative, meaning nine
                // or more arguments in all.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Optional parsing starts at BaseParametersCount, so this value has to stay
                    // equal to the seven required parameters.
                    mDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!mDistrParams.ReflectDistribBounds())
                        return mDistrParams.Error;
                }

            }

            // The flag is sent as a one-element Int32 array: 1 for cumulative, 0 for density.
            Int32[] pCumulative = { bCumulative ? 1 : 0 };

            byte bSuccess = 0;
            double dResult = 0;

            //If optional arguments are not present then do not pass empty arrays
            if (mDistrParams == null)
            {
                // When no bounds are given, null is passed for the mode, min, max and shift
                // arrays.
                bSuccess = LantarioSplitTriangleProb10_Core(out dResult, x, x_count, low, medium, high, lowP, mediumP, highP, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                bSuccess = LantarioSplitTriangleProb10_Core(out dResult, x, x_count, low, medium, high, lowP, mediumP, highP, pCumulative, mDistrParams.pBoundsMode, mDistrParams.pMin,
                                               mDistrParams.pMax, mDistrParams.UseShiftValue ? mDistrParams.pShift : null, error_buffer);
                mDistrParams = null;
            }

            if (bSuccess == 0)
            {
                // A zero return means failure, and the cell shows the native error text.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The zero-probability sentinel is replaced by Utils.szero instead of a literal 0.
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
