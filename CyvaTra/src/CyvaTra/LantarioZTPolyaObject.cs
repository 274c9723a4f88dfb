/*
 * Formats a LantarioZTPolya call as text from the spreadsheet arguments alpha and beta, followed
 * by optional extras. Both base arguments are coerced to double in order and written with
 * PARAM_VIEW_PRECISION, separated by Utils.list_delimiter. Extras from index 2 go through
 * CDistrExtendedParams, whose bounds check gates its MakeString text. An error string is returned
 * at the first rejected input.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{

    /// <summary>
    /// Spreadsheet function for the LantarioZTPolya call text; two required numbers alpha and beta,
    /// then up to three optional ones.
    /// </summary>
    public class LantarioZTPolyaObject : ICustomFunction
    {
        /// <summary>
        /// Two ParameterAttributes.None slots for alpha and beta and three NoValue slots, all with
        /// ConvertEmptyValueToZero off.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTPolyaObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Equals the number of None slots; CDistrExtendedParams is told to start at this index.
        /// </summary>
        public static int BaseParametersCount = 2;

        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioZTPolyaObject()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false } ,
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
            temp_str = "LantarioZTPolya(";
            string arg_str = "";
            CDistrExtendedParams dist_params = null;

            double alpha = 0;
            // alpha is read before beta, so its error is the one returned when both are invalid.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, alpha, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;
            temp_str += Utils.list_delimiter;


            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, beta, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;

            // Example: three arguments give a count of 3, which exceeds 2, so the third argument
            // is handled by CDistrExtendedParams rather than formatted here.
            if (parameters.Count > BaseParametersCount)
            {
                dist_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // On a bounds failure the Error text is returned and the alpha and beta text is
                // discarded.
                if (!dist_params.ReflectDistribBounds())
                    return dist_params.Error;
                temp_str += dist_params.MakeString();
            }
            // Closes the call whether or not there are extras, after any extras text.
            temp_str += ")";
            return temp_str;
        }
        #endregion

        #region IDisplayNamed Members - support for localization
        /// <summary>
        /// The culture has no effect on the name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
