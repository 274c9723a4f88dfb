/*
 * Implements LantarioModPERTProb as a spreadsheet function whose four required scalars are
 * minimum, mode, maximum and gamma, following the x values, with optional cumulative and extended
 * bound arguments. Evaluate checks the arguments one at a time and returns an error string at the
 * first one it cannot read. It then calls the native LantarioModPERTProb_Core export either with
 * null option arrays or with those taken from CDistrExtendedParams. A zero byte from the core
 * makes the message in the shared static error_buffer the result; otherwise the double written to
 * res is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioModPERTProb : ICustomFunction
    {
        /// <summary>
        /// The argument order must match the native export exactly: out result, x with its count,
        /// minimum, mode, maximum, gamma, and then the array arguments. Null for any array argument
        /// means not supplied, and a return of 0 means failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioModPERTProb_Core(out double rc, double[] x, int x_count
                                    , double minimum, double mode, double maximum, double gamma,
                                     int[] pCumulative = null,
                                    int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                        byte[] error_bufer = null);


        /// <summary>
        /// A single buffer is shared across every instance and call of this class and is read only
        /// after a failing core call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Counts the leading arguments x, minimum, mode, maximum and gamma, so index 5 is the
        /// cumulative flag and later arguments enable extended parameters.
        /// </summary>
        public static int BaseParametersCount = 5;
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioModPERTProb";

        public LantarioModPERTProb() 
        {
            this.functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //x
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //minimum
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //mode
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //maximum
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //gamma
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



            // x is read first; if it cannot be turned into xArray and x_count, none of the scalar
            // arguments are examined.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] xArray, out int x_count)) { return "Error: x is not valid"; }


            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[1], ref minimum)) return "Error: minimum is not valid";

            double mode = 0;
            if (!Utils.coerce_to_double(parameters[2], ref mode)) return "Error: mode is not valid";

            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[3], ref maximum)) return "Error: maximum is not valid";

            double gamma = 0;
            // gamma is required and read like the other scalars, so a value that cannot be read
            // ends the call before the optional arguments.
            if (!Utils.coerce_to_double(parameters[4], ref gamma)) return "Error: gamma is not valid";




            bool cumulative = false;
            // Example: with five arguments, cumulative stays false. With six, only the flag is
            // read. With seven or eight, CDistrExtendedParams is built starting at index 5.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // When bounds cannot be applied, ext_params.Error becomes the result and the
                    // core is skipped.
                    if (!ext_params.ReflectDistribBounds()) return ext_params.Error;
                }
            }

            // The core takes the flag by pointer, so it is wrapped as {1} for TRUE or {0} for
            // FALSE or omitted.
            int[] cumulativeT = new int[1] { cumulative ? 1 : 0 };

            byte rc_call = 0;
            double res = 0;
            if (ext_params == null)
            {
                // Null bounds mode, min, max and shift tell the core that only the four scalars
                // and the flag apply.
                rc_call = LantarioModPERTProb_Core(out res, xArray, x_count, minimum, mode, maximum, gamma, cumulativeT, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array goes through only if UseShiftValue is set; otherwise null is
                // passed.
                rc_call = LantarioModPERTProb_Core(out res, xArray, x_count, minimum, mode, maximum, gamma, cumulativeT,
                     ext_params.pBoundsMode, ext_params.pMin, ext_params.pMax, ext_params.UseShiftValue ? ext_params.pShift : null, error_buffer);
                ext_params = null;
            }

           

            // Zero signals failure, and the decoded buffer text is returned in place of res.
            if (rc_call == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return res;
        }

        string IFunction.GetName(CultureInfo culture) => this.functionName;
    }
}
