/*
 * Defines a spreadsheet function for the DevExpress spreadsheet engine that passes a range x with
 * the numbers Mean, High and p to a native routine and returns the number it yields. Evaluate
 * converts each required argument in turn and returns a text error as soon as one is not valid. It
 * then reads an optional cumulative flag. When further arguments follow, it builds
 * CDistrExtendedParams from them, and its arrays are sent in place of nulls. The native routine
 * signals failure with a zero status byte, and the message is then read from a static buffer
 * shared across every evaluation of this class.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioWeibullAlt3Prob : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullAlt3Prob_Core(out double rc, double[] x, int x_count, double Mean, double High, double p, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioWeibullAlt3Prob";
        public LantarioWeibullAlt3Prob()
        {
            // Seven slots: the x range, three required numbers, then three optional ones. Empty
            // cells are not converted to 0.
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
                // Not volatile, so the cell is recomputed only when its inputs change.
                return false;
            }
        }
        /// <summary>
        /// A single static buffer for the class, which the native routine fills with its message on
        /// failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Counts x, Mean, High and p, so index 4 holds the cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 4;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) //MAIN FUNCTION BODY
        {
            CDistrExtendedParams extparams = null;
            double[] x;
            int x_count;
            // x_count is passed with x, because the native side receives only the array pointer.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";

            double Mean = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref Mean)) return "Error: Mean is not valid";

            double High = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref High)) return "Error: XHigh is not valid";

            double p = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref p)) return "Error: p is not valid";

            bool cumulative = false;
            // Example: 4 arguments keep cumulative false. 5 reads only the flag. 6 or 7 also build
            // CDistrExtendedParams, offset by BaseParametersCount.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    extparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failed bounds check returns its Error text, and the native routine is not
                    // called.
                    if (!extparams.ReflectDistribBounds()) return extparams.Error;
                }
            }

            // Passed as a one-element int array, 1 for true and 0 for false.
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };
            byte suc = 0;
            double rc = 0.0;
            // All extended slots are null without extended arguments. With them, the shift array
            // is sent only when UseShiftValue is set.
            if (extparams == null)
                suc = LantarioWeibullAlt3Prob_Core(out rc, x, x_count, Mean, High, p, pCumulative, null, null, null, null, error_buffer);
            else
            {
                suc = LantarioWeibullAlt3Prob_Core(out rc, x, x_count, Mean, High, p, pCumulative, extparams.pBoundsMode, extparams.pMin, extparams.pMax, extparams.UseShiftValue ? extparams.pShift : null, error_buffer);
                extparams = null;
            }

            // When the status is zero, the cell shows the buffer's message rather than rc.
            if (suc == 0) return Utils.ReturnErrorStr(ref error_buffer);
            return rc;
        }


        /// <summary>
        /// The same name is returned regardless of culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }

    }
}
