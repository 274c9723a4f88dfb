/*
 * Builds the text "LantarioZIBinomial(...)" from n, p and pi plus up to three optional arguments,
 * instead of a computed number. Evaluate coerces the three base arguments to doubles in order,
 * writes each at 15 digits and joins them with the list delimiter. The first invalid one ends the
 * call with an error text naming it. Optional arguments go to CDistrExtendedParams, whose check
 * may return its own error text and whose string is appended before the closing parenthesis.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks n, p and pi and returns the text
    /// "LantarioZIBinomial(n,p,pi[,extras])".
    /// </summary>
    public class LantarioZIBinomialObject : ICustomFunction
    {
        /// <summary>
        /// Three required entries, then three optional ones, so three to six arguments are
        /// accepted.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZIBinomialObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Must equal the three required entries, because Evaluate compares the argument count with
        /// it and passes it to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioZIBinomialObject()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value)
                {
                    // An empty cell stays empty instead of becoming zero, so a blank n, p or pi
                    // fails coercion.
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
        /// The registered name keeps the Object suffix, unlike the LantarioZIBinomial( prefix of
        /// the output.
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
        /// Arguments are coerced in the order n, p, pi, and the first failure returns at once, so
        /// an invalid p together with an invalid pi reports only p.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string retString = "LantarioZIBinomial(";
            string tmpString = "";
            CDistrExtendedParams multD = null;
            double n = 0, p = 0, pi = 0;

            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, n, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[1], ref p))
                return "Error: p is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, p, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            // The separator follows p but not pi, which closes the base list.
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[2], ref pi))
                return "Error: pi is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, pi, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;

            // With three arguments the output ends after pi, e.g. 10, 0.3 and 0.05 give
            // "LantarioZIBinomial(10,0.3,0.05)" with a comma delimiter.
            if (parameters.Count > BaseParametersCount)
            {
                multD = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // If the check fails, Error is returned instead of the partly built text.
                if (!multD.ReflectDistribBounds())
                    return multD.Error;
                retString += multD.MakeString();
            }
            retString += ")";

            return retString;
        }

        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
