/*
 * Defines a spreadsheet function for the DevExpress spreadsheet engine that passes a range x and
 * the numbers low, mode, high, lowP and highP to a native routine, then returns the number that
 * routine produces. Evaluate reads the arguments in order and stops with a text error at the first
 * one that is not valid. It then reads the optional cumulative flag and, if more arguments follow,
 * builds CDistrExtendedParams from them. The native call returns a status byte and writes its
 * result through an out parameter. When the call fails, the message is read back from a static
 * buffer that all evaluations of this class share.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioTriangleAltProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point. Evaluate treats a zero return byte as failure. The array parameters
        /// are marshalled as pointers, so Evaluate passes null for any slot it has no value for.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangleAltProb_Core(out double rc, double[] x, int x_count, double low, double mode, double high, double lowP, double highP, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioTriangleAltProb";
        public LantarioTriangleAltProb()
        {
            // Nine slots in call order: the x range, the five required numbers, then three
            // optional numbers. ConvertEmptyValueToZero = false stops the engine from turning an
            // empty cell into 0 before Evaluate sees it.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Subrange, ParameterAttributes.None){ ConvertEmptyValueToZero = false } ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false } ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false } ,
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
                // Because the function is not volatile, the engine recalculates the cell only when
                // its inputs change.
                return false;
            }
        }
        /// <summary>
        /// One static buffer serves every evaluation of this class. The native routine writes its
        /// message here, and Utils.ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Counts x and the five required numbers, so index 6 is the first optional argument, the
        /// cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 6;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) //MAIN FUNCTION BODY
        {
            CDistrExtendedParams extparams = null;
            double[] x;
            int x_count;
            // x_count goes to the native routine with the array, because that routine receives
            // only a pointer.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";

            double low = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref low)) return "Error: low is not valid";

            double mode = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref mode)) return "Error: mode is not valid";

            double high = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref high)) return "Error: high is not valid";

            double lowP = 0.0;
            if (!Utils.coerce_to_double(parameters[4], ref lowP)) return "Error: lowP is not valid";

            double highP = 0.0;
            if (!Utils.coerce_to_double(parameters[5], ref highP)) return "Error: highP is not valid";

            bool cumulative = false;
            // Example: with 6 arguments, cumulative stays false. With 7, only index 6 is read.
            // With 8 or 9, CDistrExtendedParams is also built, using BaseParametersCount as its
            // offset into the list.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    extparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If this check fails, its Error text becomes the cell result and the native
                    // routine is never called.
                    if (!extparams.ReflectDistribBounds()) return extparams.Error;
                }
            }

            // The flag is sent as a one-element int array, 1 for true and 0 for false, to match
            // the int[] in the import.
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };

            byte suc = 0;
            double rc = 0.0;
            // Without extended arguments, the bounds mode, min, max and shift slots are all null.
            // With them, the shift array is sent only when UseShiftValue is set.
            if (extparams == null)
                suc = LantarioTriangleAltProb_Core(out rc, x, x_count, low, mode, high, lowP, highP, pCumulative, null, null, null, null, error_buffer);
            else
            {
                suc = LantarioTriangleAltProb_Core(out rc, x, x_count, low, mode, high, lowP, highP, pCumulative, extparams.pBoundsMode, extparams.pMin, extparams.pMax, extparams.UseShiftValue ? extparams.pShift : null, error_buffer);
                extparams = null;
            }

            // On failure the cell shows the buffer's message, and rc is ignored.
            if (suc == 0) return Utils.ReturnErrorStr(ref error_buffer);
            return rc;

        }

        /// <summary>
        /// The culture argument is ignored, so the name is the same in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }

    }

}
