/*
 * Exposes LantarioNCChiSqProb as a spreadsheet function that takes x values, nu and NCP, plus
 * optional cumulative and extended bound arguments, and forwards them to the native
 * LantarioNCChiSqProb_Core export. Evaluate converts each argument in turn and returns a specific
 * error string for the first one that fails. Whether extended parameters exist decides between a
 * core call with null option arrays and one with arrays from CDistrExtendedParams. The core
 * reports failure by returning 0 and writing into the static error_buffer shared by the class, and
 * that text is then returned instead of the number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioNCChiSqProb : ICustomFunction
    {
        /// <summary>
        /// Native order: out result, x with its count, nu, NCP, then the array arguments, where
        /// null marks an unused option. A 0 return means the message is in error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNCChiSqProb_Core(out double rc, double[] x, int x_count
                                    , double nu, double NCP,
                                     int[] pCumulative = null,
                                    int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                        byte[] error_bufer = null);


        /// <summary>
        /// All calls and instances of this class share this buffer, and it is read right after a
        /// failed core call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Counts the leading arguments x, nu and NCP, so index 3 is the cumulative flag and later
        /// arguments turn on extended parameters.
        /// </summary>
        public static int BaseParametersCount = 3;
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNCChiSqProb";

        public LantarioNCChiSqProb()
        {
            this.functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //x
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //nu
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //NCP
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



            // The x argument supplies both the value array and the count the core needs; if it
            // fails, nu and NCP are never read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] xArray, out int x_count)) { return "Error: x is not valid"; }


            double nu = 0;
            if (!Utils.coerce_to_double(parameters[1], ref nu)) return "Error: nu is not valid";

            double NCP = 0;
            if (!Utils.coerce_to_double(parameters[2], ref NCP)) return "Error: NCP is not valid";

            bool cumulative = false;
            // Example: three arguments leave cumulative false, four read only the flag, and five
            // or six also build CDistrExtendedParams from index 3.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failure to apply the bounds returns ext_params.Error without calling the
                    // core.
                    if (!ext_params.ReflectDistribBounds()) return ext_params.Error;
                }
            }

            // Wrapped as a one-element array because the core takes the flag by pointer: {1} for
            // TRUE, {0} for FALSE or omitted.
            int[] cumulativeT = new int[1] { cumulative ? 1 : 0 };

            byte rc_call = 0;
            double res = 0;
            if (ext_params == null)
            {
                // With no extended parameters, only nu, NCP and the flag carry information, and
                // the other pointers are null.
                rc_call = LantarioNCChiSqProb_Core(out res, xArray, x_count, nu, NCP, cumulativeT, null, null, null, null, error_buffer);
            }
            else
            {
                // Shift is included only when UseShiftValue holds; otherwise null is passed.
                rc_call = LantarioNCChiSqProb_Core(out res, xArray, x_count, nu, NCP, cumulativeT,
                     ext_params.pBoundsMode, ext_params.pMin, ext_params.pMax, ext_params.UseShiftValue ? ext_params.pShift : null, error_buffer);
                ext_params = null;
            }

           

            // A zero return means failure, so the message from error_buffer is returned rather
            // than res.
            if (rc_call == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return res;
        }

        string IFunction.GetName(CultureInfo culture) => this.functionName;
    }
}
