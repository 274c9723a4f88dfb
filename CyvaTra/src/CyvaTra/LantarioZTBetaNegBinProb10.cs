/*
 * Exposes LantarioZTBetaNegBinProb10 as a DevExpress spreadsheet custom function whose value comes
 * from a native routine in ModelRisk_CoreForLIB.dll. Evaluate turns the x argument into a flat
 * double array and coerces s, alpha and beta to numbers. It then reads an optional Cumulative flag
 * and, if more arguments follow, builds a CDistrExtendedParams object. After one native call, a
 * zero return code is mapped to the text in the shared error buffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


using CyvaTra;

namespace CyvaTra
{
    public class LantarioZTBetaNegBinProb10 : ICustomFunction
    {
        /// <summary>
        /// Built once in the constructor and handed to the spreadsheet through
        /// IFunction.Parameters. Their order fixes the argument indices that Evaluate reads.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        // DLL function import
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBetaNegBinProb10_Core(out double rc, double[] x, int x_count, double s, double alpha, double beta,
                                             int[] pCumulative=null, int[] pBoundsMode=null, double[] pMin=null, double[] pMax=null, double[] pShiftValue=null,
                                             byte[] error_bufer = null);

        /// <summary>
        /// The field is static, so one buffer serves every instance and every call. The native
        /// routine writes its message here, and ReturnErrorStr reads it when the return code is 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Count of required arguments (x, s, alpha, beta). It is also the index of the optional
        /// Cumulative argument.
        /// </summary>
        public static int BaseParametersCount = 4;

        string functionName = "LantarioZTBetaNegBinProb10";

        public LantarioZTBetaNegBinProb10()
        {
            // Seven slots: x at index 0, three required numbers at 1 to 3, and three optional
            // numbers at 4 to 6. Setting ConvertEmptyValueToZero to false keeps empty cells from
            // arriving as 0.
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
            if(!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            double s=0;
            if (!Utils.coerce_to_double(parameters[1], ref s))
                return "Error: s is not valid";

            double alpha=0;
            if (!Utils.coerce_to_double(parameters[2], ref alpha))
                return "Error: alpha is not valid";

            double beta=0;
            if (!Utils.coerce_to_double(parameters[3], ref beta))
                return "Error: beta is not valid";

            bool bCumul = false;
            // For example, a call with five arguments has Count 5, so Cumulative is read from
            // index 4. Because 5 is not above 5, no extended parameters are built, and the native
            // call gets nulls for bounds.
            if(parameters.Count>BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumul))
                    return "Error: Cumulative is not valid";

                if(parameters.Count>BaseParametersCount+1)
                {
                    oDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false); // Default dist bounds
                    if(!oDistrParams.ReflectDistribBounds())
                        return oDistrParams.Error;
                }
            }
            // The native routine takes the flag as a one-element int array holding 1 for true or 0
            // for false.
            int[] pCumulOut = {bCumul ? 1 : 0};

            byte ret =0;
            double ret_val=0;
            // Without extended parameters, the bounds mode, min, max and shift pointers are all
            // null. With them, shift is still passed as null unless UseShiftValue is set.
            if (oDistrParams == null)
            {
                ret = LantarioZTBetaNegBinProb10_Core(out ret_val, x, x_count, s, alpha, beta,
                    pCumulOut, null, null, null, null, error_buffer);
            }    
            else
            {
                ret = LantarioZTBetaNegBinProb10_Core(out ret_val, x, x_count, s, alpha, beta,
                    pCumulOut, oDistrParams.pBoundsMode, oDistrParams.pMin, oDistrParams.pMax, oDistrParams.UseShiftValue ? oDistrParams.pShift : null,
                    error_buffer);
                oDistrParams = null;
            }    

            // A zero return code means the native routine failed, and its message becomes the cell
            // result.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }

        /// <summary>
        /// Returns the same name for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
