/*
 * Serves as a DevExpress spreadsheet custom function that writes formula text instead of
 * evaluating a distribution. n, alpha and beta are read in that order, each coerced to a double,
 * formatted, and separated by Utils.list_delimiter between LantarioBetaBinomial( and ). The engine
 * learns the accepted arguments from the array built in the constructor: three required and three
 * optional. Optional arguments are delegated to CDistrExtendedParams, and its error text replaces
 * the formula when ReflectDistribBounds fails.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using DevExpress;
using DevExpress.Spreadsheet;
using System.Collections;
using System.Configuration; //needed for 2.0
using System.Text.RegularExpressions; //string regex replacing, for 2.0
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Builds the LantarioBetaBinomial formula text from n, alpha and beta. n is read as a double
    /// and is not checked to be a whole number.
    /// </summary>
    public class LantarioBetaBinomialObject : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Must equal the three required entries in functionParameters, since it marks where
        /// Evaluate starts reading optional arguments.
        /// </summary>
        public static int BaseParametersCount = 3; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioBetaBinomialObject"; //better for different languages in the future
        public static int PARAM_VIEW_PRECISION = 15;
   

        public LantarioBetaBinomialObject()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Scalar; }
        }

        /// <summary>
        /// Not volatile: the engine may reuse the result until an argument changes, which suits a
        /// result that depends only on the arguments.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string function_result = "LantarioBetaBinomial("; //Initialization
            string tmp = "";

            CDistrExtendedParams ext_params = null;



            double n = 0;
             
            // An invalid n ends the call here, so alpha and beta are not checked and only this
            // message is returned.
            if (!Utils.coerce_to_double(parameters[0], ref n)) return "Error: n is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, n, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            function_result += Utils.list_delimiter;

            double alpha = 0;
             
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, alpha, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            function_result += Utils.list_delimiter;

            double beta = 0;
             
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, beta, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            
            // For example, 3 arguments skip this block and the text ends with beta; 5 arguments
            // pass indexes 3 and 4 to CDistrExtendedParams.
            if (parameters.Count > BaseParametersCount)
            {
                ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!(ext_params.ReflectDistribBounds())) return ext_params.Error;
                function_result += ext_params.MakeString();
            }

            function_result += ")";

            return function_result;
        }


        /// <summary>
        /// Returns the same name as Name for every culture, so the registered name is not
        /// localized.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
