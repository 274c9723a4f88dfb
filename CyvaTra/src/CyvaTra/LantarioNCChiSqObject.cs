/*
 * Turns a spreadsheet call with nu, NCP and up to three further numbers into the text of a
 * LantarioNCChiSq formula. Evaluate coerces nu and then NCP to doubles, formats each and joins
 * them with list_delimiter, returning an error text at the first one that fails. Arguments beyond
 * the two base ones go to CDistrExtendedParams, and its MakeString text is added only if its
 * bounds check passes.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using static CyvaTra.Utils;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks nu and NCP and returns the text of a LantarioNCChiSq(...)
    /// formula. Up to three optional arguments are passed to CDistrExtendedParams.
    /// </summary>
    public class LantarioNCChiSqObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioNCChiSqObject";
        /// <summary>
        /// Two required arguments; this is also the start index handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;
        public static int PARAM_VIEW_PRECISION = 15;
        public LantarioNCChiSqObject()
        {
            // nu, NCP, then three optional numbers; empty arguments stay empty instead of becoming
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
            string result = "LantarioNCChiSq(";
            string oneStr = "";
            CDistrExtendedParams dparams = null;
            double nu = 0.0;
            bool success = coerce_to_double(parameters[0], ref nu);
            if (!success)
                return "Error: nu is not valid";
            // For nu 4 and NCP 1.5 with no optional arguments, the result is "LantarioNCChiSq(4",
            // list_delimiter, "1.5)".
            dbl_to_str_no_lastzeros(ref oneStr, nu, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            result += list_delimiter;

            double NCP = 0.0;
            success = coerce_to_double(parameters[1], ref NCP);
            if (!success)
                return "Error: NCP is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, NCP, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            // NCP is the last base value, so no delimiter is appended after it.
            result += oneStr;

            // Three to five arguments enter this block; with exactly two the formula closes after
            // NCP.
            if (parameters.Count > BaseParametersCount)
            {
                dparams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // On a failed bounds check only the Error text is returned.
                if (!dparams.ReflectDistribBounds())
                    return dparams.Error;
                result += dparams.MakeString();
            }
            result += ")";
            return result;
        }
        /// <summary>
        /// The culture is not used; the name is the same as Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
