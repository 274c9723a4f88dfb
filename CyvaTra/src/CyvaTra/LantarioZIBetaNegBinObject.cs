/*
 * Builds the text "LantarioZIBetaNegBin(...)" from s, alpha, beta and pi plus up to three optional
 * arguments, instead of a computed number. Evaluate coerces the four base arguments to doubles in
 * order, writes each at 15 digits and separates them with the list delimiter. The first one that
 * is not valid ends the call with an error text naming it. Optional arguments pass through
 * CDistrExtendedParams, whose failed check returns its own error text.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks s, alpha, beta and pi and returns the text
    /// "LantarioZIBetaNegBin(s,alpha,beta,pi[,extras])".
    /// </summary>
    public class LantarioZIBetaNegBinObject : ICustomFunction
    {
        /// <summary>
        /// Four required entries followed by three optional ones, for four to seven arguments.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZIBetaNegBinObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Must stay equal to the four required entries, because Evaluate uses it to decide whether
        /// optional arguments exist and passes it on to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 4;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioZIBetaNegBinObject()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value)
                {
                    // Blank cells are not turned into zero, so an empty s, alpha, beta or pi fails
                    // coercion with an error text.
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
        /// The registered name ends in Object, while the returned text starts with
        /// LantarioZIBetaNegBin(.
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
        /// The order is s, alpha, beta, pi, and the first invalid one decides the message. With s
        /// 5, alpha 2, beta 4, pi 0.2 and a comma delimiter, the text is
        /// LantarioZIBetaNegBin(5,2,4,0.2).
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string retString = "LantarioZIBetaNegBin(";
            string tmpString = "";
            CDistrExtendedParams multD = null;
            double s = 0, alpha = 0, beta = 0, pi = 0;

            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, s, PARAM_VIEW_PRECISION);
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
            // This is the last separator, because pi ends the base list.
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[3], ref pi))
                return "Error: pi is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, pi, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;

            // With exactly four arguments this is skipped, and the closing parenthesis follows pi
            // directly.
            if (parameters.Count > BaseParametersCount)
            {
                multD = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A failed check returns Error instead of the partial text.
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
