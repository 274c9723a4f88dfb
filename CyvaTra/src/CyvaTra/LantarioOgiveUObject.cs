using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;

/***************************************************
 * LantarioOgiveUObject spreadsheet function
 ***************************************************/
namespace CyvaTra
{
    /// <summary>
    /// Formula-text counterpart of LantarioOgiveU: it checks its inputs and returns a
    /// LantarioOgiveU(...) formula string, with no sampling.
    /// </summary>
    public class LantarioOgiveUObject : ICustomFunction
    {

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioOgiveUObject";

        public static int BaseParametersCount = 3;

        /// <summary>
        /// Not used by this class; no library call is made here.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];   // error string buffer that can be passed a LIB function

        public LantarioOgiveUObject()      // constructor
        {
                       
            // Min, max and a values reference, then two optional settings; there is no U slot,
            // unlike the LantarioOgiveU function.
            functionParameters = new ParameterInfo[]
            { 
                 new ParameterInfo(ParameterType.Number, 0)
                 { ConvertEmptyValueToZero = false},            // obligatory parameter 
                 new ParameterInfo(ParameterType.Number, 0)
                 { ConvertEmptyValueToZero = false},            // obligatory parameter
                 new ParameterInfo(ParameterType.Reference, 0)
                 { ConvertEmptyValueToZero = false},            // obligatory parameter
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
            // The text is built by appending in argument order, so min must be added before
            // dbl_val is reused for max.
            string result = "LantarioOgiveU(";                 // formula to return
            string val_str = "";

            double dbl_val = 0.0;

            CDistrExtendedParams pAdvancedParams = null;     // optional parameters


            //------------- initial parameters validation ---------------------------------------------

            // check min - required parameter
            if (!Utils.coerce_to_double(parameters[0], ref dbl_val))
                   return "Error: min is not valid";

            // The number is formatted to Utils.PARAM_VIEW_PRECISION digits, so the built formula
            // holds the rounded value.
            Utils.dbl_to_str_no_lastzeros(ref val_str, dbl_val, Utils.PARAM_VIEW_PRECISION);
            // Trim's result is dropped, so val_str goes into the formula as formatted.
            val_str.Trim();
            result = result + val_str;                      // add min

            result = result + Utils.list_delimiter;         // add delimiter

            // check max - required parameter
            if (!Utils.coerce_to_double(parameters[1], ref dbl_val))
                return "Error: max is not valid";

            Utils.dbl_to_str_no_lastzeros(ref val_str, dbl_val, Utils.PARAM_VIEW_PRECISION);
            val_str.Trim();
            result = result + val_str;                      // add max

            result = result + Utils.list_delimiter;         // add delimiter


            // check values cell's array - required parameter
            if (parameters[2].IsEmpty)
                return "Error: {values} is missing";


            // A range stays a cell reference in the built formula; any other value is written out
            // as a literal array.
            if (parameters[2].IsRange) // Value is in range.
            {
                // make the string
                Utils.makeStringReference(out string values_str, parameters[2]);    // values with "mod" positions
                // add the string
                result = result + values_str;
            }
            else // Range isn't used. (Value expected instead.)
            {
                string array_str = "";
                if (!Utils.arg_to_str_array(out array_str, parameters[2]))
                    return "Error: {values} must be a valid array";
                // add the string
                result = result + array_str;                    // add values array
            }


            //---------------------------------------------------------------------------------------
            // optional parameters validation
            if (parameters.Count > BaseParametersCount)          // optinal parameters are defined?
            {
                // The optional settings begin right after the three base arguments; the true flag
                // matches LantarioOgiveObject.
                pAdvancedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!pAdvancedParams.ReflectDistribBounds())
                    return pAdvancedParams.Error;

                // The settings are appended before the closing parenthesis so they stay part of
                // the argument list.
                result = result + pAdvancedParams.MakeString();
            }

            result = result + ")";                  // close parentheses with function parameters



            return result;                          // and function ends here
        }


        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
