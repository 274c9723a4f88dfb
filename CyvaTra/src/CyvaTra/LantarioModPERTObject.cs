/*
 * Turns a spreadsheet call with minimum, mode, maximum, gamma and up to three further numbers into
 * the text of a LantarioModPERT formula. Evaluate handles the four required arguments one at a
 * time: coerce to double, format without trailing zeros, append, then add list_delimiter before
 * the next. The first argument that fails returns its own error text. Arguments past
 * BaseParametersCount are checked by CDistrExtendedParams and, if its bounds check passes, its
 * MakeString text is added before the closing parenthesis.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using static CyvaTra.Utils;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function for the four required numbers minimum, mode, maximum and gamma. It
    /// returns the text of a LantarioModPERT(...) formula and passes up to three optional arguments
    /// on.
    /// </summary>
    public class LantarioModPERTObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioModPERTObject";
        /// <summary>
        /// Four required arguments; CDistrExtendedParams starts at index 4, the first optional
        /// slot.
        /// </summary>
        public static int BaseParametersCount = 4;
        public static int PARAM_VIEW_PRECISION = 15;
        public LantarioModPERTObject()
        {
            // Positions 0 to 3 are minimum, mode, maximum and gamma; 4 to 6 are optional. No empty
            // argument is turned into 0.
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
            string result = "LantarioModPERT(";
            string oneStr = "";
            CDistrExtendedParams dparams = null;
            double d = 0.0;
            bool success = coerce_to_double(parameters[0], ref d);
            // Each required value is only checked to be a number; the order of minimum, mode and
            // maximum is not compared here.
            if (!success)
                return "Error: minimum is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, d, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            result += list_delimiter;

            double d2 = 0.0;
            success = coerce_to_double(parameters[1], ref d2);
            if (!success)
                return "Error: mode is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, d2, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            result += list_delimiter;

            double d3 = 0.0;
            success = coerce_to_double(parameters[2], ref d3);
            if (!success)
                return "Error: maximum is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, d3, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            result += list_delimiter;

            double d4 = 0.0;
            success = coerce_to_double(parameters[3], ref d4);
            if (!success)
                return "Error: gamma is not valid";
            dbl_to_str_no_lastzeros(ref oneStr, d4, PARAM_VIEW_PRECISION);
            oneStr.Trim();
            result += oneStr;
            // No delimiter follows gamma before the optional part, so the text goes straight from
            // the gamma value to the MakeString output.
            if (parameters.Count > BaseParametersCount)
            {
                dparams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A failed bounds check returns the Error text and drops the formula built so far.
                if (!dparams.ReflectDistribBounds())
                    return dparams.Error;
                result += dparams.MakeString();
            }
            // For 1, 3, 10 and 4 with no optional arguments the result is "LantarioModPERT(1",
            // list_delimiter, "3", list_delimiter, "10", list_delimiter, "4)".
            result += ")";
            return result;
        }
        /// <summary>
        /// Returns the same name for every culture, as Name does.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
