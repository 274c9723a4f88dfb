using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// LantarioZTBetaBinomialObject custom function class.
    /// </summary>
    public class LantarioZTBetaBinomialObject : ICustomFunction
    {
        //---------------------------------------------------------------------
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Digit count handed to dbl_to_str_no_lastzeros for n, alpha and beta.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        //---------------------------------------------------------------------
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This is the registered function name. The emitted call begins "LantarioZTBetaBinomial(".
        /// </summary>
        private string functionName = "LantarioZTBetaBinomialObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Initializes a new instance of the LantarioZTBetaBinomialObject class.
        /// </summary>

        //---------------------------------------------------------------------------
        public LantarioZTBetaBinomialObject()
        {
            // n, alpha and beta are required, matching BaseParametersCount of 3. The three
            // trailing optional slots carry bound settings. Blanks are not converted to 0, so an
            // empty required cell fails validation.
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
            // For n 10, alpha 2 and beta 3 with a comma delimiter, the result is
            // "LantarioZTBetaBinomial(10,2,3)".
            String Mydistrib = "LantarioZTBetaBinomial(";
            String Myparam = "";

			CDistrExtendedParams p_Params = null;

			double n = 0d;

            // n is only coerced to double here, not checked to be whole, so a value such as 10.5
            // passes this step.
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, n, PARAM_VIEW_PRECISION);
            Myparam.Trim();
          	Mydistrib += Myparam;

			// A delimiter separates the required values. Bound text is appended after beta by
			// MakeString.
			Mydistrib += Utils.list_delimiter;

			double alpha = 0d;

            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                 return "Error: alpha is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, alpha, PARAM_VIEW_PRECISION);
            Myparam.Trim();
            Mydistrib += Myparam;

			Mydistrib += Utils.list_delimiter;

			double beta = 0d;

            if (!Utils.coerce_to_double(parameters[2], ref beta))
                 return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, beta, PARAM_VIEW_PRECISION);
			Myparam.Trim();
			Mydistrib += Myparam;
			   

			// Bounds are processed only when arguments beyond the third were supplied.
			if (parameters.Count > BaseParametersCount)
			{
			  // The index of the first optional argument is BaseParametersCount, and the parameter
			  // list above must keep that layout.
			  p_Params = new CDistrExtendedParams(parameters, BaseParametersCount, true);

			  // A bound-setting failure returns Error in place of the call text.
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
