/*
 * Implements a spreadsheet function that returns the text of a Cauchy distribution call built from
 * its arguments rather than evaluating the distribution. Evaluate turns arguments a and b into
 * doubles, formats them and places Utils.list_delimiter between them. If more arguments were
 * supplied, CDistrExtendedParams checks them and appends its MakeString text before the closing
 * parenthesis. Coercion and bounds failures return an Error: string as the cell value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
namespace CyvaTra
{
    public class LantarioCauchyObject : ICustomFunction {
        private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two direct parameters, a and b, so optional arguments start at index 2.
        /// </summary>
        public static int BaseParametersCount=2;
        public static int PARAM_VIEW_PRECISION=15;
        readonly ParameterInfo[] functionParameters;
        string functionName="LantarioCauchyObject";
        public LantarioCauchyObject() {
            functionParameters = new[] {  //9, a
               new ParameterInfo(ParameterType.Value,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               // 10, b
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

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// For a 0 and b 1 with nothing else, the result is LantarioCauchy( followed by the text of
        /// 0, Utils.list_delimiter, the text of 1 and ).
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            string tmp = "LantarioCauchy(";
            string strbuf = "";
            CDistrExtendedParams distr_ext_parms = null;
           double a = 0;
            if (Utils.coerce_to_double(parameters[0],ref a)==false)
                return "Error: a is not valid";
            // strbuf is reused for every argument; it is passed by ref, and its content after the
            // call is what gets appended.
            Utils.dbl_to_str_no_lastzeros(ref strbuf, a,PARAM_VIEW_PRECISION);
            strbuf.Trim();
           tmp+=strbuf;

           tmp+= Utils.list_delimiter;
           double b = 0;
            if(Utils.coerce_to_double(parameters[1],ref b)==false)
                return "Error: b is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,b,PARAM_VIEW_PRECISION);
            strbuf.Trim();
            tmp += strbuf;

            // Only supplied arguments count, so the truncation path runs only when at least one of
            // l, u or the flag is present.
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
