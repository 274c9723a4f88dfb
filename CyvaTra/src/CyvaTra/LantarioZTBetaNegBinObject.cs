using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// LantarioZTBetaNegBinObject custom function class.
    /// </summary>
    public class LantarioZTBetaNegBinObject : ICustomFunction
    {

        //---------------------------------------------------------------------
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Digit count handed to dbl_to_str_no_lastzeros for s, alpha and beta.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        //---------------------------------------------------------------------
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This is the registered function name. The emitted call begins "LantarioZTBetaNegBin(".
        /// </summary>
        private string functionName = "LantarioZTBetaNegBinObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Initializes a new instance of the LantarioZTBetaNegBinObject class.
        /// </summary>

        //---------------------------------------------------------------------------
        public LantarioZTBetaNegBinObject()
        {
            // s, alpha and beta are required, matching BaseParametersCount of 3, and are followed
            // by three optional bound slots. ConvertEmptyValueToZero is false, so a blank required
            // cell is reported as not valid rather than read as 0.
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
            // Not volatile, so the cell recalculates only when its inputs change.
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
            // For s 5, alpha 2 and beta 1.5 with a comma delimiter, the result is
            // "LantarioZTBetaNegBin(5,2,1.5)".
            String Mydistrib = "LantarioZTBetaNegBin(";
            String Myparam = "";

			CDistrExtendedParams p_Params = null;

			double s = 0d;

            // Arguments are checked in order, and the first failure returns only its message.
            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, s, PARAM_VIEW_PRECISION);
            Myparam.Trim();
          	Mydistrib += Myparam;

			// A delimiter goes between required values. Bound text from MakeString follows beta
			// directly.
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
			   

			// Bound settings are handled only when arguments past the third are present.
			if (parameters.Count > BaseParametersCount)
			{
			  // Optional arguments are read from index BaseParametersCount onward.
			  p_Params = new CDistrExtendedParams(parameters, BaseParametersCount, true);

			  // If the bounds are rejected, Error is returned in place of the call text.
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
