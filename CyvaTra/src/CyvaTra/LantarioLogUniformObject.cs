/*
 * Turns a spreadsheet call with min, max and up to three further numbers into the text of a
 * LantarioLogUniform formula. Evaluate checks the required arguments in order with
 * coerce_to_double, formats each one and appends it with list_delimiter between them, returning an
 * error text at the first that fails. Any arguments past BaseParametersCount go to
 * CDistrExtendedParams, whose bounds check must pass before its MakeString text is added ahead of
 * the closing parenthesis.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using static CyvaTra.Utils;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks the two required numbers (min, max) and returns the text of
    /// a LantarioLogUniform(...) formula built from them. The three optional arguments are handed
    /// on for truncation and shift.
    /// </summary>
    public class LantarioLogUniformObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioLogUniformObject";
        /// <summary>
        /// Count of required arguments and also the index at which CDistrExtendedParams starts
        /// reading, so it has to equal the number of entries marked ParameterAttributes.None below.
        /// </summary>
        public static int BaseParametersCount = 2;
        public static int PARAM_VIEW_PRECISION = 15;
        public LantarioLogUniformObject()
        {
            // The order sets the argument positions Evaluate reads: min, max, then three optional
            // numbers. ConvertEmptyValueToZero is false, so an empty argument is not handed on as
            // 0.
            functionParameters = new ParameterInfo[] {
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
            string result = "LantarioLogUniform(";
            string oneStr = "";
            CDistrExtendedParams dparams = null;
            double d = 0.0;
            bool success = coerce_to_double(parameters[0], ref d);
            // Only the first failing argument is reported, and min and max are not compared with
            // each other here.
            if (!success)
                return "Error: min is not valid";
            // Each value is written with up to PARAM_VIEW_PRECISION significant digits and no
            // trailing zeros. For min 1 and max 10 the result is "LantarioLogUniform(1",
            // list_delimiter, "10)".
            dbl_to_str_no_lastzeros(ref oneStr, d, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            result += list_delimiter;

            double d2 = 0.0;
            success = coerce_to_double(parameters[1], ref d2);
            if (!success)
                return "Error: max is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, d2, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;

            if (parameters.Count > BaseParametersCount)
            {
                dparams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // On a failed bounds check the Error text replaces the whole result.
                if (!dparams.ReflectDistribBounds())
                    return dparams.Error;
                result += dparams.MakeString();
            }
            result += ")";
            return result;
        }
        /// <summary>
        /// The culture is ignored, so every locale sees the same name as Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
