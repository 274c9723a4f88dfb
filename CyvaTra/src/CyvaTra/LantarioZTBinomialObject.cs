using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// LantarioZTBinomialObject custom function class.
    /// </summary>
    public class LantarioZTBinomialObject : ICustomFunction
    {
        //---------------------------------------------------------------------
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Digit count handed to dbl_to_str_no_lastzeros for n and p.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;


        //---------------------------------------------------------------------
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This is the registered function name. The emitted call begins "LantarioZTBinomial(".
        /// </summary>
        private string functionName = "LantarioZTBinomialObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Initializes a new instance of the LantarioZTBinomialObject class.
        /// </summary>
        /// 5 parameters max

        //---------------------------------------------------------------------------
        public LantarioZTBinomialObject()
        {
            // n and p are required, matching BaseParametersCount of 2, and three optional bound
            // slots follow. Blanks are passed as empty, not 0, so they fail coerce_to_double.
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
            // For n 20 and p 0.3 with a comma delimiter, the result is
            // "LantarioZTBinomial(20,0.3)".
            String Mydistrib = "LantarioZTBinomial(";
            String Myparam = "";

			CDistrExtendedParams p_Params = null;

			  
			double n = 0d;

			// n is only coerced to double here, so no whole-number or range check happens at this
			// step. The first invalid input returns its message.
			if (!Utils.coerce_to_double(parameters[0], ref n))
				return "Error: n is not valid";
			Utils.dbl_to_str_no_lastzeros(ref Myparam, n, PARAM_VIEW_PRECISION);
			Myparam.Trim(); 
			Mydistrib += Myparam;

			Mydistrib += Utils.list_delimiter;

			double p = 0d;

			if (!Utils.coerce_to_double(parameters[1], ref p))
				return "Error: p is not valid";
			Utils.dbl_to_str_no_lastzeros(ref Myparam, p, PARAM_VIEW_PRECISION);
			Myparam.Trim();
			Mydistrib += Myparam;


			// Bound settings are parsed only when more than two arguments were given.
			if (parameters.Count > BaseParametersCount)
			{
			  // Optional arguments begin at index BaseParametersCount.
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
