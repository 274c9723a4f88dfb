using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that passes x, min, max and step, plus the optional cumulative flag and
    /// bounds, to the native step-uniform routine and returns its result or its error text.
    /// </summary>
    public class LantarioStepUniformProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioStepUniformProb10";

        /// <summary>
        /// The native routine returns 0 on failure and writes its message into error_bufer; min,
        /// max and step must stay in the same order as the native export.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStepUniformProb10_Core(
            out double rc, double[] x, int x_count, double min, double max, double step, Int32[] pCumulative = null, Int32[] pBoundsMode = null,
            double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Creates new instance of the LantarioStepUniformProb10 custom function.
        /// </summary>
        public LantarioStepUniformProb10()
        {
            // define 7-parameter list accepted
            // by the LantarioStepUniformProb10 function.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Vector, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Vector          x
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          min
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          max
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          step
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
        public static int BaseParametersCount = 4;          // Inlcude up to:  step
        /// <summary>
        /// One static buffer is shared by all evaluations of this function, and each failed call
        /// overwrites it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // DistrExtendedParams object to hold bounds and shift values
            CDistrExtendedParams mDistrParams = null;

            //Parameter: Vector
            double[] x; int x_count;
            // x_count tells the native side how many of the x values to read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            //Parameter: Double
            double min = 0;
            if (!Utils.coerce_to_double(parameters[1], ref min)) return "Error: min is not valid";

            //Parameter: Double
            double max = 0;
            if (!Utils.coerce_to_double(parameters[2], ref max)) return "Error: max is not valid";

            //Parameter: Double
            double step = 0;
            if (!Utils.coerce_to_double(parameters[3], ref step)) return "Error: step is not valid";

            bool bCumulative = false;

            // Cumulative is the argument at index 4; with just min, max and step given, the
            // density is returned.
            if (parameters.Count > BaseParametersCount) //BaseParametersCount up to :step
            {
                //Parameter: Double/Variant [Optional]
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                // Bounds are created only when arguments follow Cumulative.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // CDistrExtendedParams starts reading at BaseParametersCount, so this value
                    // must equal the four required parameters.
                    mDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!mDistrParams.ReflectDistribBounds())
                        return mDistrParams.Error;
                }

            }

            // The flag travels as a one-element Int32 array: 1 for cumulative and 0 for density.
            Int32[] pCumulative = { bCumulative ? 1 : 0 };

            byte bSuccess = 0;
            double dResult = 0;

            //If optional arguments are not present then do not pass empty arrays
            if (mDistrParams == null)
            {
                // When there are no extended parameters, every extended array is passed as null
                // rather than empty.
                bSuccess = LantarioStepUniformProb10_Core(out dResult, x, x_count, min, max, step, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                bSuccess = LantarioStepUniformProb10_Core(out dResult, x, x_count, min, max, step, pCumulative, mDistrParams.pBoundsMode, mDistrParams.pMin,
                                               mDistrParams.pMax, mDistrParams.UseShiftValue ? mDistrParams.pShift : null, error_buffer);
                mDistrParams = null;
            }

            if (bSuccess == 0)
            {
                // A zero return means failure, and the cell receives the message from
                // error_buffer.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // EVALUATE_RET_ZERO_PROB marks a probability of zero and is returned as
                // Utils.szero rather than as 0.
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
