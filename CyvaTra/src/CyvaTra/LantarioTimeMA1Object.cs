/*
 * Checks the arguments of a spreadsheet call and returns the text of a LantarioTimeMA1 formula
 * built from them; no model is computed here. Evaluate coerces four required numbers in order and
 * formats each one. It then appends an optional logreturn flag and an optional LastValue, with
 * Utils.list_delimiter separating the slots. The first argument that fails returns an error
 * message naming it from the names array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Resources;

namespace CyvaTra
{
    /// <summary>
    /// This type defines a custom function object.
    /// </summary>
    public class LantarioTimeMA1Object : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMA1Object";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// These labels are used only in error text, and each index matches the argument at the
        /// same position.
        /// </summary>
        static string[] names = new string[] { "mu", "sigma", "B", "Z[0]" };

        public LantarioTimeMA1Object()
        {
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}};
        }

        public string Name
        {
            get
            {
                return this.functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return this.functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Double;
            }
        }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            // The result is formula text, not a number; each checked argument is written back into
            // a call to LantarioTimeMA1 so the model can be built from it later.
            string formula = "LantarioTimeMA1(";

            string temp_str = "";

            double values = 0;
            // After this loop, with delimiter D and values a, b, c, d, the text is
            // "LantarioTimeMA1(aDbDcDdD". Every value, including the last, is followed by a
            // delimiter.
            for (int i = 0; i < 4; i++)
            {
                if (!Utils.coerce_to_double(parameters[i], ref values))
                    return "Error: " + names[i] + " is not valid";
                Utils.dbl_to_str_no_lastzeros(ref temp_str, values, 15);
                formula += temp_str + Utils.list_delimiter;
            }

            // When only four arguments arrive, no flag is appended. The result is then
            // "LantarioTimeMA1(aDbDcDdD)", and its trailing delimiter leaves the next slot empty.
            if (parameters.Count > 4)  //default arg for logreturn
            {
                bool b = false;
                // The flag is reset to empty text, so a blank logreturn still occupies its slot as
                // an empty entry.
                temp_str = "";
                if (!Utils.param_is_missing(parameters[4]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[4], ref b))
                        return "Error: logreturn must be TRUE or FALSE (1 or 0)";
                    temp_str = b ? "TRUE" : "FALSE";
                }
                formula += temp_str;

                if (parameters.Count > 5)  //default arg for LastValue
                {
                    // A delimiter is added only when LastValue is present. A blank logreturn with
                    // LastValue 7 therefore gives "...dD" then "" then "D7)", which is "...dDD7)".
                    if (!Utils.param_is_missing(parameters[5]))
                    {
                        formula += Utils.list_delimiter;
                        double values2 = 0;
                        if (!Utils.coerce_to_double(parameters[5], ref values2))
                            return "Error: LastValue is not valid";
                        Utils.dbl_to_str_no_lastzeros(ref temp_str, values2, 15);
                        formula += temp_str;
                    }
                }
            }

            // The closing parenthesis is added on every path that reaches this point; each error
            // path returns earlier without it.
            formula += ")";
            return formula;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
