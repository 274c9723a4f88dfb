/*
 * Supplies a DevExpress spreadsheet custom function that returns formula text. mode, mean, minimum
 * and maximum are each coerced to a double, formatted with PARAM_VIEW_PRECISION, and separated by
 * Utils.list_delimiter between LantarioBetaSubj( and ). Each value is checked and appended before
 * the next is read, so the first invalid one decides the error message. Arguments beyond the four
 * required ones go to CDistrExtendedParams, which must pass ReflectDistribBounds before its
 * MakeString text is added ahead of the closing parenthesis.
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
    /// Builds the LantarioBetaSubj formula text from mode, mean, minimum and maximum. Their order
    /// and relation to each other are not checked here.
    /// </summary>
    public class LantarioBetaSubjObject : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Four required arguments; Evaluate reads optional ones only when Count exceeds this
        /// value, and starts them at this index.
        /// </summary>
        public static int BaseParametersCount = 4; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioBetaSubjObject"; //better for different languages in the future
        public static int PARAM_VIEW_PRECISION = 15;
   

        public LantarioBetaSubjObject()
        {
            // Four required then three optional scalars, allowing 4 to 7 arguments;
            // ConvertEmptyValueToZero is off, so an empty cell is not read as 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
        /// Returning false lets the engine skip recalculating this cell unless its arguments
        /// change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// The formula and any error message are both strings converted to the returned
        /// ParameterValue, so both come back as text.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string function_result = "LantarioBetaSubj("; //Initialization
            string tmp = "";

            CDistrExtendedParams ext_params = null;



            double mode = 0;
             
            if (!Utils.coerce_to_double(parameters[0], ref mode)) return "Error: mode is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, mode, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            function_result += Utils.list_delimiter;

            double mean = 0;
             
            if (!Utils.coerce_to_double(parameters[1], ref mean)) return "Error: mean is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, mean, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            function_result += Utils.list_delimiter;

            double minimum = 0;
             
            if (!Utils.coerce_to_double(parameters[2], ref minimum)) return "Error: minimum is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, minimum, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            function_result += Utils.list_delimiter;

            double maximum = 0;
             
            // maximum is checked only for being a number; it may be below minimum and the text is
            // still produced.
            if (!Utils.coerce_to_double(parameters[3], ref maximum)) return "Error: maximum is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, maximum, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            
            // For example, 7 arguments give Count 7, so indexes 4, 5 and 6 are passed on; with 4
            // arguments the text closes after maximum.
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
        /// Culture is ignored; the same name as Name is returned.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
