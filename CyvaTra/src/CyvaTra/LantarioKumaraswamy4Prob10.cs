/*
 * Turns a cell range and five numeric arguments into native types, passes them to an exported
 * routine in ModelRisk_CoreForLIB.dll and turns its result into a cell value. Evaluate reads the
 * arguments in order and stops at the first invalid one with an error string. The cumulative flag
 * and the extended arguments are read only when supplied. Native failures are reported from a
 * static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioKumaraswamy4Prob10 : ICustomFunction
    {
        /// <summary>
        /// Count of required arguments (x, alpha, beta, min, max); it is also the index of the
        /// optional cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 5;       
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// A return of 0 is treated as failure, with the message left in error_bufer; otherwise rc
        /// holds the value. Optional arrays that are not used are passed as null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioKumaraswamy4Prob10_Core(out double rc, double[] x, int x_count, double alpha, double beta, double min, double max, int[]? pCumulative = null, int[]? pBoundsMode = null, double[] ? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        /// <summary>
        /// One buffer shared by every instance and reused on each call: the native routine fills it
        /// and ReturnErrorStr reads it after a failure.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioKumaraswamy4Prob10()
        {
            // Five required slots then three optional ones, in the order Evaluate reads them.
            // Blank cells are not converted to zero, so empty inputs reach the parsing helpers
            // unchanged.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        string functionName = "LantarioKumaraswamy4Prob10";

        public string Name { get { return functionName; } }



        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        bool IFunction.Volatile { get { return false; } }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? ExtParams = null;

            // Flattens the first argument into x_arr with its length in x_count; a failure ends
            // evaluation with an error string.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[]? x_arr, out int x_count))
                return "Error: x is not valid";

            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            double min = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref min))
                return "Error: min is not valid";

            double max = 0.0;
            if (!Utils.coerce_to_double(parameters[4], ref max))
                return "Error: max is not valid";

            bool cumulative = false;
            // With six arguments only the flag at index 5 is read. With seven or eight,
            // CDistrExtendedParams is also built from the whole list and that same index.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";

                
                if (parameters.Count > (BaseParametersCount+1))
                {
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;
                }
            }

            // The flag is passed as a one-element int array: true gives [1], and false or an
            // absent flag gives [0].
            int[] cumulativeArr = new int[1];
            cumulativeArr[0] = cumulative ? 1 : 0;

            Byte ret = 1;
            double eval_ret = 0.0;


            if (ExtParams == null)
            {
                ret = LantarioKumaraswamy4Prob10_Core(out eval_ret, x_arr, x_count, alpha, beta, min, max, cumulativeArr, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise the native
                // side receives null for it.
                ret = LantarioKumaraswamy4Prob10_Core(out eval_ret, x_arr, x_count, alpha, beta, min, max,
                                                cumulativeArr, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue? ExtParams.pShift : null, 
                                                error_buffer);
                ExtParams = null;
            }            

            if (ret == 0)
            {                
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // A result equal to the EVALUATE_RET_ZERO_PROB marker is returned as Utils.szero
            // rather than as a number.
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
