/*
 * Publishes LantarioZTHypergeoProb10 as a DevExpress spreadsheet custom function whose value is
 * produced by LantarioZTHypergeoProb10_Core in ModelRisk_CoreForLIB.dll. Evaluate converts x to a
 * flat double array and n, d and m to doubles, returning an error string at the first argument
 * that fails. An optional Cumulative flag is then read, and a CDistrExtendedParams object is built
 * only when bounds arguments follow it. A single native call fills the result, and its return code
 * and sentinel value decide between error text, Utils.szero and the number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioZTHypergeoProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        // DLL function import
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTHypergeoProb10_Core(out double rc, double[] x, int x_count, double n, double d, double m,
                                             int[] pCumulative=null, int[] pBoundsMode=null, double[] pMin=null, double[] pMax=null, double[] pShiftValue=null,
                                             byte[] error_bufer = null);

        /// <summary>
        /// Static buffer shared by every instance and call. The native routine writes into it, and
        /// it is read back only when that routine returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Required arguments are x, n, d and m. Index 4 holds Cumulative, and indices 5 and 6 hold
        /// the extended bounds arguments.
        /// </summary>
        public static int BaseParametersCount = 4;

        string functionName = "LantarioZTHypergeoProb10";

        public LantarioZTHypergeoProb10()
        {
            // Seven slots: x, three required numbers, and three optional numbers, all with empty
            // cells left unconverted instead of becoming 0.
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array)                  { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number)                 { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number)                 { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number)                 { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number,ParameterAttributes.IsOptional)   { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number,ParameterAttributes.IsOptional)   { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number,ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false } };
        }

        public string Name
        {
            get { return functionName; }
        }


        /// <summary>
        /// The same array instance is returned on every call, built once by the constructor.
        /// </summary>
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams oDistrParams = null;

            double[] x;
            int x_count;
            // An x that is not a valid one-dimensional array yields an error string, and nothing
            // after it runs.
            if(!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            double n=0;
            if (!Utils.coerce_to_double(parameters[1], ref n))
                return "Error: n is not valid";

            double d=0;
            if (!Utils.coerce_to_double(parameters[2], ref d))
                return "Error: d is not valid";

            double m=0;
            if (!Utils.coerce_to_double(parameters[3], ref m))
                return "Error: m is not valid";

            bool bCumul = false;
            // For example, with Count 7 Cumulative is read from index 4, and since 7 is above 5,
            // extended parameters are built from the rest.
            if(parameters.Count>BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumul))
                    return "Error: Cumulative is not valid";

                if(parameters.Count>BaseParametersCount+1)
                {
                    // Gets the full argument list and the base count. A failed
                    // ReflectDistribBounds returns its Error text, so invalid bounds never reach
                    // native code.
                    oDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false); // Default dist bounds
                    if(!oDistrParams.ReflectDistribBounds())
                        return oDistrParams.Error;
                }
            }
            // Packs the flag into a one-element int array, with 1 for true and 0 for false.
            int[] pCumulOut = {bCumul ? 1 : 0};

            byte ret =0;
            double ret_val=0;
            // With no extended parameters, every bounds and shift pointer is null.
            if (oDistrParams == null)
            {
                // Call function in core DLL
                ret = LantarioZTHypergeoProb10_Core(out ret_val, x, x_count, n, d, m,
                    pCumulOut, null, null, null, null, error_buffer);
            }    
            else
            {
                // Call function in core DLL
                ret = LantarioZTHypergeoProb10_Core(out ret_val, x, x_count, n, d, m,
                    pCumulOut, oDistrParams.pBoundsMode, oDistrParams.pMin, oDistrParams.pMax, oDistrParams.UseShiftValue ? oDistrParams.pShift : null,
                    error_buffer);
                oDistrParams = null;
            }

            // Zero means the native routine failed, and its message in error_buffer is returned as
            // the cell value.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Replaces the sentinel EVALUATE_RET_ZERO_PROB with Utils.szero, and every other value
            // is returned unchanged.
            if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }

        /// <summary>
        /// Ignores the culture and always returns the fixed function name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
