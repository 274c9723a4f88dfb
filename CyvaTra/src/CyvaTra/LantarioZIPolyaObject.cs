using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// LantarioZIPolyaObject custom function class.
    /// </summary>
    public class LantarioZIPolyaObject : ICustomFunction
    {
        //---------------------------------------------------------------------
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Digit count handed to dbl_to_str_no_lastzeros for alpha, beta and pi.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        //---------------------------------------------------------------------

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This is the registered function name. The emitted call text uses "LantarioZIPolya("
        /// instead.
        /// </summary>
        private string functionName = "LantarioZIPolyaObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Initializes a new instance of the LantarioZIPolyaObject class.
        /// </summary>
        /// ---------------------------------------------------------------------------
        public LantarioZIPolyaObject()
        {
            // The three required values (alpha, beta, pi) must match BaseParametersCount, and the
            // three optional slots hold bound settings. Blank cells are passed through as empty
            // rather than 0, so coerce_to_double can reject them.
            functionParameters = new ParameterInfo[]
            {
new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        /// <summary>
        /// Name by which the function is called.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }

        #region IFunction Members

        /// <summary>
        /// List of function's parameters.
        /// </summary>
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Type of function's result.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        /// <summary>
        /// Identify whether the function is volatile.
        /// </summary>
        bool IFunction.Volatile
        {
            // Not volatile, so the cell recalculates only when an argument changes.
            get { return false; }
        }

        /// <summary>
        /// Calculates the value of the function.
        /// </summary>
        /// <param name="parameters">List of the function's parameters values.</param>
        /// <param name="context">Evaluation context.</param>
        /// <returns>Value returned by the function.</returns>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // For alpha 2, beta 0.5 and pi 0.2 with a comma delimiter, the result is
            // "LantarioZIPolya(2,0.5,0.2)".
            String Mydistrib = "LantarioZIPolya(";
            String Myparam = "";

            CDistrExtendedParams p_Params = null;

            double alpha = 0d;

            // Arguments are validated in order, and the first one that fails returns its own error
            // text. No partial call is returned.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, alpha, PARAM_VIEW_PRECISION);
            Myparam.Trim();
            Mydistrib += Myparam;

            // A delimiter goes between the required values only. Any bound text is appended by
            // MakeString after pi.
            Mydistrib += Utils.list_delimiter;

            double beta = 0d;

            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, beta, PARAM_VIEW_PRECISION);
            Myparam.Trim();
            Mydistrib += Myparam;

            Mydistrib += Utils.list_delimiter;

            double Pi = 0d;

            if (!Utils.coerce_to_double(parameters[2], ref Pi))
                return "Error: pi is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, Pi, PARAM_VIEW_PRECISION);
            Myparam.Trim();
            Mydistrib += Myparam;


            // Optional bound settings are read only when more than three arguments were supplied.
            if (parameters.Count > BaseParametersCount)
            {
                // BaseParametersCount is the index of the first optional argument, so it must stay
                // in step with the parameter list above.
                p_Params = new CDistrExtendedParams(parameters, BaseParametersCount, true);

                // If the bounds are rejected, the cell shows Error instead of the call.
                if (!p_Params.ReflectDistribBounds())
                     return p_Params.Error;

                Mydistrib += p_Params.MakeString();
            }

            Mydistrib += ")";

            return Mydistrib;
        }

        /// <summary>
        /// Returns the custom function name.
        /// </summary>
        /// <param name="culture">Culture in which this function name should be returned.</param>
        /// <returns>Custom function name.</returns>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

      #endregion
    }
}
