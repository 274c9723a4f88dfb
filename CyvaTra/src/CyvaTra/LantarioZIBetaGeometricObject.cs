/*
 * Builds the text "LantarioZIBetaGeometric(...)" from alpha, beta and pi plus up to three optional
 * arguments, instead of a computed number. Each base argument is coerced to a double in turn,
 * written at 15 digits and joined with the list delimiter. The first invalid one ends the call
 * with an error text. Optional arguments are handed to CDistrExtendedParams, whose check may
 * return its own error text and whose string is appended before the closing parenthesis.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks alpha, beta and pi and returns the text
    /// "LantarioZIBetaGeometric(alpha,beta,pi[,extras])".
    /// </summary>
    public class LantarioZIBetaGeometricObject : ICustomFunction
    {
        /// <summary>
        /// Three required entries, then three optional ones, allowing three to six arguments.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZIBetaGeometricObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Has to equal the three required entries, because it gates the optional branch and is
        /// passed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioZIBetaGeometricObject()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value)
                {
                    // An empty cell is not converted to zero, so a blank argument fails coercion
                    // and returns an error text.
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
        /// The registered name keeps the Object suffix, which the returned text does not carry.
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
        /// Not volatile, so it is recalculated only when its arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Each required argument is coerced in turn, and the first invalid one ends the call with
        /// a message naming it, so pi is never looked at when alpha or beta fails.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string retString = "LantarioZIBetaGeometric(";
            string tmpString = "";
            CDistrExtendedParams multD = null;
            double alpha = 0, beta = 0, pi = 0;

            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, alpha, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, beta, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            // The separator follows beta but not pi, which closes the base list.
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[2], ref pi))
                return "Error: pi is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, pi, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;

            // For three arguments only, nothing is appended, e.g. 2, 3 and 0.1 give
            // "LantarioZIBetaGeometric(2,3,0.1)" with a comma delimiter.
            if (parameters.Count > BaseParametersCount)
            {
                multD = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // When this check fails, Error is returned instead of the partly built text.
                if (!multD.ReflectDistribBounds())
                    return multD.Error;
                retString += multD.MakeString();
            }
            retString += ")";

            return retString;
        }

        /// <summary>
        /// The same name is given for any culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
