using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;


/***************************************************
 * LantarioOgiveProb spreadsheet function
 * 
 * the class executes LantarioOgiveProb_Core function, located in ModelRisk_CoreForLIB.dll, where actual math is done
 ***************************************************/
namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that returns the ogive probability for x by calling
    /// LantarioOgiveProb_Core in the native library.
    /// </summary>
    public class LantarioOgiveProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioOgiveProb";
        public static int BaseParametersCount = 4;

        /// <summary>
        /// Shared by every instance and every call, so concurrent evaluations can overwrite each
        /// other's error text.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];   // error string buffer that can be passed a LIB function

        /// <summary>
        /// Argument order and types must match the native export exactly; the one-element arrays
        /// are how optional settings are passed, and null means the setting is not given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioOgiveProb_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioOgiveProb_Core(out double rc,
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


        public LantarioOgiveProb()      // constructor
        {
                       
            // The first optional argument (index 4) is the flag read into bCumulative; the bounds
            // and shift settings start from the next index.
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
            // The values are handed to the native call as this handle, not as the managed array;
            // values_length is passed separately as the count.
            nint pOgive = LantarioOgive.MakeOgiveCache(values, values_length);


            // parameters for the LIB function
            double result = 0.0;
            bool bCumulative = false;

            //---------------------------------------------------------------------------------------
            // optional parameters validation
            if (parameters.Count > BaseParametersCount)          // optinal parameters are defined?
            {
                // Only the first optional argument is read here; a value that cannot be read as a
                // boolean ends the call with an error string.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Ogivetive is not valid";

                // Bounds are parsed only when more than one optional argument is present, so the
                // flag alone leaves pAdvancedParams null.
                if (parameters.Count > (BaseParametersCount + 1))     // bounds parameters are defined
                {
                    // CDistrExtendedParams gets the same base index as the flag, so the flag and
                    // the bounds are read from overlapping positions.
                    pAdvancedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pAdvancedParams.ReflectDistribBounds())
                        return pAdvancedParams.Error;
                }
            }
            // The flag travels as a one-element int array: 1 for true, 0 for false.
            int[] ipOgive = new int[1] { (bCumulative ? 1 : 0) };
            //---------------------------------------------------------------------------------------


            byte bInit;
            if (pAdvancedParams == null)
            {
                // With no bounds settings, all four optional pointers are null and the library
                // uses its defaults.
                bInit = LantarioOgiveProb_Core(out result,
                                    x, x_length,
                                    min, max, pOgive, 0, values_length,
                                    ipOgive, null, null, null, null,
                                    error_buffer);
            }
            else
            {
                // call a ModelRisk DLL function to get result
                bInit = LantarioOgiveProb_Core(out result,
                                    x, x_length,
                                    min, max, pOgive, 0, values_length,
                                    ipOgive, pAdvancedParams.pBoundsMode, pAdvancedParams.pMin, pAdvancedParams.pMax, pAdvancedParams.UseShiftValue ? pAdvancedParams.pShift : null,
                                    error_buffer);
                pAdvancedParams = null;
            }

            // A zero return means failure; the text the library wrote into error_buffer becomes
            // the cell result.
            if (bInit == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            return result;                 // and function ends here
        }


        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
