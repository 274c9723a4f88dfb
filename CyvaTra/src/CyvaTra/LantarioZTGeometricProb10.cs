/*
 * Provides the LantarioZTGeometricProb10 spreadsheet function through DevExpress ICustomFunction,
 * computing its value with a native routine in ModelRisk_CoreForLIB.dll. Evaluate needs x and p,
 * then optionally reads a Cumulative flag and extended bounds arguments. It makes one native call
 * with either null or CDistrExtendedParams arrays for bounds and shift. Failures at any step
 * become error strings in the cell, not exceptions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioZTGeometricProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        // DLL function import
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTGeometricProb10_Core(out double rc, double[] x, int x_count, double p,
                                             int[] pCumulative=null, int[] pBoundsMode=null, double[] pMin=null, double[] pMax=null, double[] pShiftValue=null,
                                             byte[] error_bufer = null);

        /// <summary>
        /// Static and therefore shared across instances and calls. It holds the native error
        /// message that ReturnErrorStr reads after a zero return code.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Only x and p are required, so index 2 is Cumulative, and a Count above 3 means bounds
        /// arguments follow.
        /// </summary>
        public static int BaseParametersCount = 2;

        string functionName = "LantarioZTGeometricProb10";

        public LantarioZTGeometricProb10()
        {
            // Five slots: the x array, the required p, and three optional numbers.
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array)                  { ConvertEmptyValueToZero = false },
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
            // An x that cannot be read as a single-dimension array ends evaluation with an error
            // string.
            if(!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            double p=0;
            if (!Utils.coerce_to_double(parameters[1], ref p))
                return "Error: p is not valid";

            bool bCumul = false;
            // For example, =LantarioZTGeometricProb10(A1:A4, 0.2, TRUE) has Count 3, so Cumulative
            // is read from index 2. Because 3 is not above 3, the native call receives null bounds
            // pointers.
            if(parameters.Count>BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumul))
                    return "Error: Cumulative is not valid";

                if(parameters.Count>BaseParametersCount+1)
                {
                    // If ReflectDistribBounds reports failure, the object's Error text is returned
                    // and the native routine is never called.
                    oDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false); // Default dist bounds
                    if(!oDistrParams.ReflectDistribBounds())
                        return oDistrParams.Error;
                }
            }
            // The flag is passed as a one-element int array: 1 for true, 0 for false.
            int[] pCumulOut = {bCumul ? 1 : 0};

            byte ret =0;
            double ret_val=0;
            if (oDistrParams == null)
            {
                ret = LantarioZTGeometricProb10_Core(out ret_val, x, x_count, p,
                    pCumulOut, null, null, null, null, error_buffer);
            }    
            else
            {
                // The shift array is sent only when UseShiftValue is true; otherwise that pointer
                // is null.
                ret = LantarioZTGeometricProb10_Core(out ret_val, x, x_count, p,
                    pCumulOut, oDistrParams.pBoundsMode, oDistrParams.pMin, oDistrParams.pMax, oDistrParams.UseShiftValue ? oDistrParams.pShift : null,
                    error_buffer);
                oDistrParams = null;
            }

            // Zero from the native call means failure, and the text in error_buffer is returned.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The EVALUATE_RET_ZERO_PROB sentinel maps to Utils.szero, and any other value is
            // returned as a number.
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
