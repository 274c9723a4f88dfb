/*
 * Defines a spreadsheet function for the DevExpress spreadsheet engine that hands a range x and
 * the numbers alpha, beta and theta to a native routine and returns the value it computes.
 * Evaluate converts the arguments in sequence and returns a text error naming the first one that
 * is not valid. An optional cumulative flag is then read. If at least one more argument follows
 * the flag, the remaining arguments are handed to CDistrExtendedParams, whose arrays are passed to
 * the native call; otherwise nulls are passed. A zero status byte means failure, and the error
 * text comes from a static buffer shared by every evaluation of this class.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioWeibull3Prob : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibull3Prob_Core(out double rc, double[] x, int x_count, double alpha, double beta, double theta, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioWeibull3Prob";
        public LantarioWeibull3Prob()
        {
            // Seven slots: the x range, alpha, beta and theta, then three optional numbers.
            // ConvertEmptyValueToZero = false leaves empty cells empty instead of 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Subrange, ParameterAttributes.None){ ConvertEmptyValueToZero = false } ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false } ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false } ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false } ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false } ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false } ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false } ,
            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Number;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                // Not volatile, so recalculation happens only when an input changes.
                return false;
            }
        }
        /// <summary>
        /// Shared by every evaluation of this class. It carries the native error message back after
        /// a failed call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// x plus the three required numbers, so the cumulative flag is at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) //MAIN FUNCTION BODY
        {
            CDistrExtendedParams extparams = null;
            double[] x;
            int x_count;
            // The count is passed with the array, because the native side receives only the
            // pointer.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";

            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";

            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";

            double theta = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref theta)) return "Error: theta is not valid";

            bool cumulative = false;
            // Example: with 4 arguments cumulative stays false. 5 reads just the flag. 6 or 7 also
            // create CDistrExtendedParams from the list, offset by BaseParametersCount.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    extparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds check fails, its Error text is the result and no native call
                    // is made.
                    if (!extparams.ReflectDistribBounds()) return extparams.Error;
                }
            }

            // The import takes an int pointer, so the flag becomes a one-element array of 1 or 0.
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };
            byte suc = 0;
            double rc = 0.0;
            // Extended slots are null when there are no extended arguments. The shift array is
            // sent only when UseShiftValue is set.
            if (extparams == null)
                suc = LantarioWeibull3Prob_Core(out rc, x, x_count, alpha, beta, theta, pCumulative, null, null, null, null, error_buffer);
            else
            {
                suc = LantarioWeibull3Prob_Core(out rc, x, x_count, alpha, beta, theta, pCumulative, extparams.pBoundsMode, extparams.pMin, extparams.pMax, extparams.UseShiftValue ? extparams.pShift : null, error_buffer);
                extparams = null;
            }

            // On a zero status the buffer's message is returned instead of rc.
            if (suc == 0) return Utils.ReturnErrorStr(ref error_buffer);
            return rc;
        }

        /// <summary>
        /// The culture is ignored, and the name does not change.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }

    }

}
