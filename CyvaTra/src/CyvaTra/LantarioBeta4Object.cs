/*
 * Implements a DevExpress spreadsheet custom function that returns formula text. The four required
 * arguments are coerced to doubles one by one, each formatted with PARAM_VIEW_PRECISION and joined
 * by Utils.list_delimiter between LantarioBeta4( and ). Evaluate stops at the first argument that
 * is not a number and returns its error text, so later arguments are not looked at. Arguments five
 * to seven, when present, are parsed by CDistrExtendedParams, and their MakeString text is
 * appended only if ReflectDistribBounds succeeds.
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
    /// Builds the LantarioBeta4 formula text from alpha, beta, minimum and maximum. Each one is
    /// checked in that order.
    /// </summary>
    public class LantarioBeta4Object : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Four required arguments come first. This value is both the index where optional ones
        /// begin and the count that must be exceeded for them to be read; as a public static field,
        /// a change to it affects every instance.
        /// </summary>
        public static int BaseParametersCount = 4; 
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The registered name ends in "Object", but the text written into the cell starts with
        /// "LantarioBeta4(".
        /// </summary>
        string functionName = "LantarioBeta4Object"; //better for different languages in the future
        public static int PARAM_VIEW_PRECISION = 15;
   

        public LantarioBeta4Object()
        {
            // Seven entries: four required scalars, then three optional ones, so a call may pass 4
            // to 7 arguments. Empty values are not converted to zero before Evaluate sees them.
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

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Builds the text left to right. The returned string is converted to a ParameterValue, so
        /// both the formula and any error message come back as text.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string function_result = "LantarioBeta4("; //Initialization
            string tmp = "";

            CDistrExtendedParams ext_params = null;



            double alpha = 0;
             
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: alpha is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, alpha, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            // A delimiter is added after each base value except the last; any separator before the
            // extended text must come from MakeString.
            function_result += Utils.list_delimiter;

            double beta = 0;
             
            if (!Utils.coerce_to_double(parameters[1], ref beta)) return "Error: beta is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, beta, PARAM_VIEW_PRECISION);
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
             
            if (!Utils.coerce_to_double(parameters[3], ref maximum)) return "Error: maximum is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, maximum, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            
            // For example, with 6 arguments Count is 6, which exceeds 4, so the arguments at
            // indexes 4 and 5 are handed over; with exactly 4 the text closes right after maximum.
            if (parameters.Count > BaseParametersCount)
            {
                ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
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
