/*
 * Registers a spreadsheet function that returns text naming a Bradford distribution call with its
 * arguments, not a computed value. Evaluate reads theta, minimum and maximum in order, coercing
 * each to a double and formatting it at PARAM_VIEW_PRECISION. It separates the pieces with
 * Utils.list_delimiter. Arguments past the third go to CDistrExtendedParams, whose bounds check
 * must pass before its MakeString text is appended. A failure returns an Error: string naming the
 * bad argument, and that string replaces the partial text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioBradfordObject : ICustomFunction {
        private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three direct parameters, so with six arguments indexes 3 to 5 go to CDistrExtendedParams
        /// as the truncation bounds and flag.
        /// </summary>
        public static int BaseParametersCount=3;
        public static int PARAM_VIEW_PRECISION=15;
        readonly ParameterInfo[] functionParameters;
        string functionName="LantarioBradfordObject";
        public LantarioBradfordObject() {
            // ConvertEmptyValueToZero is false on every entry, so an empty cell reaches
            // coerce_to_double as an empty value rather than as 0.
            functionParameters = new[] {
                // theta
               new ParameterInfo(ParameterType.Value,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               // minimum
    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               // maximum
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               // truncation lower bound
               new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               // truncation upper bound
              new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               //truncated flag
                  new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        #region IFunction Members

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Not volatile, so the spreadsheet recalculates this text only when its arguments change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// For theta 2, minimum 0 and maximum 10 with no extras, the result is LantarioBradford(
        /// followed by the text of 2, a delimiter, the text of 0, a delimiter, the text of 10 and
        /// ).
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            string tmp = "LantarioBradford(";
            string strbuf = "";
            CDistrExtendedParams distr_ext_parms = null;
           double theta = 0;
            if (Utils.coerce_to_double(parameters[0],ref theta)==false)
                return "Error: theta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf, theta,PARAM_VIEW_PRECISION);
            strbuf.Trim();
           tmp+=strbuf;

           // A delimiter is added before the next argument is checked; if that check fails, the
           // error string becomes the whole result.
           tmp+= Utils.list_delimiter;
           double min = 0;
            if(Utils.coerce_to_double(parameters[1],ref min)==false)
                return "Error: minimum is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,min,PARAM_VIEW_PRECISION);
            strbuf.Trim();
            tmp += strbuf;

            tmp+= Utils.list_delimiter;
           double max = 0;
            if(Utils.coerce_to_double(parameters[2],ref max)==false)
                return "Error: maximum is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,max,PARAM_VIEW_PRECISION);
            strbuf.Trim();
            tmp += strbuf;

            if (parameters.Count > BaseParametersCount)  {
                distr_ext_parms = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // ReflectDistribBounds runs before MakeString, so rejected bounds add no
                // truncation text, and the returned Error comes from CDistrExtendedParams.
                if(distr_ext_parms.ReflectDistribBounds()==false)
                    return distr_ext_parms.Error;
                tmp += distr_ext_parms.MakeString();
            }
            tmp += ")";
            return tmp;
        }
        string IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        #endregion
    }
}
