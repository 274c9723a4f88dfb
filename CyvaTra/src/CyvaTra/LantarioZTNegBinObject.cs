/*
 * Renders a LantarioZTNegBin call as text from two spreadsheet arguments, s and p, with optional
 * extras after them. Evaluate coerces and formats s, adds Utils.list_delimiter, then coerces and
 * formats p. It then relies on CDistrExtendedParams to validate and append the extras before the
 * closing parenthesis. Each failure returns its message in place of the call text.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{

    /// <summary>
    /// Spreadsheet function for the LantarioZTNegBin call text; two required numbers s and p, then up
    /// to three optional ones.
    /// </summary>
    public class LantarioZTNegBinObject : ICustomFunction
    {
        /// <summary>
        /// Five slots: two with ParameterAttributes.None for s and p, and three with NoValue for
        /// the extras.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTNegBinObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Public and static, and equal to the number of None slots in functionParameters. Changing
        /// one without the other would shift the argument at which CDistrExtendedParams starts.
        /// </summary>
        public static int BaseParametersCount = 2;

        /// <summary>
        /// Precision handed to dbl_to_str_no_lastzeros for s and p.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioZTNegBinObject()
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
            temp_str = "LantarioZTNegBin(";
            string arg_str = "";
            CDistrExtendedParams dist_params = null;

            double s = 0;
            // s is checked first, so when both s and p are invalid only the message for s is
            // returned.
            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, s, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;
            temp_str += Utils.list_delimiter;


            double p = 0;
            if (!Utils.coerce_to_double(parameters[1], ref p))
                return "Error: p is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, p, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;
            

            // Extra settings are read from index 2 onward only when more than two arguments were
            // passed; otherwise the text is "LantarioZTNegBin(s,p)".
            if (parameters.Count > BaseParametersCount)
            {
                dist_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // If the extras are out of bounds, their Error text is returned instead, and the
                // text for s and p is dropped.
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
        /// The culture does not change the name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
