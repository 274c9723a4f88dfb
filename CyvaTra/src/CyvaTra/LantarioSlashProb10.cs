using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that passes x, mode and scale, plus the optional cumulative flag and
    /// bounds, to the native Slash routine and returns its result or its error text.
    /// </summary>
    public class LantarioSlashProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSlashProb10";

        /// <summary>
        /// The native routine returns 0 on failure and fills error_bufer with the message; the
        /// argument order must match the native export.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSlashProb10_Core(
            out double rc, double[] x, int x_count, double mode, double scale, Int32[] pCumulative = null, Int32[] pBoundsMode = null,
            double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Creates new instance of the LantarioSlashProb10 custom function.
        /// </summary>
        public LantarioSlashProb10()
        {
            // define 6-parameter list accepted
            // by the LantarioSlashProb10 function.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Vector, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Vector          x
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          mode
				new ParameterInfo(ParameterType.Double, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },     //Double          scale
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
        public static int BaseParametersCount = 3;         // Inlcude up to: scale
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
            // The values in x are flattened into an array, and x_count tells the native side how
            // many of them there are.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            //Parameter: Double
            double mode = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mode)) return "Error: mode is not valid";

            //Parameter: Double
            double scale = 0;
            if (!Utils.coerce_to_double(parameters[2], ref scale)) return "Error: scale is not valid";

            bool bCumulative = false;

            // Cumulative is the argument at index 3; with only three arguments, bCumulative stays
            // false and the density is returned.
            if (parameters.Count > BaseParametersCount) //3 base parameters up to: scale
            {
                //Parameter: Double/Variant [Optional]
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                // Bounds are built only when an argument exists past Cumulative.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // BaseParametersCount tells CDistrExtendedParams where the optional arguments
                    // begin, so it must change whenever required parameters are added or removed.
                    mDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!mDistrParams.ReflectDistribBounds())
                        return mDistrParams.Error;
                }

            }

            // The native side expects the flag as a one-element Int32 array: 1 for cumulative, 0
            // for density.
            Int32[] pCumulative = { bCumulative ? 1 : 0 };

            byte bSuccess = 0;
            double dResult = 0;

            //If optional arguments are not present then do not pass empty arrays
            if (mDistrParams == null)
            {
                // Without bounds, the extended arrays are passed as null, never as empty arrays.
                bSuccess = LantarioSlashProb10_Core(out dResult, x, x_count, mode, scale, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                bSuccess = LantarioSlashProb10_Core(out dResult, x, x_count, mode, scale, pCumulative, mDistrParams.pBoundsMode, mDistrParams.pMin,
                                               mDistrParams.pMax, mDistrParams.UseShiftValue ? mDistrParams.pShift : null, error_buffer);
                mDistrParams = null;
            }

            if (bSuccess == 0)
            {
                // A zero return means failure, and the cell receives the decoded native message.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // EVALUATE_RET_ZERO_PROB is the native marker for zero probability and is mapped
                // to Utils.szero rather than returned as 0.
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
