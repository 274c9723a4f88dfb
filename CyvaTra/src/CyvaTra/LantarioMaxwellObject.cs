/*
 * Turns a spreadsheet call with a and up to three further numbers into the text of a
 * LantarioMaxwell formula. Evaluate coerces a to a double, formats it and writes it straight after
 * the opening parenthesis; if it cannot be coerced, an error text is returned instead. Extra
 * arguments go to CDistrExtendedParams from index BaseParametersCount, and its MakeString text is
 * added only after its bounds check succeeds.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using static CyvaTra.Utils;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks the single required parameter a and returns the text of a
    /// LantarioMaxwell(...) formula. Up to three optional arguments follow it.
    /// </summary>
    public class LantarioMaxwellObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioMaxwellObject";
        /// <summary>
        /// There is only one required argument, so CDistrExtendedParams reads the optional ones
        /// from index 1.
        /// </summary>
        public static int BaseParametersCount = 1;
        public static int PARAM_VIEW_PRECISION = 15;
        public LantarioMaxwellObject()
        {
            // One required number then three optional ones, so a call has one to four arguments;
            // empty arguments are not converted to zero.
            functionParameters = new ParameterInfo[] {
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
            string result = "LantarioMaxwell(";
            string oneStr = "";
            CDistrExtendedParams dparams = null;
            double d = 0.0;
            bool success = coerce_to_double(parameters[0], ref d);
            // The check returns before any of a is appended, so a failed conversion yields only
            // the error text and no partial formula.
            if (!success)
                return "Error: a is not valid";
            // For a = 2.5 with no optional arguments, the result is "LantarioMaxwell(2.5)". No
            // list delimiter is added after the last base value, because MakeString output is
            // appended directly.
            dbl_to_str_no_lastzeros(ref oneStr, d, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            // With a alone the count is 1 and this block is skipped; two, three or four arguments
            // enter it.
            if (parameters.Count > BaseParametersCount)
            {
                dparams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // If the bounds check fails, its Error text is returned in place of the formula.
                if (!dparams.ReflectDistribBounds())
                    return dparams.Error;
                result += dparams.MakeString();
            }
            result += ")";
            return result;
        }
        /// <summary>
        /// Returns the same name for every culture, matching Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
