/*
 * Assembles LantarioZTInvHypergeo call text from the spreadsheet arguments s, d and m and up to
 * three extras. Evaluate walks the base arguments in order, coercing each to double and appending
 * its formatted value, with Utils.list_delimiter between values. Only when the argument count
 * exceeds BaseParametersCount does it pass the rest to CDistrExtendedParams for a bounds check and
 * rendering. Any rejected input makes the result an error string rather than call text.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{

    /// <summary>
    /// Spreadsheet function for the LantarioZTInvHypergeo call text; three required numbers s, d, m in
    /// that order, then up to three optional ones.
    /// </summary>
    public class LantarioZTInvHypergeoObject : ICustomFunction
    {
        /// <summary>
        /// Slots 0 to 2 use ParameterAttributes.None and slots 3 to 5 use NoValue. None of them
        /// lets the spreadsheet replace an empty cell with zero.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTInvHypergeoObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Marks where the base arguments end: s, d and m occupy indexes 0 to 2, and extras begin
        /// at 3.
        /// </summary>
        public static int BaseParametersCount = 3;

        public static int PARAM_VIEW_PRECISION = 15;  

        public LantarioZTInvHypergeoObject()
        {
            functionParameters = new ParameterInfo[]
            {
               new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false } ,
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
            temp_str = "LantarioZTInvHypergeo(";
            string arg_str = "";
            CDistrExtendedParams dist_params = null;

            double s = 0;
            // A false result from coerce_to_double returns the message naming s, so the caller
            // sees which argument was rejected first.
            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, s, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;
            temp_str += Utils.list_delimiter;


            double d = 0;
            if (!Utils.coerce_to_double(parameters[1], ref d))
                return "Error: d is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, d, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;
            temp_str += Utils.list_delimiter;


            double m = 0;
            if (!Utils.coerce_to_double(parameters[2], ref m))
                return "Error: m is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, m, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;


            if (parameters.Count > BaseParametersCount)
            {
                // Gets the whole argument list, with BaseParametersCount as the index where the
                // extras start.
                dist_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // ReflectDistribBounds must succeed before MakeString is called; on failure its
                // Error string is the entire result.
                if (!dist_params.ReflectDistribBounds())
                    return dist_params.Error;
                temp_str += dist_params.MakeString();
            }
            // The closing parenthesis is added whether or not there are extras, after any extras
            // text.
            temp_str += ")";
            return temp_str;
        }
        #endregion

        #region IDisplayNamed Members - support for localization
        /// <summary>
        /// Returns the fixed name for any culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
