/*
 * Wraps the native LantarioZTBinomialProb10_Core routine as a DevExpress spreadsheet custom
 * function taking x, n, p and up to three optional numbers. Evaluate validates each argument in
 * order and returns an error string at the first failure. It passes the Cumulative flag and, when
 * bounds arguments are present, the arrays from CDistrExtendedParams to a single native call. It
 * then turns the native return code and sentinel value into the cell result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioZTBinomialProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        // DLL function import
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBinomialProb10_Core(out double rc, double[] x, int x_count, double n, double p,
                                             int[] pCumulative=null, int[] pBoundsMode=null, double[] pMin=null, double[] pMax=null, double[] pShiftValue=null,
                                             byte[] error_bufer = null);

        /// <summary>
        /// Shared by all instances because it is static. Each native call overwrites it, and its
        /// content is only read when that call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Required arguments are x, n and p, so index 3 holds Cumulative, and anything beyond
        /// index 3 is handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        string functionName = "LantarioZTBinomialProb10";

        public LantarioZTBinomialProb10()
        {
            // Six slots: the x array, the two required numbers n and p, and three optional
            // numbers.
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array)                  { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number)                 { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number)                 { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number,ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number,ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false },
                                                       new ParameterInfo(ParameterType.Number,ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false } };
        }

        public string Name
        {
            get { return functionName; }
        }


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
            // If x cannot be read as a one-dimensional array, the cell shows an error string and
            // no native call is made.
            if(!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            double n=0;
            if (!Utils.coerce_to_double(parameters[1], ref n))
                return "Error: n is not valid";

            double p=0;
            if (!Utils.coerce_to_double(parameters[2], ref p))
                return "Error: p is not valid";

            bool bCumul = false;
            // For example, =LantarioZTBinomialProb10(A1:A5, 10, 0.3, TRUE) has Count 4, which is
            // above 3, so Cumulative is read. Because 4 is not above 4, oDistrParams stays null.
            if(parameters.Count>BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumul))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the whole argument list plus the base count. If
                    // ReflectDistribBounds returns false, its Error text is returned before any
                    // native call.
                    oDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false); // Default dist bounds
                    if (!oDistrParams.ReflectDistribBounds())
                        return oDistrParams.Error;
                }
            }
            int[] pCumulOut = {bCumul ? 1 : 0};

            byte ret =0;
            double ret_val=0;
            // The two calls differ only in the trailing pointers: null everywhere, or the extended
            // arrays with shift kept only when UseShiftValue is true.
            if (oDistrParams == null)
            {
                ret = LantarioZTBinomialProb10_Core(out ret_val, x, x_count, n, p,
                    pCumulOut, null, null, null, null, error_buffer);
            }    
            else
            {
                ret = LantarioZTBinomialProb10_Core(out ret_val, x, x_count, n, p,
                    pCumulOut, oDistrParams.pBoundsMode, oDistrParams.pMin, oDistrParams.pMax, oDistrParams.UseShiftValue ? oDistrParams.pShift : null,
                    error_buffer);
                oDistrParams = null;
            }
            // Zero signals failure, and the native error text stored in error_buffer is returned
            // instead of a number.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The sentinel EVALUATE_RET_ZERO_PROB is replaced by Utils.szero, and every other
            // value is returned as the number.
            if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
