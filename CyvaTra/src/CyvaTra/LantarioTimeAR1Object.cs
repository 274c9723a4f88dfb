/*
 * Validates four required numeric arguments plus an optional flag and an optional last value, then
 * returns them as the text "LantarioTimeAR1(...)" rather than a computed number. DevExpress takes
 * the six-slot signature from Parameters and passes the arguments to Evaluate. Evaluate processes
 * them strictly in slot order and returns the first validation failure as a text message.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet.Functions;
    using System.Collections.Generic;
    using System.Globalization;

    public class LantarioTimeAR1Object : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Error labels for slots 0 to 3. Their order must match the first loop in Evaluate.
        /// </summary>
        static string[] names = { "mu", "sigma", "A", "R[0]" };
        string functionName = "LantarioTimeAR1Object";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioTimeAR1Object()
        {
            // Four required values, then two optional ones. Because empty values are not turned
            // into 0, an empty optional cell can be recognised as missing.
            functionParameters = new[]
              {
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
            // Not volatile, so results are reused until an argument changes.
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string resulto = "LantarioTimeAR1(";
            string param_str = "";
            double dbl = 0;
            // Each of the four values must coerce to a number or the function returns its label in
            // an error. For example, a text value in the R[0] cell yields "Error: R[0] is not
            // valid". Each accepted value is written with a delimiter after it.
            for (int i = 0; i < 4; ++i)
            {
                if (!Utils.coerce_to_double(parameters[i], ref dbl))
                    return "Error: " + names[i] + " is not valid";
                Utils.dbl_to_str_no_lastzeros(ref param_str, dbl, 15);
                resulto = resulto + param_str + Utils.list_delimiter;
            }
            // With a fifth argument, an empty cell contributes nothing and a logical contributes
            // TRUE or FALSE. A value GetDefaultArgBool rejects ends evaluation with the logreturn
            // message.
            if (parameters.Count > 4)
            {
                bool logical = false;
                param_str = "";
                if (!Utils.param_is_missing(parameters[4]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[4], ref logical))
                        return "Error: logreturn must be TRUE or FALSE (1 or 0)";
                    param_str = logical ? "TRUE" : "FALSE";
                }
                resulto += param_str;

                // The last value gets its leading delimiter only when present. Flag empty plus
                // last value 2.5 therefore gives two delimiters in a row before the formatted 2.5.
                if (parameters.Count > 5)
                {
                    if (!Utils.param_is_missing(parameters[5]))
                    {
                        resulto += Utils.list_delimiter;
                        double last_value = 0;
                        if (!Utils.coerce_to_double(parameters[5], ref last_value))
                            return "Error: LastValue is not valid";
                        Utils.dbl_to_str_no_lastzeros(ref param_str, last_value, 15);
                        resulto += param_str;
                    }
                }
            }
            // Closes the list whatever optional slots were given, including the case where it
            // still ends in a delimiter.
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
