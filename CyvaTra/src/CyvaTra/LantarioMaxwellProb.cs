/*
 * Provides LantarioMaxwellProb as a spreadsheet function that takes x values and a single shape
 * value a, with optional cumulative and extended bound arguments, passing them to the native
 * LantarioMaxwellProb_Core export. Evaluate reads the arguments in order, and any one that cannot
 * be read ends the call with an error string. Extended parameters are built only when arguments
 * follow the cumulative flag, and they decide which of the two core calls runs. Failure is
 * signalled by a zero byte, and the text is taken from the class-wide static error_buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioMaxwellProb : ICustomFunction
    {
        /// <summary>
        /// Native argument order: out result, x with its count, a, then the array arguments, where
        /// null marks an option as absent. A return value of 0 means failure, with the message
        /// placed in error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMaxwellProb_Core(out double rc, double[] x, int x_count
                                    , double a,
                                     int[] pCumulative = null,
                                    int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                        byte[] error_bufer = null);


        /// <summary>
        /// All instances and calls of this class share this buffer, so the text read after a
        /// failure is whatever the last core call wrote.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Counts the leading arguments x and a, so index 2 holds the cumulative flag and index 3
        /// onward holds extended arguments.
        /// </summary>
        public static int BaseParametersCount = 2;
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioMaxwellProb";

        public LantarioMaxwellProb()
        {
            this.functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //x
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //a
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //cumulative
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //pMin
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //pMax
        };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;

        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ext_params = null;



            // Reading x yields both the values and their count x_count, and the count is passed to
            // the core separately.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] xArray, out int x_count)) { return "Error: x is not valid"; }


            double a = 0;
            if (!Utils.coerce_to_double(parameters[1], ref a)) return "Error: a is not valid";




            bool cumulative = false;
            // Example: two arguments keep cumulative false, three read only the flag, and four or
            // five also build CDistrExtendedParams from index 2.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds step fails, its Error text is returned and the core is not
                    // called.
                    if (!ext_params.ReflectDistribBounds()) return ext_params.Error;
                }
            }

            // The flag travels as a one-element array, {1} for TRUE and {0} otherwise, because the
            // core expects a pointer.
            int[] cumulativeT = new int[1] { cumulative ? 1 : 0 };

            byte rc_call = 0;
            double res = 0;
            if (ext_params == null)
            {
                // With no extended parameters, null is passed for the bounds mode, min, max and
                // shift.
                rc_call = LantarioMaxwellProb_Core(out res, xArray, x_count, a, cumulativeT, null, null, null, null, error_buffer);
            }
            else
            {
                // Shift is forwarded only when UseShiftValue is true.
                rc_call = LantarioMaxwellProb_Core(out res, xArray, x_count, a, cumulativeT,
                     ext_params.pBoundsMode, ext_params.pMin, ext_params.pMax, ext_params.UseShiftValue ? ext_params.pShift : null, error_buffer);
                ext_params = null;
            }

            // A return of 0 from the core replaces res with the decoded message from error_buffer.
            if (rc_call == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return res;
        }

        string IFunction.GetName(CultureInfo culture) => this.functionName;
    }
}
