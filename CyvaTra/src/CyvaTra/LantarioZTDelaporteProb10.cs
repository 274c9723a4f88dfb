/*
 * Registers LantarioZTDelaporteProb10 as a DevExpress spreadsheet custom function backed by
 * LantarioZTDelaporteProb10_Core in ModelRisk_CoreForLIB.dll. Evaluate reads x as a
 * one-dimensional array and coerces alpha, beta and lambda to doubles, stopping with an error
 * string on the first bad argument. Arguments after the required four become the Cumulative flag
 * and then the extended bounds, which switch which native overload of the pointer arguments is
 * filled. The native return code and output value decide whether the cell gets an error text,
 * Utils.szero, or the computed number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioZTDelaporteProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        // DLL function import
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTDelaporteProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta, double lambda,
                                             int[] pCumulative=null, int[] pBoundsMode=null, double[] pMin=null, double[] pMax=null, double[] pShiftValue=null,
                                             byte[] error_bufer = null);

        /// <summary>
        /// One static buffer for the whole class, written by the native routine and read only after
        /// it returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Number of required arguments: x, alpha, beta and lambda. Index 4 is therefore
        /// Cumulative, and indices 5 and 6 are the extended bounds arguments.
        /// </summary>
        public static int BaseParametersCount = 4;

        string functionName = "LantarioZTDelaporteProb10";

        public LantarioZTDelaporteProb10()
        {
            // Seven slots in the order Evaluate reads them. Empty cells are not turned into 0,
            // because ConvertEmptyValueToZero is false.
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

        /// <summary>
        /// False lets the spreadsheet recalculate only when an input changes.
        /// </summary>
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

            double alpha=0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta=0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            double lambda=0;
            if (!Utils.coerce_to_double(parameters[3], ref lambda))
                return "Error: lambda is not valid";

            bool bCumul = false;
            // Cumulative stays false when only the four required arguments are given.
            if(parameters.Count>BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumul))
                    return "Error: Cumulative is not valid";

                // Extended parameters are built only when at least one argument follows
                // Cumulative, so Count must be 6 or 7 here.
                if(parameters.Count>BaseParametersCount+1)
                {
                    // Takes the whole argument list and the base count. A false result from
                    // ReflectDistribBounds returns its Error text before the native call.
                    oDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false); // Default dist bounds
                    if(!oDistrParams.ReflectDistribBounds())
                        return oDistrParams.Error;
                }
            }
            // The native routine expects the flag as a one-element int array, with 1 meaning true.
            int[] pCumulOut = {bCumul ? 1 : 0};

            byte ret =0;
            double ret_val=0;
            // A null oDistrParams means no bounds arguments, so the bounds mode, min, max and
            // shift pointers are passed as null.
            if (oDistrParams == null)
            {
                // Call function in core DLL
                ret = LantarioZTDelaporteProb10_Core(out ret_val, x, x_count, alpha, beta, lambda,
                    pCumulOut, null, null, null, null, error_buffer);
            }    
            else
            {
                // Call function in core DLL
                ret = LantarioZTDelaporteProb10_Core(out ret_val, x, x_count, alpha, beta, lambda,
                    pCumulOut, oDistrParams.pBoundsMode, oDistrParams.pMin, oDistrParams.pMax, oDistrParams.UseShiftValue ? oDistrParams.pShift : null,
                    error_buffer);
                oDistrParams = null;
            }

            // A zero byte from the native call means failure, and the message it left in
            // error_buffer becomes the result.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The sentinel EVALUATE_RET_ZERO_PROB is reported as Utils.szero rather than as its
            // raw value.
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
