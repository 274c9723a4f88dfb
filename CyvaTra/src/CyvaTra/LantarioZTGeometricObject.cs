/*
 * Turns one spreadsheet argument p, plus any extras, into the text of a LantarioZTGeometric call.
 * Evaluate coerces p to double and formats it with PARAM_VIEW_PRECISION. CDistrExtendedParams then
 * validates and renders the arguments from index 1 onward before the parenthesis is closed. Any
 * failure yields an error string instead.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{

    /// <summary>
    /// Spreadsheet function for the LantarioZTGeometric call text; one required number p, then up to
    /// three optional ones.
    /// </summary>
    public class LantarioZTGeometricObject : ICustomFunction
    {
        /// <summary>
        /// Four slots: p uses ParameterAttributes.None and the three extras use NoValue, and none
        /// of them converts an empty cell to zero.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTGeometricObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Shared by all instances. It sets both how many base arguments are read here and the
        /// start index given to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 1;

        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioZTGeometricObject()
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
            temp_str = "LantarioZTGeometric(";
            string arg_str = "";
            CDistrExtendedParams dist_params = null;

            double p = 0;
            // If p cannot be coerced, its message is returned and the extras are never examined.
            if (!Utils.coerce_to_double(parameters[0], ref p))
                return "Error: p is not valid";
            Utils.dbl_to_str_no_lastzeros(ref arg_str, p, PARAM_VIEW_PRECISION);
            arg_str.Trim();
            temp_str += arg_str;

            // With only p given, the result is just "LantarioZTGeometric(p)"; extra settings start at
            // index 1.
            if (parameters.Count > BaseParametersCount)
            {
                dist_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A failed bounds check returns the Error text of the extras in place of the whole
                // call text.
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
        /// The culture is ignored, so the name matches Name for every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
