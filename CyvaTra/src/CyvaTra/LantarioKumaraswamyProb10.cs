/*
 * Converts a cell range plus two numeric arguments into native types, calls an exported routine in
 * ModelRisk_CoreForLIB.dll and maps its outcome to a cell value. Evaluate checks the arguments in
 * order and returns an error string at the first bad one. A cumulative flag and extended arguments
 * are parsed only when the caller supplies them. On native failure the message text comes from a
 * static buffer shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioKumaraswamyProb10 : ICustomFunction
    {
        /// <summary>
        /// Number of required arguments (x, alpha, beta) and the position of the optional
        /// cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 3;
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The call is treated as failed when it returns 0, in which case error_bufer holds the
        /// message; on success rc carries the result.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioKumaraswamyProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta, int[]? pCumulative = null, int[]? pBoundsMode = null, double[] ? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioKumaraswamyProb10()
        {
            // Three required and three optional slots; ConvertEmptyValueToZero = false keeps blank
            // cells from being read as 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        string functionName = "LantarioKumaraswamyProb10";

        public string Name { get { return functionName; } }



        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        bool IFunction.Volatile { get { return false; } }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? ExtParams = null;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[]? x_arr, out int x_count))
                return "Error: x is not valid";

            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";           

            bool cumulative = false;
            // Four arguments read only the flag at index 3. Five or six also build
            // CDistrExtendedParams from the list and that index, and any error it reports becomes
            // the cell value.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;
                }
            }

            // The flag crosses to native code as a single int: [1] for true, and [0] for false or
            // when omitted.
            int[] cumulativeArr = new int[1];
            cumulativeArr[0] = cumulative ? 1 : 0;

            Byte ret = 1;
            double eval_ret = 0.0;


            // Without extended arguments the bounds, min, max and shift arrays are all passed as
            // null.
            if (ExtParams == null)
            {
                ret = LantarioKumaraswamyProb10_Core(out eval_ret, x_arr, x_count, alpha, beta, cumulativeArr, null, null, null, null, error_buffer);
            }
            else
            {
                ret = LantarioKumaraswamyProb10_Core(out eval_ret, x_arr, x_count, alpha, beta,
                                                cumulativeArr, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue? ExtParams.pShift : null, 
                                                error_buffer);
                ExtParams = null;
            }            

            if (ret == 0)
            {                
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The EVALUATE_RET_ZERO_PROB marker value is replaced by Utils.szero; any other value
            // is returned as the number.
            if (eval_ret == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return eval_ret;
            }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
