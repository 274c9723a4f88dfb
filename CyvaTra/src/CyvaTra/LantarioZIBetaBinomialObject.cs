/*
 * Builds the text "LantarioZIBetaBinomial(...)" from n, alpha, beta and pi plus up to three
 * optional arguments, instead of a computed number. Evaluate coerces the four base arguments to
 * doubles in order and writes each at 15 digits, with the list delimiter between them. The first
 * one that is not valid ends the call with an error text naming it. Optional arguments are checked
 * and rendered by CDistrExtendedParams, whose failure text replaces the result.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks n, alpha, beta and pi and returns the text
    /// "LantarioZIBetaBinomial(n,alpha,beta,pi[,extras])".
    /// </summary>
    public class LantarioZIBetaBinomialObject : ICustomFunction
    {
        /// <summary>
        /// Four required entries, then three optional ones: four to seven arguments.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZIBetaBinomialObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Equal to the four required entries, because Evaluate compares the argument count with it
        /// and passes it to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 4;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioZIBetaBinomialObject()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value)
                {
                    // Blank cells stay empty instead of turning into zero, so an empty n, alpha,
                    // beta or pi fails coercion.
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
        /// The registered name ends in Object, unlike the LantarioZIBetaBinomial( prefix of the
        /// returned text.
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

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Arguments are checked in the order n, alpha, beta, pi, and the first failure decides the
        /// error text, so an invalid n together with an invalid beta reports only n. With n 10,
        /// alpha 2, beta 3, pi 0.1 and a comma delimiter, the result is
        /// LantarioZIBetaBinomial(10,2,3,0.1).
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string retString = "LantarioZIBetaBinomial(";
            string tmpString = "";
            CDistrExtendedParams multD = null;
            double n = 0, alpha = 0, beta = 0, pi = 0;

            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, n, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, alpha, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, beta, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            // This is the last separator, because pi closes the base list.
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[3], ref pi))
                return "Error: pi is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, pi, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;

            // Skipped for exactly four arguments, so the text then closes right after pi.
            if (parameters.Count > BaseParametersCount)
            {
                multD = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // If the check fails, the partial text is dropped and Error is returned instead.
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
