/*
 * Builds, without sampling, a formula text of the form LantarioExpression("format", d1, ..., dn)
 * from a format argument and up to ten distribution arguments. The format is coerced to a string
 * and passed through RemoveEqual. It is then wrapped in double quotes unless it already starts
 * with one. Each distribution is checked with GetDistributionExpressionOnly and stripped of
 * quotes. A distribution longer than six characters is passed through ConvertDistribToObject, and
 * the items are joined with the list delimiter. The function is non-volatile, because the text
 * depends only on its arguments.
 */
using System.Collections.Generic;
using System.Globalization;
using System;

using DevExpress.Spreadsheet.Functions;


namespace CyvaTra {
    /// <summary>
    /// Builds a "LantarioExpression(format, d1, ..., dn)" text from a format string and up to ten
    /// distribution arguments.
    /// </summary>
    public class LantarioExpression : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioExpression";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        static public int BaseParametersCount = 2;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioExpression()
        {
            // One required format parameter followed by optional distribution slots;
            // ConvertEmptyValueToZero is false so an empty cell can still be seen as missing
            // instead of becoming 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
            };

        }

        #region IFunction Members

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string result = "LantarioExpression(";

            string lpstrFormat = "";
            // A format that cannot be coerced to text ends the call before any distribution is
            // read.
            if (!Utils.coerce_to_string(parameters[0], ref lpstrFormat))
                return("Error: Format must be a a valid string");
            Utils.RemoveEqual(ref lpstrFormat);
            // An empty format skips quoting, so the result starts with LantarioExpression(
            // followed directly by the delimiter. Example: format abc becomes "abc"; "abc" is kept
            // as is.
            if (lpstrFormat.Length > 0)
            {
                if (lpstrFormat[0] != '\"')
                {
                    lpstrFormat = ("\"" + lpstrFormat + "\"");
                }
            }
            result += lpstrFormat;
            result += Utils.list_delimiter;
            
            /* ---- process internal functions content ----- */
            int lNumRedistrib = Math.Min(10, parameters.Count - 1);
            int nLantarioPointSimCount = 0;
            // Ten fixed slots matching the cap in lNumRedistrib; unused slots stay empty and are
            // never appended.
            string[] arDistribs = new string[10] { "", "", "", "", "", "", "", "", "", "" };
            for (int index = 0; index < lNumRedistrib; index++)
            {
                // Scanning stops at the first missing argument, so nLantarioPointSimCount counts
                // only the leading run. Example: d1 and d2 given, d3 missing, d4 given emits only
                // d1 and d2.
                if (Utils.param_is_missing(parameters[index + 1]))
                {
                    break;
                }
                // An invalid distribution anywhere in the leading run ends the whole call with an
                // error text; no partial expression is returned.
                if (!Utils.GetDistributionExpressionOnly(parameters[index+1], out arDistribs[index]))
                {
                    return ("Error:  Distribution is not valid. Please refer to the help file for allowed options");
                }
                nLantarioPointSimCount++;
            }
            string lpstrDistribCopy="";
            for (int i = 0; i < nLantarioPointSimCount; i++)
            {
                lpstrDistribCopy = arDistribs[i];
                Utils.RemoveQuotas(ref lpstrDistribCopy);
                // Only strings longer than six characters after quote removal go through
                // ConvertDistribToObject; shorter ones are appended unchanged.
                if (lpstrDistribCopy.Length > 6)
                {
                    Utils.ConvertDistribToObject(ref lpstrDistribCopy);
                }
                result += lpstrDistribCopy;
                // The delimiter goes between items only, never after the last; with no
                // distributions the result ends with the delimiter after the format, then ")".
                if (i != nLantarioPointSimCount - 1)
                {
                    result += Utils.list_delimiter;
                }
            }
           
            result += ")";
            return (result);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

    }
}
