/*
 * Turns a spreadsheet call with two value and probability pairs and up to three further numbers
 * into the text of a LantarioNormalAlt formula. Evaluate reads Value1, Prob1, Value2 and Prob2 in
 * that order, coerces each to a double, formats it and appends it, with list_delimiter after all
 * but the last. The first argument that fails ends the call with its own error text. Arguments
 * past BaseParametersCount go to CDistrExtendedParams, and its MakeString text is appended before
 * the closing parenthesis only if its bounds check passes.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using static CyvaTra.Utils;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that takes two value and probability pairs (Value1, Prob1, Value2,
    /// Prob2) and returns the text of a LantarioNormalAlt(...) formula. Up to three optional
    /// arguments follow.
    /// </summary>
    public class LantarioNormalAltObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioNormalAltObject";
        /// <summary>
        /// Four required arguments, so CDistrExtendedParams starts at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;
        public static int PARAM_VIEW_PRECISION = 15;
        public LantarioNormalAltObject()
        {
            // Positions 0 to 3 hold Value1, Prob1, Value2 and Prob2; 4 to 6 are optional. Empty
            // arguments are not converted to 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
            string result = "LantarioNormalAlt(";
            string oneStr = "";
            CDistrExtendedParams dparams = null;
            double Value1 = 0.0;
            bool success = coerce_to_double(parameters[0], ref Value1);
            // Each argument is only checked to be a number; the probabilities are not
            // range-checked and the pairs are not compared in this method.
            if (!success)
                return "Error: Value1 is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, Value1, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            result += list_delimiter;

            double Prob1 = 0.0;
            success = coerce_to_double(parameters[1], ref Prob1);
            if (!success)
                return "Error: Prob1 is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, Prob1, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            // The pairs are flattened into one list, so Prob1 and Value2 are separated by the same
            // delimiter as the values within a pair.
            result += list_delimiter;

            double Value2 = 0.0;
            success = coerce_to_double(parameters[2], ref Value2);
            if (!success)
                return "Error: Value2 is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, Value2, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            result += list_delimiter;

            double Prob2 = 0.0;
            success = coerce_to_double(parameters[3], ref Prob2);
            if (!success)
                return "Error: Prob2 is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, Prob2, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            // With exactly four arguments this block is skipped and the formula closes after
            // Prob2.
            if (parameters.Count > BaseParametersCount)
            {
                dparams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A failed bounds check returns only its Error text.
                if (!dparams.ReflectDistribBounds())
                    return dparams.Error;
                result += dparams.MakeString();
            }
            // Example with no optional arguments: 10, 0.1, 20, 0.9 give "LantarioNormalAlt(10",
            // list_delimiter, "0.1", list_delimiter, "20", list_delimiter, "0.9)".
            result += ")";
            return result;
        }
        /// <summary>
        /// The same name is returned for every culture, as Name does.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
