/*
 * Produces the text "LantarioTimeAR2(...)" from six required numeric arguments and up to two
 * optional ones, checking each argument but doing no calculation with it. The spreadsheet gets the
 * eight-slot signature from Parameters and calls Evaluate. Evaluate appends the formatted required
 * values, then the optional flag and last value, in that order. Any argument that fails coercion
 * ends the call with an error text naming it.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet.Functions;
    using System.Collections.Generic;
    using System.Globalization;

    public class LantarioTimeAR2Object : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Messages use these labels by index, so entry i must describe parameters[i] for i from 0
        /// to 5.
        /// </summary>
        static string[] names = { "mu", "omega", "A1", "A2", "R[0]", "R[-1]" };
        string functionName = "LantarioTimeAR2Object";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioTimeAR2Object()
        {
            // Six required values, followed by the optional logreturn flag and last value.
            // Disabling ConvertEmptyValueToZero keeps empty optional cells detectable as missing.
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
            // False: the text is determined by the arguments alone, so repeated recalculation
            // without argument changes need not run Evaluate again.
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string resulto = "LantarioTimeAR2(";
            string param_str = "";
            double dbl = 0;
            // Coerces and appends the six required values, each followed by Utils.list_delimiter.
            // A failure at i = 3 returns "Error: A2 is not valid". Values formatted before the
            // failure are discarded.
            for (int i = 0; i < 6; ++i)
            {
                if (!Utils.coerce_to_double(parameters[i], ref dbl))
                    return "Error: " + names[i] + " is not valid";
                Utils.dbl_to_str_no_lastzeros(ref param_str, dbl, 15);
                resulto = resulto + param_str + Utils.list_delimiter;
            }
            // Slot 6 is optional. When it is empty, param_str stays "" and nothing is added.
            // Otherwise it must be a logical accepted by GetDefaultArgBool and becomes TRUE or
            // FALSE.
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

                // Slot 7 is read only if given. It brings its own delimiter, so the flag text is
                // never followed by a stray delimiter when the last value is absent.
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
            // Six values alone produce text ending in a delimiter and then this parenthesis.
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
