/*
 * Defines a spreadsheet function for the DevExpress spreadsheet engine that passes a range x, a
 * minimum and a maximum to a native routine and returns its numeric result. Evaluate converts the
 * required arguments in order and returns a text error at the first one that fails. It then
 * optionally reads a cumulative flag and, when more arguments are present, wraps them in
 * CDistrExtendedParams. Their arrays, or nulls, go to the native call along with the other values.
 * A zero status byte from that call means failure, and the message is taken from a static buffer
 * shared by every evaluation of this class.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioUniformProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioUniformProb_Core(out double rc, double[] x, int x_count, double minimum, double maximum, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioUniformProb";
        public LantarioUniformProb()
        {
            // Six slots: the x range, two required numbers, then three optional numbers. Empty
            // cells stay empty rather than becoming 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Subrange, ParameterAttributes.None){ ConvertEmptyValueToZero = false } ,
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
                // Not volatile, so the engine recomputes the cell only when its inputs change.
                return false;
            }
        }
        /// <summary>
        /// A single buffer for the whole class. The native routine fills it on failure, and
        /// ReturnErrorStr turns it into the cell text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// x, minimum and maximum. The cumulative flag is therefore at index 3.
        /// </summary>
        public static int BaseParametersCount = 3;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) //MAIN FUNCTION BODY
        {
            CDistrExtendedParams extparams = null;
            double[] x;
            int x_count;
            // x_count travels with the array, since the native routine receives only a pointer.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";

            double minimum = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref minimum)) return "Error: minimum is not valid";

            double maximum = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref maximum)) return "Error: maximum is not valid";

            bool cumulative = false;

            // Example: 3 arguments keep cumulative false. 4 reads the flag only. 5 or 6 also build
            // CDistrExtendedParams starting at BaseParametersCount.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    extparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // When the bounds check fails, its Error text is returned and the native
                    // routine is skipped.
                    if (!extparams.ReflectDistribBounds()) return extparams.Error;
                }
            }

            // A one-element int array holding 1 or 0, as the import expects.
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };
            byte suc = 0;
            double rc = 0.0;
            // The bounds mode, min, max and shift are null unless extended arguments exist. The
            // shift array is sent only when UseShiftValue is set.
            if (extparams == null)
                suc = LantarioUniformProb_Core(out rc, x, x_count, minimum, maximum, pCumulative, null, null, null, null, error_buffer);
            else
            {
                suc = LantarioUniformProb_Core(out rc, x, x_count, minimum, maximum, pCumulative, extparams.pBoundsMode, extparams.pMin, extparams.pMax, extparams.UseShiftValue ? extparams.pShift : null, error_buffer);
                extparams = null;
            }

            // Failure replaces rc with the buffer's message.
            if (suc == 0) return Utils.ReturnErrorStr(ref error_buffer);
            return rc;
        }


        string IFunction.GetName(CultureInfo culture) { return functionName; }

    }
}
