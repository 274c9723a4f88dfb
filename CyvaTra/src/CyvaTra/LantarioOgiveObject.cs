using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;

/***************************************************
 * LantarioOgiveObject spreadsheet function
 ***************************************************/
namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that does no maths: it checks its inputs and returns the text of a
    /// LantarioOgive(...) formula built from them, or an error string.
    /// </summary>
    public class LantarioOgiveObject : ICustomFunction
    {

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioOgiveObject";

        public static int BaseParametersCount = 3;

        /// <summary>
        /// Not used by this class; no library call is made here.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];   // error string buffer that can be passed a LIB function

        public LantarioOgiveObject()      // constructor
        {
                       
            // Order fixes the argument positions: min, max, values, then the optional settings
            // handed to CDistrExtendedParams from index 3 on.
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
            // The text is built by appending min, delimiter, max, delimiter, values, the optional
            // settings and then ")", so the order of the steps below is the argument order of the
            // built formula.
            string result = "LantarioOgive(";                 // formula to return
            string val_str = "";
            CDistrExtendedParams pAdvancedParams = null;     // optional parameters

            double dbl_val = 0.0;

            //------------- initial parameters validation ---------------------------------------------

            // check min
            if (!Utils.coerce_to_double(parameters[0], ref dbl_val))
                   return "Error: min is not valid";

            // The number is formatted to Utils.PARAM_VIEW_PRECISION digits, so the built formula
            // holds the rounded value rather than the full double.
            Utils.dbl_to_str_no_lastzeros(ref val_str, dbl_val, Utils.PARAM_VIEW_PRECISION);
            // Trim returns a new string and its result is dropped here, so val_str goes into the
            // formula as formatted.
            val_str.Trim();
            result = result + val_str;                      // add min

            result = result + Utils.list_delimiter;         // add delimiter

            // check max
            if (!Utils.coerce_to_double(parameters[1], ref dbl_val))
                return "Error: max is not valid";

            // dbl_val and val_str are reused for max, so min must already have been appended
            // above.
            Utils.dbl_to_str_no_lastzeros(ref val_str, dbl_val, Utils.PARAM_VIEW_PRECISION);
            val_str.Trim();
            result = result + val_str;                      // add max

            result = result + Utils.list_delimiter;         // add delimiter


            // check values cell's array
            if (parameters[2].IsEmpty)
                 return "Error: {values} is missing";


            // A range is written as a reference so the built formula keeps pointing at the cells;
            // any other value is written out as a literal array.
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
                // The true flag here differs from the false used by the Prob and U functions,
                // which do not build text; the optional arguments begin right after the three base
                // ones.
                pAdvancedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A failed bounds check returns the helper's error text instead of a partial
                // formula.
                if (!pAdvancedParams.ReflectDistribBounds())
                    return pAdvancedParams.Error;

                // The optional settings are appended before the closing parenthesis so they stay
                // inside the argument list.
                result = result + pAdvancedParams.MakeString();
            }

            result = result + ")";                  // close parentheses with function parameters



            return result;                          // and function ends here
        }


        string IFunction.GetName(CultureInfo culture) { return functionName; }


    }
}
