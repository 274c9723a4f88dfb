/*
 * Provides a DevExpress spreadsheet function whose result is formula text rather than a computed
 * number. The single required argument p is coerced to a double, formatted, and placed between
 * LantarioBernoulli( and ). The constructor fixes the argument layout, which the engine reads
 * through Parameters before calling Evaluate. Any arguments after the first go to
 * CDistrExtendedParams, whose bounds check must pass before its text is appended. The first
 * failure returns an error string instead of the formula.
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
    /// Builds the LantarioBernoulli formula text from p. It checks that p is a number but does not
    /// check its range.
    /// </summary>
    public class LantarioBernoulliObject : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Number of required arguments. Evaluate uses it as the start index of the optional ones
        /// and as the count to exceed before reading them, so it must match the non-optional
        /// entries built in the constructor.
        /// </summary>
        public static int BaseParametersCount = 1; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioBernoulliObject"; //better for different languages in the future
        public static int PARAM_VIEW_PRECISION = 15;
   

        public LantarioBernoulliObject()
        {
            functionParameters = new ParameterInfo[]
            {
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

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string function_result = "LantarioBernoulli("; //Initialization
            string tmp = "";

            CDistrExtendedParams ext_params = null;



            double p = 0;
             
            if (!Utils.coerce_to_double(parameters[0], ref p)) return "Error: p is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, p, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            
            // With only p, Count is 1 and this block is skipped; with 2 to 4 arguments the extras
            // from index 1 onward are parsed.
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
        /// The culture argument is ignored, so every locale gets the same name that Name returns.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
