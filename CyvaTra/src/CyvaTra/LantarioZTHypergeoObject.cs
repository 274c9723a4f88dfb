/*
 * Produces the text of a LantarioZTHypergeo call from the spreadsheet arguments n, d and m, plus
 * optional extras. Each base argument is coerced to double and formatted with
 * PARAM_VIEW_PRECISION, with Utils.list_delimiter after every one except the last. If more than
 * three arguments arrive, CDistrExtendedParams takes them from index 3, checks their bounds and
 * contributes its MakeString text. The first failing step returns an error message as the result.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{

    /// <summary>
    /// Spreadsheet function for the LantarioZTHypergeo call text; three required numbers n, d, m in
    /// that order, then up to three optional ones.
    /// </summary>
    public class LantarioZTHypergeoObject : ICustomFunction
    {
        /// <summary>
        /// Six slots: three with ParameterAttributes.None and three with NoValue, so the array
        /// length equals BaseParametersCount plus three.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTHypergeoObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Public and static, so changing it alters the precision that every instance passes when
        /// formatting n, d and m.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;  

        public LantarioZTHypergeoObject()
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
            temp_str = "LantarioZTHypergeo(";
            string arg_str = "";
            CDistrExtendedParams dist_params = null;

            double n = 0;
            // An n that cannot be coerced stops evaluation with its own message before d and m are
            // read. The same pattern repeats for each base argument.
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, n, PARAM_VIEW_PRECISION);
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


            
            // Example: with exactly three arguments the count is 3, which is not above
            // BaseParametersCount. The result is then LantarioZTHypergeo(, then the three
            // formatted values joined by list_delimiter, then ).
            if (parameters.Count > BaseParametersCount)
            {
                dist_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A bounds failure discards the text built so far and returns the Error held by
                // dist_params.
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
        /// The culture argument is unused, so the name is the same for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
