/*
 * Exposes a spreadsheet function that checks its worksheet arguments and passes them to a native
 * core routine, returning either that routine's number or an error string. Evaluate turns the
 * first argument into a double array, coerces n, d, m and pi to doubles, then optionally reads a
 * cumulative flag and extended bound settings before making one P/Invoke call. The native call
 * signals success through its byte result and writes failure text into a static buffer, which
 * Evaluate converts into the returned string. The parameter table built by the constructor must
 * stay aligned with the indexes Evaluate reads.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;


namespace CyvaTra
{
    public class LantarioZIHypergeoProb10 : ICustomFunction
    {
        /// <summary>
        /// A zero return means failure, with the message written into error_bufer; rc receives the
        /// result. Evaluate passes null for the optional bound and shift arrays when no extended
        /// arguments were given.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioZIHypergeoProb10_Core(out double rc, double[] x, int x_count, double n, 
                                double d, double m, double pi,
                                int[] pCumulative = null,
                                int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioZIHypergeoProb10";

        /// <summary>
        /// Number of required arguments; it is also the index of the optional cumulative flag and
        /// the threshold Evaluate compares parameters.Count against.
        /// </summary>
        public static int BaseParametersCount = 5;

        readonly ParameterInfo[] functionParameters;

        public LantarioZIHypergeoProb10()
        {
            // Five required slots (x, n, d, m, pi) followed by three optional ones; empty cells
            // are not converted to zero.
            functionParameters = new ParameterInfo[5 + 3];
            functionParameters[0] = new ParameterInfo(ParameterType.RangeOrScalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[4] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[5] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[6] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[7] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Shared by every instance and every call of this class: the native routine fills it on
        /// failure and ReturnErrorStr reads it back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams bounds_reflect = null;

            // n holds the element count of x, not the distribution's n argument, which is kept in
            // nCs.
            int n;
            double[] x;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out n))
                return "Error: x is not valid";

            double nCs = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref nCs))
                return "Error: n is not valid";

            double d = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref d))
                return "Error: d is not valid";

            double m = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref m))
                return "Error: m is not valid";

            double pi = 0.0;
            if (!Utils.coerce_to_double(parameters[4], ref pi))
                return "Error: pi is not valid";

            bool cumulative = false;
            // Example: with six arguments Count is 6, so the cumulative flag is read, but 6 > 6 is
            // false and no bounds object is built; a seventh or eighth argument brings in
            // CDistrExtendedParams.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    bounds_reflect = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!bounds_reflect.ReflectDistribBounds())
                        return bounds_reflect.Error;
                }
            }
            // The native side takes the flag through an int array: 1 for cumulative, 0 otherwise.
            int[] pCmltv = new int[] { cumulative ? 1 : 0 };
            byte ret_core = 0;

            double ret_core_value = 0;
            if (bounds_reflect == null)
            {
                ret_core = LantarioZIHypergeoProb10_Core(out ret_core_value, x, n, nCs, d, m, pi, pCmltv, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise null goes in
                // its place.
                ret_core = LantarioZIHypergeoProb10_Core(out ret_core_value, x, n, nCs, d, m, pi, pCmltv, bounds_reflect.pBoundsMode, bounds_reflect.pMin, bounds_reflect.pMax, bounds_reflect.UseShiftValue ? bounds_reflect.pShift : null, error_buffer);
                bounds_reflect = null; // help GC to remove temp array
            }

            if (ret_core == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // A zero probability comes back as the EVALUATE_RET_ZERO_PROB sentinel and is mapped
            // to Utils.szero instead of being returned as a raw number.
            if (ret_core_value == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero; // return 0 value
            return ret_core_value;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
