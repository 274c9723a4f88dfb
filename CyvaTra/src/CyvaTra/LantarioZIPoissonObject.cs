using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// LantarioZIPoissonObject custom function class.
    /// </summary>
    public class LantarioZIPoissonObject : ICustomFunction
    {
        //---------------------------------------------------------------------
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Digit count handed to dbl_to_str_no_lastzeros for every parameter written into the
        /// returned call text.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        //---------------------------------------------------------------------
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This is the name the spreadsheet registers and calls. The text built by Evaluate starts
        /// with "LantarioZIPoisson(", without the "Object" suffix.
        /// </summary>
        private string functionName = "LantarioZIPoissonObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Initializes a new instance of the LantarioZIPoissonObject class.
        /// </summary>
        /// 5 parameters max

      //---------------------------------------------------------------------------
      public LantarioZIPoissonObject()
        {
            // Two required values, lambda and pi, come first, so their count must equal
            // BaseParametersCount. The three optional slots after them are read only by
            // CDistrExtendedParams. ConvertEmptyValueToZero is false so that a blank cell does not
            // silently become 0.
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
            // Not volatile, so the cell recalculates only when one of its arguments changes.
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
            // Builds the call text step by step. For lambda 2.5 and pi 0.1 with a comma delimiter,
            // the result is "LantarioZIPoisson(2.5,0.1)".
            String Mydistrib = "LantarioZIPoisson(";
            String Myparam = "";

            CDistrExtendedParams p_Params = null;

            double lambda = 0d;

            // Checks run in argument order, and the first invalid input returns its message alone.
            // An error string is returned as the cell value in place of the call text.
            if (!Utils.coerce_to_double(parameters[0], ref lambda))
                return "Error: lambda is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, lambda, PARAM_VIEW_PRECISION);
            Myparam.Trim();
            Mydistrib += Myparam;

            // The separator comes from Utils.list_delimiter, not a fixed comma, so the text
            // matches whatever that setting is.
            Mydistrib += Utils.list_delimiter;

            double Pi = 0d;

            if (!Utils.coerce_to_double(parameters[1], ref Pi))
                 return "Error: pi is not valid";
            Utils.dbl_to_str_no_lastzeros(ref Myparam, Pi, PARAM_VIEW_PRECISION);
            Myparam.Trim();
            Mydistrib += Myparam;


            // Bound settings are parsed only when more than the two required values were passed.
            // Otherwise the call closes straight after pi.
            if (parameters.Count > BaseParametersCount)
            {
                // The start index BaseParametersCount tells CDistrExtendedParams where the
                // optional arguments begin.
                p_Params = new CDistrExtendedParams(parameters, BaseParametersCount, true);

                // A bound that fails its check returns Error instead of any partial call text.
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
