/*
 * Turns eight required numeric arguments and two optional ones into a formula-like text,
 * "LantarioTimeAPARCH(" followed by the coerced values, without computing anything from them.
 * DevExpress reads Parameters to learn the ten-slot signature, then calls Evaluate with the
 * supplied values. Evaluate checks and formats them in slot order, stops at the first bad one, and
 * returns an error message as the cell's text instead.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet.Functions;
    using System.Collections.Generic;
    using System.Globalization;

    public class LantarioTimeAPARCHObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Labels used only in error messages. Entry i names parameters[i] for the eight required
        /// slots, so this order must match the slot order in Evaluate.
        /// </summary>
        static string[] names = { "mu", "omega", "delta", "gamma", "a", "b", "sigma0", "r0" };
        string functionName = "LantarioTimeAPARCHObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioTimeAPARCHObject()
        {
            // Ten slots: eight required values, then an optional logreturn flag and an optional
            // last value. ConvertEmptyValueToZero false keeps an empty cell from arriving as 0,
            // which lets param_is_missing tell the two apart.
            functionParameters = new[]
              {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        #region IFunction Members
        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            // Not volatile: the text depends only on the arguments, so re-evaluation is needed
            // only when one of them changes.
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string resulto = "LantarioTimeAPARCH(";
            string param_str = "";
            double dbl = 0;
            // Each value is coerced, formatted by dbl_to_str_no_lastzeros into param_str, and
            // appended with a trailing Utils.list_delimiter. Eight valid values therefore leave
            // the text ending in a delimiter. A non-numeric third argument returns "Error: delta
            // is not valid" before anything else is checked.
            for (int i = 0; i < 8; ++i)
            {
                if (!Utils.coerce_to_double(parameters[i], ref dbl))
                    return "Error: " + names[i] + " is not valid";
                Utils.dbl_to_str_no_lastzeros(ref param_str, dbl, 15);
                resulto = resulto + param_str + Utils.list_delimiter;
            }
            // Slot 8 adds TRUE, FALSE or nothing when empty. Slot 9 is added only when present,
            // with its own leading delimiter. A missing flag with a last value leaves an empty
            // item between two delimiters, and a flag alone ends the list with TRUE or FALSE.
            if (parameters.Count > 8)
            {
                bool logical = false;
                param_str = "";
                if (!Utils.param_is_missing(parameters[8]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[8], ref logical))
                        return "Error: logreturn must be TRUE or FALSE (1 or 0)";
                    param_str = logical ? "TRUE" : "FALSE";
                }
                resulto += param_str;

                if (parameters.Count > 9)
                {
                    if (!Utils.param_is_missing(parameters[9]))
                    {
                        resulto += Utils.list_delimiter;
                        double last_value = 0;
                        if (!Utils.coerce_to_double(parameters[9], ref last_value))
                            return "Error: LastValue is not valid";
                        Utils.dbl_to_str_no_lastzeros(ref param_str, last_value, 15);
                        resulto += param_str;
                    }
                }
            }
            // With exactly eight arguments, the parenthesis follows the loop's last delimiter
            // directly.
            resulto += ")";

            return resulto;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
