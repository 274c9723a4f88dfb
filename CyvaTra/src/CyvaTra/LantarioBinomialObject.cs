/*
 * Exposes a spreadsheet custom function whose cell value is text describing a binomial
 * distribution call, not a computed number. Evaluate coerces the two required arguments, n and p,
 * to doubles. It formats each one, joins them with Utils.list_delimiter and wraps them in
 * LantarioBinomial( and ). Any further arguments go to CDistrExtendedParams, which checks the
 * truncation bounds and supplies their text. A failed coercion or bounds check returns an Error:
 * string in place of the text built so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
namespace CyvaTra
{
    public class LantarioBinomialObject : ICustomFunction {
        private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Split point between the arguments read directly as distribution parameters and those
        /// passed to CDistrExtendedParams, so it must equal the number of Required entries in
        /// functionParameters.
        /// </summary>
        public static int BaseParametersCount=2;
        public static int PARAM_VIEW_PRECISION=15;
        readonly ParameterInfo[] functionParameters;
        string functionName="LantarioBinomialObject";
        public LantarioBinomialObject() {
            functionParameters = new[] { //9, n
               new ParameterInfo(ParameterType.Value,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               //10, p
    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               // 11  l
               new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               //  12  u
              new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               // 13 truncated
                  new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        #region IFunction Members

        /// <summary>
        /// The registered name keeps the Object suffix, while Evaluate writes LantarioBinomial
        /// without it.
        /// </summary>
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// With only n 10 and p 0.5 the result is LantarioBinomial( followed by the text of 10,
        /// Utils.list_delimiter, the text of 0.5 and ). parameters[0] and [1] are indexed without a
        /// count check, relying on both being declared Required.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            string tmp = "LantarioBinomial(";
            string strbuf = "";
            CDistrExtendedParams distr_ext_parms = null;
            double n = 0;
            if (Utils.coerce_to_double(parameters[0],ref n)==false)
                return "Error: n is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,n,PARAM_VIEW_PRECISION);
            strbuf.Trim();
            tmp += strbuf;

           tmp+= Utils.list_delimiter;
           double p = 0;
            if(Utils.coerce_to_double(parameters[1],ref p)==false)
                return "Error: p is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,p,PARAM_VIEW_PRECISION);
            strbuf.Trim();
            tmp += strbuf;

            // parameters.Count covers only supplied arguments, so a two-argument call skips this
            // branch and adds no truncation text.
            if (parameters.Count > BaseParametersCount)  {
                distr_ext_parms = new CDistrExtendedParams(parameters,BaseParametersCount, true);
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
