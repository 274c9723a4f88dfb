/*
 * Acts as a DevExpress spreadsheet custom function that returns the text LantarioBetaGeometric(
 * followed by alpha and beta as formatted numbers, separated by Utils.list_delimiter and closed by
 * ). Evaluate checks alpha before beta and returns the first failing argument's message instead of
 * the formula. Up to three further arguments are passed to CDistrExtendedParams. Its MakeString
 * text lands just before the closing parenthesis once ReflectDistribBounds succeeds.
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
    /// Builds the LantarioBetaGeometric formula text from alpha and beta. Only numeric coercion is
    /// checked here.
    /// </summary>
    public class LantarioBetaGeometricObject : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Two required arguments; the optional ones start at this index, matching the two
        /// non-optional entries in the constructor.
        /// </summary>
        public static int BaseParametersCount = 2; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioBetaGeometricObject"; //better for different languages in the future
        public static int PARAM_VIEW_PRECISION = 15;
   

        public LantarioBetaGeometricObject()
        {
            // Two required and three optional scalars, so 2 to 5 arguments are accepted; empty
            // inputs are left empty rather than turned into 0.
            functionParameters = new ParameterInfo[]
            {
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

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// The context argument is not used; the result depends only on the values in parameters.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string function_result = "LantarioBetaGeometric("; //Initialization
            string tmp = "";

            CDistrExtendedParams ext_params = null;



            double alpha = 0;
             
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: alpha is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, alpha, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            function_result += Utils.list_delimiter;

            double beta = 0;
             
            if (!Utils.coerce_to_double(parameters[1], ref beta)) return "Error: beta is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, beta, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            
            // With 2 arguments Count equals BaseParametersCount and the text is closed right after
            // beta; with 3 to 5 the extras are validated first.
            if (parameters.Count > BaseParametersCount)
            {
                ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A failed bounds check returns the Error text of CDistrExtendedParams, discarding
                // the text built so far.
                if (!(ext_params.ReflectDistribBounds())) return ext_params.Error;
                function_result += ext_params.MakeString();
            }

            function_result += ")";

            return function_result;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
