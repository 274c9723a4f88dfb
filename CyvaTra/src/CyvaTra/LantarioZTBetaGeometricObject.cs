using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// LantarioZTBetaGeometricObject custom function class.
    /// </summary>
    public class LantarioZTBetaGeometricObject : ICustomFunction
    {

        //---------------------------------------------------------------------
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Digit count handed to dbl_to_str_no_lastzeros for alpha and beta.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        //---------------------------------------------------------------------

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This is the registered function name. The emitted call begins
        /// "LantarioZTBetaGeometric(".
        /// </summary>
        private string functionName = "LantarioZTBetaGeometricObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Initializes a new instance of the LantarioZTBetaGeometricObject class.
        /// </summary>
        /// 5 parameters max

        //---------------------------------------------------------------------------
        public LantarioZTBetaGeometricObject()
        {
            // alpha and beta are required, matching BaseParametersCount of 2, followed by three
            // optional bound slots. Blanks stay empty rather than becoming 0, so coerce_to_double
            // can reject them.
            functionParameters = new ParameterInfo[]
            {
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
            // For alpha 1.5 and beta 4 with a comma delimiter, the result is
            // "LantarioZTBetaGeometric(1.5,4)".
            String Mydistrib = "LantarioZTBetaGeometric(";
            String Myparam = "";

			CDistrExtendedParams p_Params = null;

			double alpha = 0d;

            // Inputs are validated in order, and the first invalid one returns its message with no
            // partial call.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, alpha, PARAM_VIEW_PRECISION);
            Myparam.Trim();
          	Mydistrib += Myparam;

			// The separator comes from Utils.list_delimiter and appears only between the required
			// values.
			Mydistrib += Utils.list_delimiter;

			double beta = 0d;

            if (!Utils.coerce_to_double(parameters[1], ref beta))
                 return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, beta, PARAM_VIEW_PRECISION);
			Myparam.Trim();
			Mydistrib += Myparam;
			   

			// Bound settings are parsed only when more than two arguments were given.
			if (parameters.Count > BaseParametersCount)
			{
			  // Optional arguments start at index BaseParametersCount.
			  p_Params = new CDistrExtendedParams(parameters, BaseParametersCount, true);

			  // Rejected bounds return Error instead of the call.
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
