/*
 * Turns a spreadsheet call with nu1, nu2, NCP and up to three further numbers into the text of a
 * LantarioNCF formula. Evaluate takes the three required arguments in order, coerces each to a
 * double, formats it and appends it, placing list_delimiter after the first two only. It stops
 * with an error text at the first argument that fails. Any arguments past BaseParametersCount go
 * to CDistrExtendedParams, whose text is appended before the closing parenthesis once its bounds
 * check passes.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using static CyvaTra.Utils;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks nu1, nu2 and NCP and returns the text of a LantarioNCF(...)
    /// formula. Up to three optional arguments are passed on.
    /// </summary>
    public class LantarioNCFObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioNCFObject";
        /// <summary>
        /// Three required arguments, so optional ones are read by CDistrExtendedParams from index
        /// 3.
        /// </summary>
        public static int BaseParametersCount = 3;
        public static int PARAM_VIEW_PRECISION = 15;
        public LantarioNCFObject()
        {
            // nu1, nu2 and NCP, then three optional numbers, giving three to six arguments; empty
            // arguments are not turned into 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
        };
        }
#pragma warning disable CS8612 // Nullability of reference types in type of parameter doesn't match implicitly implemented member.
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }
#pragma warning restore CS8612 // Nullability of reference types in type of parameter doesn't match implicitly implemented member.

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string result = "LantarioNCF(";
            string oneStr = "";
            CDistrExtendedParams dparams = null;
            double nu1 = 0.0;
            bool success = coerce_to_double(parameters[0], ref nu1);
            // Only a failed conversion is reported; the three values are not range-checked here.
            if (!success)
                return "Error: nu1 is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, nu1, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            // The delimiter follows nu1 and nu2 but not NCP, so the three base values end up
            // separated by exactly two delimiters.
            result += list_delimiter;

            double nu2 = 0.0;
            success = coerce_to_double(parameters[1], ref nu2);
            if (!success)
                return "Error: nu2 is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, nu2, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            result += list_delimiter;

            double NCP = 0.0;
            success = coerce_to_double(parameters[2], ref NCP);
            if (!success)
                return "Error: NCP is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, NCP, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;

            // Only entered when four to six arguments were passed.
            if (parameters.Count > BaseParametersCount)
            {
                dparams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A failed bounds check returns its Error text in place of the formula.
                if (!dparams.ReflectDistribBounds())
                    return dparams.Error;
                result += dparams.MakeString();
            }
            // Example with no optional arguments: nu1 5, nu2 10 and NCP 2 give "LantarioNCF(5",
            // list_delimiter, "10", list_delimiter, "2)".
            result += ")";
            return result;
        }
        /// <summary>
        /// Every culture gets the same name as Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
