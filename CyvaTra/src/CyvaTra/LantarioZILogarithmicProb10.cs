using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using RRisk = DevExpress.Spreadsheet.Range;

#if NA_x32
using uint_ptr=System.UInt32;
#else
using uint_ptr = System.UInt64;
#endif

namespace CyvaTra
{
    public class LantarioZILogarithmicProb10 : ICustomFunction
    {

        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioZILogarithmicProb10_Core(out double rc, double[] x, int x_count, double theta, double pi,
                                int[] pCumulative = null,
                                int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioZILogarithmicProb10";
        public static int BaseParametersCount = 3;

        readonly ParameterInfo[] functionParameters;

        public LantarioZILogarithmicProb10()
        {
            functionParameters = new ParameterInfo[3 + 3];
            functionParameters[0] = new ParameterInfo(ParameterType.RangeOrScalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[4] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[5] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        bool IFunction.Volatile { get { return false; } }

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams bounds_reflect = null;

            int n;
            double[] x;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out n))
                return "Error: x is not valid";

            double theta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref theta))
                return "Error: theta is not valid";

            double pi = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref pi))
                return "Error: pi is not valid";

            bool cumulative = false;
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

            int[] pCmltv = new int[] { cumulative ? 1 : 0 };
            byte ret_core = 0;

            double ret_core_value = 0;
            if (bounds_reflect == null)
            {
                ret_core = LantarioZILogarithmicProb10_Core(out ret_core_value, x, n, theta, pi, pCmltv, null, null, null, null, error_buffer);
            }
            else
            {
                ret_core = LantarioZILogarithmicProb10_Core(out ret_core_value, x, n, theta, pi, pCmltv, bounds_reflect.pBoundsMode, bounds_reflect.pMin, bounds_reflect.pMax, bounds_reflect.UseShiftValue ? bounds_reflect.pShift : null, error_buffer);
                bounds_reflect = null; // help GC to remove temp array
            }

            if (ret_core == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            if (ret_core_value == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero; // return 0 value
            return ret_core_value;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
