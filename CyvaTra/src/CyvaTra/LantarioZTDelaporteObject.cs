/*
 * Builds the display text of a LantarioZTDelaporte call from three spreadsheet arguments, alpha,
 * beta and lambda, plus any trailing extras. Evaluate coerces each base argument to double in
 * order, formats it with PARAM_VIEW_PRECISION and joins the three with Utils.list_delimiter.
 * Arguments past the third go to CDistrExtendedParams, whose bounds check must pass before its
 * MakeString text is appended and the parenthesis is closed. Each failure returns an error string
 * in place of the call text.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{

    /// <summary>
    /// Spreadsheet function that checks its three numeric inputs and returns the LantarioZTDelaporte
    /// call text, not a number, despite the declared return type.
    /// </summary>
    public class LantarioZTDelaporteObject : ICustomFunction
    {
        /// <summary>
        /// Six slots: the first three use ParameterAttributes.None and the last three use NoValue.
        /// ConvertEmptyValueToZero is false on all of them, so an empty cell is not turned into
        /// zero.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTDelaporteObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index where the base arguments end and CDistrExtendedParams starts. It is public and
        /// static, so changing it moves that split for every instance.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Precision passed to Utils.dbl_to_str_no_lastzeros for each base argument.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;  

        public LantarioZTDelaporteObject()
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
        /// <summary>
        /// Not volatile, so the spreadsheet recomputes the text only when an input changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        #region IFunction Members - where calcing occurs
        ParameterValue IFunction.Evaluate(System.Collections.Generic.IList<ParameterValue> parameters, EvaluationContext context)
        {
            string temp_str;
            temp_str = "LantarioZTDelaporte(";
            string arg_str = "";
            CDistrExtendedParams dist_params = null;

            double alpha = 0;
            // Arguments are checked in order. The first one that fails coerce_to_double ends the
            // call with its own message, and later arguments are not read.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, alpha, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;
            // No delimiter follows lambda; any MakeString text is appended directly after it.
            temp_str += Utils.list_delimiter;


            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, beta, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;
            temp_str += Utils.list_delimiter;


            double lambda = 0;
            if (!Utils.coerce_to_double(parameters[2], ref lambda))
                return "Error: lambda is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, lambda , PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;


            if (parameters.Count > BaseParametersCount)
            {
                dist_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // If the extras fail ReflectDistribBounds, their Error text replaces the whole
                // result, so no partial call text is returned.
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
        /// The culture is ignored, so every locale sees the same name as Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
