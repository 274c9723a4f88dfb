/*
 * Turns a spreadsheet call with s, p and up to three further numbers into the text of a
 * LantarioNegBin formula. Evaluate coerces s and then p to doubles, formats each and joins them
 * with list_delimiter, returning an error text as soon as one fails. Arguments beyond the two base
 * ones are checked by CDistrExtendedParams, and its MakeString text is added before the closing
 * parenthesis only when its bounds check passes.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using static CyvaTra.Utils;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that checks s and p and returns the text of a LantarioNegBin(...)
    /// formula. Up to three optional arguments follow.
    /// </summary>
    public class LantarioNegBinObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioNegBinObject";
        /// <summary>
        /// Two required arguments; the optional ones are read by CDistrExtendedParams from index 2.
        /// </summary>
        public static int BaseParametersCount = 2;
        public static int PARAM_VIEW_PRECISION = 15;
        public LantarioNegBinObject()
        {
            // s and p come first, then three optional numbers; with ConvertEmptyValueToZero false,
            // an empty argument does not arrive as 0.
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
            string result = "LantarioNegBin(";
            string oneStr = "";
            CDistrExtendedParams dparams = null;
            double s = 0.0;
            bool success = coerce_to_double(parameters[0], ref s);
            // No range test is made on s or p in this method; any number passes.
            if (!success)
                return "Error: s is not valid";
            // Each value is written without trailing zeros at up to 15 significant digits. For s 3
            // and p 0.25, the result is "LantarioNegBin(3", list_delimiter, "0.25)".
            dbl_to_str_no_lastzeros(ref oneStr, s, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            result += list_delimiter;

            double p = 0.0;
            success = coerce_to_double(parameters[1], ref p);
            if (!success)
                return "Error: p is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, p, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            // Three to five arguments enter this block; the optional text follows p with no
            // delimiter added here.
            if (parameters.Count > BaseParametersCount)
            {
                dparams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // The Error text replaces the whole result when the bounds check fails.
                if (!dparams.ReflectDistribBounds())
                    return dparams.Error;
                result += dparams.MakeString();
            }
            result += ")";
            return result;
        }
        /// <summary>
        /// The culture is ignored and the name equals Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
