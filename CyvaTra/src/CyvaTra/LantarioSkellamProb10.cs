using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that passes x, Lambda1 and Lambda2, plus the optional cumulative flag
    /// and bounds, to the native Skellam routine and returns its result or its error text.
    /// </summary>
    public class LantarioSkellamProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSkellamProb10";

        /// <summary>
        /// The native routine returns 0 on failure and writes its message into error_bufer; the
        /// order of the arguments must match the native export exactly.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSkellamProb10_Core(
            out double rc, double[] x, int x_count, double Lambda1, double Lambda2, Int32[] pCumulative = null, Int32[] pBoundsMode = null,
            double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Creates new instance of the LantarioSkellamProb10 custom function.
        /// </summary>
        public LantarioSkellamProb10()
        {
            // define 6-parameter list accepted
            // by the LantarioSkellamProb10 function.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Vector, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Vector          x
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          Lambda1
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          Lambda2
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
        public static int BaseParametersCount = 3;         // Inlcude up to: Lambda2
        /// <summary>
        /// Shared by every call of this function, so two evaluations running at once would write
        /// into the same message buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // DistrExtendedParams object to hold bounds and shift values
            CDistrExtendedParams mDistrParams = null;

            //Parameter: Vector
            double[] x; int x_count;
            // x may be a single cell or a range; x_count is passed next to the array so the native
            // side knows how many values to read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            //Parameter: Double
            double Lambda1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref Lambda1)) return "Error: Lambda1 is not valid";

            //Parameter: Double
            double Lambda2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref Lambda2)) return "Error:  Lambda2 is not valid";

            bool bCumulative = false;

            // Optional arguments start at index 3 (BaseParametersCount); with exactly 3 arguments
            // the density is returned with no bounds.
            if (parameters.Count > BaseParametersCount) //3 base parameters up to Lambda2
            {
                //Parameter: Double/Variant [Optional]
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                // Bounds are read only when something follows Cumulative, so a call with just
                // Cumulative never builds CDistrExtendedParams.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // The starting index passed here is BaseParametersCount; changing the count of
                    // required parameters without updating it would make the bounds read the wrong
                    // cells.
                    mDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!mDistrParams.ReflectDistribBounds())
                        return mDistrParams.Error;
                }

            }

            // The flag goes across as a one-element Int32 array, 1 for cumulative and 0 for
            // density.
            Int32[] pCumulative = { bCumulative ? 1 : 0 };

            byte bSuccess = 0;
            double dResult = 0;

            //If optional arguments are not present then do not pass empty arrays
            if (mDistrParams == null)
            {
                // No extended parameters, so null is passed for the bounds mode, min, max and
                // shift rather than empty arrays.
                bSuccess = LantarioSkellamProb10_Core(out dResult, x, x_count, Lambda1, Lambda2, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                bSuccess = LantarioSkellamProb10_Core(out dResult, x, x_count, Lambda1, Lambda2, pCumulative, mDistrParams.pBoundsMode, mDistrParams.pMin,
                                               mDistrParams.pMax, mDistrParams.UseShiftValue ? mDistrParams.pShift : null, error_buffer);
                mDistrParams = null;
            }

            if (bSuccess == 0)
            {
                // On failure the cell shows the text from error_buffer instead of a number.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The native side reports a probability of zero with the sentinel
                // EVALUATE_RET_ZERO_PROB, and it is replaced by Utils.szero instead of a plain 0.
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
