/*
 * Builds a text description of a distribution from five required numeric arguments (value1,
 * probability1, value2, probability2, minimum) and up to three optional ones, instead of computing
 * a number. Evaluate coerces the required arguments to doubles one by one, formats each at 15
 * digits and joins them with the list delimiter. The first argument that fails coercion ends the
 * call with an error text. Any optional arguments go to CDistrExtendedParams, whose check can
 * return its own error text and whose string is appended before the closing parenthesis.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks five numeric arguments and returns the text
    /// "LantarioWeibullAlt(v1,p1,v2,p2,min[,extras])" rather than a computed number.
    /// </summary>
    public class LantarioWeibullAltObject : ICustomFunction
    {
        /// <summary>
        /// Five required entries come first, then three optional ones, so the function takes five
        /// to eight arguments.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioWeibullAltObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Evaluate compares the argument count with this value and passes it to
        /// CDistrExtendedParams, so it has to equal the number of required entries in
        /// functionParameters.
        /// </summary>
        public static int BaseParametersCount = 5;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioWeibullAltObject()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value)
                {
                    // A blank cell stays empty instead of becoming zero, so it fails coercion and
                    // yields an error text.
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
            };
        }

        /// <summary>
        /// The registered name keeps the Object suffix, while the text built by Evaluate starts
        /// with LantarioWeibullAlt(.
        /// </summary>
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        /// <summary>
        /// Not volatile, so the spreadsheet recalculates it only when its arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Works strictly left to right, and the first failed coercion returns its error text as
        /// the cell value, so later arguments are never checked. For example, 10, 0.2, 50, 0.8 and
        /// 0 with a comma delimiter give LantarioWeibullAlt(10,0.2,50,0.8,0).
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string retString = "LantarioWeibullAlt(";
            string tmpString = "";
            CDistrExtendedParams multD = null;
            double value1 = 0, probability1 = 0, value2 = 0, probability2 = 0, minimum = 0;

            if (!Utils.coerce_to_double(parameters[0], ref value1))
                return "Error: value1 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, value1, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            // A delimiter follows each of the first four values, but minimum is the last base
            // value and gets none.
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[1], ref probability1))
                return "Error: probability1 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, probability1, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[2], ref value2))
                return "Error: value2 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, value2, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[3], ref probability2))
                return "Error: probability2 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, probability2, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[4], ref minimum))
                return "Error: minimum is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, minimum, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;

            // Runs only when at least one optional argument is present; with exactly five
            // arguments the text closes right after minimum.
            if (parameters.Count > BaseParametersCount)
            {
                // Receives the whole argument list plus the base count, not a slice of the list.
                multD = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // If this check fails, the call returns the object's Error text in place of the
                // partly built string.
                if (!multD.ReflectDistribBounds())
                    return multD.Error;
                retString += multD.MakeString();
            }
            retString += ")";

            return retString;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
