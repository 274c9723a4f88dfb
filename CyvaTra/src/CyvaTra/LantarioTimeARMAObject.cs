/*
 * Converts six required numeric arguments and two optional ones into the text
 * "LantarioTimeARMA(...)", with the numbers formatted by Utils and separated by the list
 * delimiter. No model value is computed. DevExpress reads the eight-slot signature from Parameters
 * and passes the arguments to Evaluate. Evaluate checks them in slot order and returns the first
 * problem as text.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet.Functions;
    using System.Collections.Generic;
    using System.Globalization;

    public class LantarioTimeARMAObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Labels for the six required slots, looked up by index when coercion fails. Reordering
        /// them would mislabel errors.
        /// </summary>
        static string[] names = { "mu", "sigma", "A", "B", "E[0]", "R[0]" };
        string functionName = "LantarioTimeARMAObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioTimeARMAObject()
        {
            // Six required values and two optional ones. With ConvertEmptyValueToZero false, an
            // empty optional cell reaches Evaluate as missing rather than 0.
            functionParameters = new[]
              {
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
            // Non-volatile, because the output text is a pure function of the arguments.
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string resulto = "LantarioTimeARMA(";
            string param_str = "";
            double dbl = 0;
            // Coerces the six required slots in order, appending each formatted value plus a
            // delimiter. For example, a non-numeric fifth argument returns "Error: E[0] is not
            // valid" without examining later slots.
            for (int i = 0; i < 6; ++i)
            {
                if (!Utils.coerce_to_double(parameters[i], ref dbl))
                    return "Error: " + names[i] + " is not valid";
                Utils.dbl_to_str_no_lastzeros(ref param_str, dbl, 15);
                resulto = resulto + param_str + Utils.list_delimiter;
            }
            // Flag handling: a missing slot 6 contributes nothing. A present one must pass
            // GetDefaultArgBool or the logreturn error is returned, and it otherwise becomes TRUE
            // or FALSE.
            if (parameters.Count > 6)
            {
                bool logical = false;
                param_str = "";
                if (!Utils.param_is_missing(parameters[6]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[6], ref logical))
                        return "Error: logreturn must be TRUE or FALSE (1 or 0)";
                    param_str = logical ? "TRUE" : "FALSE";
                }
                resulto += param_str;

                // When slot 7 has a value, a delimiter and the formatted value follow. A flag of
                // TRUE with last value 3 ends "TRUE", delimiter, "3". Coercion failure returns the
                // LastValue error.
                if (parameters.Count > 7)
                {
                    if (!Utils.param_is_missing(parameters[7]))
                    {
                        resulto += Utils.list_delimiter;
                        double last_value = 0;
                        if (!Utils.coerce_to_double(parameters[7], ref last_value))
                            return "Error: LastValue is not valid";
                        Utils.dbl_to_str_no_lastzeros(ref param_str, last_value, 15);
                        resulto += param_str;
                    }
                }
            }
            // Closes the list after whichever optional pieces were added.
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
