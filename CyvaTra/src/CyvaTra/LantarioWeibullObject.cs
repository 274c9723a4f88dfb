/*
 * Builds the text "LantarioWeibull(...)" from alpha, beta and up to three optional arguments,
 * instead of a computed number. Evaluate coerces alpha and then beta to doubles and writes each at
 * 15 digits. The first value that is not valid ends the call with an error text. Optional
 * arguments go to CDistrExtendedParams, whose check may replace the result with its own error text
 * and whose string is appended before the closing parenthesis.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks alpha and beta and returns the text
    /// "LantarioWeibull(alpha,beta[,extras])".
    /// </summary>
    public class LantarioWeibullObject : ICustomFunction
    {
        /// <summary>
        /// Two required entries and three optional ones, so two to five arguments are accepted.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioWeibullObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Must match the two required entries above, because Evaluate uses it to detect optional
        /// arguments and passes it to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioWeibullObject()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value)
                {
                    // Empty cells are not turned into zero, so a blank alpha or beta fails
                    // coercion rather than producing "LantarioWeibull(0,...".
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
        /// The registered name ends in Object, unlike the LantarioWeibull( prefix of the returned
        /// text.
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
        /// Not volatile, so results are recalculated only when the arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Beta is coerced only after alpha succeeds, so when both are invalid the message names
        /// alpha.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string retString = "LantarioWeibull(";
            string tmpString = "";
            CDistrExtendedParams multD = null;
            double alpha = 0, beta = 0;

            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, alpha, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;
            // Only the separator between alpha and beta is written; beta, as the last base value,
            // gets none.
            retString += Utils.list_delimiter;

            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref tmpString, beta, PARAM_VIEW_PRECISION);
            tmpString.Trim();
            retString += tmpString;

            // With only alpha and beta supplied nothing is appended, e.g. 2 and 1.5 give
            // "LantarioWeibull(2,1.5)" when the delimiter is a comma.
            if (parameters.Count > BaseParametersCount)
            {
                multD = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A failed check returns Error instead of the text built so far.
                if (!multD.ReflectDistribBounds())
                    return multD.Error;
                retString += multD.MakeString();
            }
            retString += ")";

            return retString;
        }

        /// <summary>
        /// Every culture gets the same name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
