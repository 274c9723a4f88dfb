/*
 * Wraps a native aggregate calculation as a non-volatile spreadsheet function. It takes a range x,
 * three distribution expressions (frequency, exposure, loss fraction), an optional Cumulative flag
 * and optional extended bound arguments. Evaluate reads x into a double array with its count,
 * validates each distribution in order and returns a text error at the first failure. When more
 * than five arguments are present, a CDistrExtendedParams object built from the argument list
 * supplies bound modes, limits and an optional shift to the native call; otherwise those arrays go
 * as null. A zero byte from the native call becomes the message from the shared error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioAggregateProductProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Number of required arguments. It is both the index of the Cumulative argument and the
        /// offset handed to CDistrExtendedParams, so the argument layout depends on it.
        /// </summary>
        public static int BaseParametersCount = 4;
        // Define an array that describes the function's parameters.
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]
      {
            // Information about the first function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },

            // Information about the second function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },
            // Information about the third function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },
            // Information about the 4th function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false },

            // Information about the 5th function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false },

            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false },
      
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false }
    
      };

        /// <summary>
        /// Static, so all instances share it. It is read only when the native call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioAggregateProductProb10";

        public LantarioAggregateProductProb10()
        {
        }
        /// <summary>
        /// pCumulative, pBoundsMode, pMin, pMax and pShiftValue are passed as arrays, and null
        /// stands for an absent value, as in the call made when no extended arguments are given.
        /// UseLog10 is 0 in both calls Evaluate makes.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", ExactSpelling = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregateProductProb10_LIBCore(out double rc, double[] x, int x_count, string lpstrFrequency, string lpstrExposure, string lpstrLossFraction, int[] pCumulative= null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null, int UseLog10 = 0);

        // This function's name.
        public string Name
        {
            get { return functionName; }
        }

        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            // Return the function's parameters.
            get { return functionParameters; }
        }

        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            // Declare that the function returns a numerical value.
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Value; }
        }

        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            // Declare that the result doesn't depend on the external state.
            // If it did, this property should return true.
            get { return false; }
        }

        // Perform the function's calculations, and return the result as a parameter value.
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            CDistrExtendedParams dstExAogs = null;

            // x is filled from the range argument together with its element count x_count, and the
            // native call receives both.
            double[] x = null;
            int x_count = 0;

            //x
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return ("Error: x is not valid");
            }

            //Frequency
            string lpstrFrequency = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out lpstrFrequency)) return ("Error: Frequency Distribution is not valid");
            //Exposure
            string lpstrExposure = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[2], out lpstrExposure)) return ("Error: Exposure Distribution is not valid");
            //LossFraction
            string lpstrLossFraction = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[3], out lpstrLossFraction)) return ("Error: LossFraction Distribution is not valid");

            bool Cumulative = false;
            // The argument count decides what is read. With 4 arguments, Cumulative stays false
            // and no extended block is built. With 5, only Cumulative is read. With 6 or 7,
            // CDistrExtendedParams is also built and must pass ReflectDistribBounds; otherwise its
            // Error text is returned.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return ("Error: Cumulative is not valid");

                //there are extended parameters
                if (parameters.Count > (BaseParametersCount+1))
                {
                    //bounds
                    dstExAogs = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!dstExAogs.ReflectDistribBounds()) return (dstExAogs.Error);
                }
            }

            // The flag is sent as a one-element int array holding 1 or 0.
            int[] pCumulative = new int[] { Cumulative ? 1 : 0 };


            byte result = 0;
            double rc = 0;
            // Without extended arguments, every bound array goes as null. With them, the shift
            // array is sent only when UseShiftValue is set.
            if (dstExAogs == null)
            {
                result = LantarioAggregateProductProb10_LIBCore(out rc, x, x_count,
                    lpstrFrequency, lpstrExposure, lpstrLossFraction, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                result = LantarioAggregateProductProb10_LIBCore(out rc, x, x_count,
                      lpstrFrequency, lpstrExposure, lpstrLossFraction, pCumulative,
                      dstExAogs.pBoundsMode, dstExAogs.pMin, dstExAogs.pMax, dstExAogs.UseShiftValue ? dstExAogs.pShift : null, error_buffer, 0);
                // Only the local reference is cleared, and nothing later in Evaluate reads it.
                dstExAogs = null;
            }
            // A zero return means failure, and the text written to error_buffer is returned
            // instead of rc.
            if (result == 0)
            {
                return (Utils.ReturnErrorStr(ref error_buffer));
            }
            else
            {
                // A native result equal to Utils.EVALUATE_RET_ZERO_PROB is reported as Utils.szero
                // rather than as that number.
                if (rc == Utils.EVALUATE_RET_ZERO_PROB) return (Utils.szero);
                return (rc);
            }
        }

        /// <summary>
        /// The culture is ignored, so the same name is returned for every locale.
        /// </summary>
        string    IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }    
    }
}
