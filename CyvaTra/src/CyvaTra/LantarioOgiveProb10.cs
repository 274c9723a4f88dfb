using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;


/***************************************************
 * LantarioOgiveProb10 spreadsheet function
 * 
 * the class executes LantarioOgiveProb10_Core function, located in ModelRisk_CoreForLIB.dll, where actual math is done
 ***************************************************/
namespace CyvaTra
{
    /// <summary>
    /// Same as LantarioOgiveProb but calls LantarioOgiveProb10_Core, which gives the log-10
    /// probability, and maps the zero-probability sentinel.
    /// </summary>
    public class LantarioOgiveProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioOgiveProb10";
        public static int BaseParametersCount = 4;

        /// <summary>
        /// Shared by every instance and every call, so concurrent evaluations can overwrite each
        /// other's error text.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];   // error string buffer that can be passed a LIB function

        /// <summary>
        /// Argument order and types must match the native export exactly; null arrays mean the
        /// optional setting is not given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioOgiveProb10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioOgiveProb10_Core(out double rc,
                                        double[]                x,
                                        int                     x_count,
                                        double                  min,
                                        double                  max,
                                        nint                    values,
                                        int                     bSort,
                                        int                     values_count,
                              int[]                 pCumulative = null,
                              int[]                 pBoundsMode = null,
                              double[]              pMin = null,
                              double[]              pMax = null,
                              double[]              pShiftValue = null,
                                        byte[]                error_bufer = null);


        public LantarioOgiveProb10()      // constructor
        {
                       
            functionParameters = new ParameterInfo[]
            { 
                 new ParameterInfo(ParameterType.Array, 0)
                 { ConvertEmptyValueToZero = false},            // obligatory parameter 
                 new ParameterInfo(ParameterType.Number, 0)
                 { ConvertEmptyValueToZero = false},            // obligatory parameter
                 new ParameterInfo(ParameterType.Number, 0)
                 { ConvertEmptyValueToZero = false},            // obligatory parameter
                 new ParameterInfo(ParameterType.Array, 0)
                 { ConvertEmptyValueToZero = false},            // obligatory parameter

                 new ParameterInfo(ParameterType.Number, 1)
                 { ConvertEmptyValueToZero = false},            // optinal parameter   
                 new ParameterInfo(ParameterType.Number, 1)
                 { ConvertEmptyValueToZero = false},            // optinal parameter
                 new ParameterInfo(ParameterType.Number, 1)
                 { ConvertEmptyValueToZero = false},            // optinal parameter
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        // result of this function is a number
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        // function is not "volatile", i.e. we assume that the spreadsheet can cache its result
        bool IFunction.Volatile
        {
            get { return false; }
        }


        // evaluation callback defined with the ICustomFunction interface
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pAdvancedParams = null;     // for optional parameters

            // convert spreadsheet parameters to double arrays and other types
            // -------------------------  x value array - required parameter ----------

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_length))
                   return "Error: x is not valid";

            // check min - required parameter
            double min = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref min))
                   return "Error: min is not valid";

            // check max - required parameter
            double max = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref max))
                return "Error: max is not valid";

            // get values array - required parameter
            if (!CDigitsArray.InitArray(parameters[3], out double[] values, out int values_length, false))
            {
                return Utils.ReturnErrorStr("Error: {data} is not valid");
            }
            // The ogive handle comes from LantarioOgive.MakeOgiveCache, the same helper the Prob
            // function uses, rather than from an import in this class.
            nint pOgive = LantarioOgive.MakeOgiveCache(values, values_length);


            // parameters for the LIB function
            double result = 0.0;
            bool bCumulative = false;

            //---------------------------------------------------------------------------------------
            // optional parameters validation
            if (parameters.Count > BaseParametersCount)          // optinal parameters are defined?
            {
                // A value in the first optional argument that cannot be read as a boolean returns
                // an error before any native call is made.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Ogivetive is not valid";

                // Bounds are parsed only when more than one optional argument is present; with
                // just the flag, pAdvancedParams stays null.
                if (parameters.Count > (BaseParametersCount + 1))     // bounds parameters are defined
                {
                    pAdvancedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pAdvancedParams.ReflectDistribBounds())
                        return pAdvancedParams.Error;
                }
            }
            // The flag is passed as a one-element int array because the native side takes it by
            // pointer.
            int[] ipOgive = new int[1] { (bCumulative ? 1 : 0) };
            //---------------------------------------------------------------------------------------


            byte bInit;
            if (pAdvancedParams == null)
            {
                // With no bounds settings, all four optional pointers are null.
                bInit = LantarioOgiveProb10_Core(out result,
                                    x, x_length,
                                    min, max, pOgive, 0, values_length,
                                    ipOgive, null, null, null, null,
                                    error_buffer);
            }
            else
            {
                // call a ModelRisk DLL function to get result
                bInit = LantarioOgiveProb10_Core(out result,
                                    x, x_length,
                                    min, max, pOgive, 0, values_length,
                                    ipOgive,
                                    pAdvancedParams.pBoundsMode, pAdvancedParams.pMin, pAdvancedParams.pMax, pAdvancedParams.UseShiftValue ? pAdvancedParams.pShift : null,
                                    error_buffer);
                pAdvancedParams = null;
            }

            // A zero return means failure; the library's message in error_buffer becomes the cell
            // result.
            if (bInit == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // check for special results
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return result;                 // and function ends here
        }


        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
