using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// LantarioZISkellamObject custom function class.
    /// </summary>
    public class LantarioZISkellamObject : ICustomFunction
    {

        //---------------------------------------------------------------------
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Digit count handed to dbl_to_str_no_lastzeros for Lambda1, Lambda2 and P.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;
    

        //---------------------------------------------------------------------
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This is the registered function name. The emitted call begins "LantarioZISkellam("
        /// without "Object".
        /// </summary>
        private string functionName = "LantarioZISkellamObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Initializes a new instance of the LantarioZISkellamObject class.
        /// </summary>

        //---------------------------------------------------------------------------
        public LantarioZISkellamObject()
        {
            // Lambda1, Lambda2 and P are required, which gives BaseParametersCount of 3. The last
            // three slots are optional bound settings. ConvertEmptyValueToZero is false so blanks
            // reach coerce_to_double unchanged rather than as 0.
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

            // For Lambda1 3, Lambda2 1.5 and P 0.25 with a comma delimiter, the result is
            // "LantarioZISkellam(3,1.5,0.25)".
            String Mydistrib = "LantarioZISkellam(";
            String Myparam = "";

			CDistrExtendedParams p_Params = null;

			double Lambda1 = 0d;

            // Each value is checked before it is written, in argument order. The first failure
            // returns its message and stops.
            if (!Utils.coerce_to_double(parameters[0], ref Lambda1))
                return "Error: Lambda1 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, Lambda1, PARAM_VIEW_PRECISION);
            Myparam.Trim();
          	Mydistrib += Myparam;

			// The separator is taken from Utils.list_delimiter so that the text follows that
			// setting.
			Mydistrib += Utils.list_delimiter;

			double Lambda2 = 0d;

            if (!Utils.coerce_to_double(parameters[1], ref Lambda2))
                 return "Error:  Lambda2 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, Lambda2, PARAM_VIEW_PRECISION);
            Myparam.Trim();
            Mydistrib += Myparam;

			Mydistrib += Utils.list_delimiter;

			double P = 0d;

            if (!Utils.coerce_to_double(parameters[2], ref P))
                 return "Error:  P is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, P, PARAM_VIEW_PRECISION);
			Myparam.Trim();
			Mydistrib += Myparam;
			   

			// The bound settings block runs only when more than the three required arguments were
			// passed.
			if (parameters.Count > BaseParametersCount)
			{
			  // Optional arguments are read starting at index BaseParametersCount.
			  p_Params = new CDistrExtendedParams(parameters, BaseParametersCount, true);

			  // On rejected bounds, the Error text replaces the whole result.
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
