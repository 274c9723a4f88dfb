/*
 * Creates the text of a LantarioZTPoisson call from one spreadsheet argument, lambda, and optional
 * extras. lambda is coerced to double and formatted with PARAM_VIEW_PRECISION. When more arguments
 * follow, CDistrExtendedParams checks them with ReflectDistribBounds and appends its MakeString
 * text before the closing parenthesis.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{

    /// <summary>
    /// Spreadsheet function for the LantarioZTPoisson call text; one required number lambda, then up to
    /// three optional ones.
    /// </summary>
    public class LantarioZTPoissonObject : ICustomFunction
    {
        /// <summary>
        /// One slot with ParameterAttributes.None for lambda and three with NoValue; empty cells
        /// are not converted to zero.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTPoissonObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// With a value of 1, any second argument makes Evaluate build a CDistrExtendedParams
        /// starting at index 1.
        /// </summary>
        public static int BaseParametersCount = 1;

        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioZTPoissonObject()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false } ,
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.NoValue) { ConvertEmptyValueToZero = false } ,
                  new ParameterInfo(ParameterType.Number, ParameterAttributes.NoValue) { ConvertEmptyValueToZero = false } ,
                   new ParameterInfo(ParameterType.Number, ParameterAttributes.NoValue) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile
        {
            get { return false; }
        }

        #region IFunction Members - where calcing occurs
        ParameterValue IFunction.Evaluate(System.Collections.Generic.IList<ParameterValue> parameters, EvaluationContext context)
        {
            string temp_str;
            temp_str = "LantarioZTPoisson(";
            string arg_str = "";
            CDistrExtendedParams dist_params = null;

            double lambda = 0;
            // A non-numeric lambda returns its message before any extras are inspected.
            if (!Utils.coerce_to_double(parameters[0], ref lambda))
                return "Error: lambda is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, lambda, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;

            // Example: a single argument gives a count of 1, so the result is LantarioZTPoisson(,
            // then the formatted lambda, then ).
            if (parameters.Count > BaseParametersCount)
            {
                dist_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // Failed bounds replace the result with dist_params.Error.
                if (!dist_params.ReflectDistribBounds())
                    return dist_params.Error;
                temp_str += dist_params.MakeString();
            }
            temp_str += ")";
            return temp_str;
        }
        #endregion

        #region IDisplayNamed Members - support for localization
        /// <summary>
        /// The culture is not consulted.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
