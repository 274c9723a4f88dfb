/*
 * Defines a spreadsheet function for the DevExpress spreadsheet engine that sends a range x with
 * minimum, mode and maximum to a native routine and returns that routine's number. Evaluate checks
 * the arguments one by one, and the first that fails to convert ends the call with a text message.
 * An optional cumulative flag follows. Any further arguments go to CDistrExtendedParams, whose
 * arrays are passed to the native call; if there are none, nulls are passed. A zero status byte
 * from the call means failure, and the error text is then read from a static buffer shared by
 * every evaluation of this class.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioTriangleProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangleProb_Core(out double rc, double[] x, int x_count, double minimum, double mode, double maximum, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioTriangleProb";
        public LantarioTriangleProb()
        {
            // Seven slots: the x range, three required numbers, then three optional ones. Empty
            // cells are not turned into 0.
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
                // Not volatile, so the cell is recalculated only when one of its inputs changes.
                return false;
            }
        }
        /// <summary>
        /// Every evaluation of this class shares this buffer. It holds the native message that is
        /// shown when a call fails.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// x plus minimum, mode and maximum, so the cumulative flag sits at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) //MAIN FUNCTION BODY
        {
            CDistrExtendedParams extparams = null;
            double[] x;
            int x_count;
            // The array and its count are passed together, because the native side gets only the
            // array pointer.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";

            double minimum = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref minimum)) return "Error: minimum is not valid";

            double mode = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref mode)) return "Error: mode is not valid";

            double maximum = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref maximum)) return "Error: maximum is not valid";

            bool cumulative = false;
            // Example: 4 arguments leave cumulative false. 5 reads only the flag. 6 or 7 also
            // build CDistrExtendedParams from the list, offset by BaseParametersCount.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    extparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failed bounds check returns its Error text as the cell value before any
                    // native call.
                    if (!extparams.ReflectDistribBounds()) return extparams.Error;
                }
            }

            // Sent as a single int, 1 or 0, inside an array to match the pointer parameter.
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };
            byte suc = 0;
            double rc = 0.0;
            // With no extended arguments, all four extended slots are null. Otherwise the shift
            // array is included only when UseShiftValue is set.
            if (extparams == null)
                suc = LantarioTriangleProb_Core(out rc, x, x_count, minimum, mode, maximum, pCumulative, null, null, null, null, error_buffer);
            else
            {
                suc = LantarioTriangleProb_Core(out rc, x, x_count, minimum, mode, maximum, pCumulative, extparams.pBoundsMode, extparams.pMin, extparams.pMax, extparams.UseShiftValue ? extparams.pShift : null, error_buffer);
                extparams = null;
            }

            // A zero status means rc is not used, and the cell shows the buffer's message instead.
            if (suc == 0) return Utils.ReturnErrorStr(ref error_buffer);
            return rc;
        }


        /// <summary>
        /// Returns the same name for any culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }

    }

}
