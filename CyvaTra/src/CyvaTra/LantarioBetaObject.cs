/*
 * Exposes to the DevExpress spreadsheet engine a function that produces formula text rather than a
 * number. alpha and beta are coerced to doubles, formatted, and written between LantarioBeta( and
 * ) with Utils.list_delimiter between them. Evaluate works strictly in order: alpha, then beta,
 * then any optional arguments, and the first failure replaces the whole result with an error
 * message. Optional arguments are read by CDistrExtendedParams starting after the two required
 * ones.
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
    /// Builds the LantarioBeta formula text from alpha and beta. Their values are checked only for
    /// being numbers.
    /// </summary>
    public class LantarioBetaObject : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Two required arguments. This is also the start index Evaluate passes to
        /// CDistrExtendedParams, so it must agree with the constructor's non-optional entries.
        /// </summary>
        public static int BaseParametersCount = 2; 
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The registered name differs from the "LantarioBeta(" text written into the formula.
        /// </summary>
        string functionName = "LantarioBetaObject"; //better for different languages in the future
        public static int PARAM_VIEW_PRECISION = 15;
   

        public LantarioBetaObject()
        {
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

        /// <summary>
        /// The result is a single scalar: the formula text or an error message.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Scalar; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string function_result = "LantarioBeta("; //Initialization
            string tmp = "";

            CDistrExtendedParams ext_params = null;



            double alpha = 0;
             
            // If alpha cannot be coerced, this message is returned and beta is never examined.
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: alpha is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, alpha, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            // This separator goes between alpha and beta only; none is added here before the
            // optional text.
            function_result += Utils.list_delimiter;

            double beta = 0;
             
            if (!Utils.coerce_to_double(parameters[1], ref beta)) return "Error: beta is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, beta, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            
            // Worked case: 5 arguments give Count 5, above 2, so indexes 2 to 4 are handed over;
            // with 2 arguments the text ends after beta.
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
        /// Returns functionName for every culture, the same value as Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
