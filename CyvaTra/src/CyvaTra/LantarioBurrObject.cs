/*
 * Defines a spreadsheet function that produces text describing a Burr distribution call from four
 * required shape and scale arguments plus optional truncation arguments. Evaluate coerces the
 * arguments in index order 0 to 3 to doubles, formats each at PARAM_VIEW_PRECISION and separates
 * them with Utils.list_delimiter. Any arguments after the fourth are validated and rendered by
 * CDistrExtendedParams. The first argument that fails coercion, or a failed bounds check, makes
 * the result an Error: string instead of the built text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
namespace CyvaTra
{
    public class LantarioBurrObject : ICustomFunction {
        private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Four direct parameters, so a seven-argument call hands indexes 4 to 6 to
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount=4;
        public static int PARAM_VIEW_PRECISION=15;
        readonly ParameterInfo[] functionParameters;
        string functionName="LantarioBurrObject";
        public LantarioBurrObject() {
            functionParameters = new[] { //9, a
               new ParameterInfo(ParameterType.Value,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               //10, b
   new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               // 11 , c
    new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               // 12 , d
               new ParameterInfo(ParameterType.Value,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               // 13  l
               new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               //  14  u
              new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               // 15 truncated
                  new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        #region IFunction Members

        public string Name { get { return functionName; } }

        /// <summary>
        /// Four Required entries followed by three Optional ones, so the declared list allows four
        /// to seven arguments.
        /// </summary>
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// For arguments 1, 2, 3 and 4 alone the result is LantarioBurr( followed by the texts of
        /// 1, 2, 3 and 4, each pair separated by Utils.list_delimiter, and then ).
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            string tmp = "LantarioBurr(";
            string strbuf = "";
            CDistrExtendedParams distr_ext_parms = null;
           // The locals alpha, beta, gamma and delta hold the arguments that the error messages
           // call a, b, c and d.
           double alpha = 0;
            if (Utils.coerce_to_double(parameters[0],ref alpha)==false)
                return "Error: a is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf, alpha,PARAM_VIEW_PRECISION);
            strbuf.Trim();
           tmp+=strbuf;

           tmp+= Utils.list_delimiter;
           double beta = 0;
            if(Utils.coerce_to_double(parameters[1],ref beta)==false)
                return "Error: b is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,beta,PARAM_VIEW_PRECISION);
            strbuf.Trim();
            tmp += strbuf;

            tmp+= Utils.list_delimiter;
           double gamma = 0;
            if(Utils.coerce_to_double(parameters[2],ref gamma)==false)
                return "Error: c is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,gamma,PARAM_VIEW_PRECISION);
            strbuf.Trim();
            tmp += strbuf;

            tmp+= Utils.list_delimiter;
           double delta = 0;
            // A bad fourth argument is reported only after the first three have passed, because
            // checks stop at the first failure.
            if(Utils.coerce_to_double(parameters[3],ref delta)==false)
                return "Error: d is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,delta,PARAM_VIEW_PRECISION);
            strbuf.Trim();
            tmp += strbuf;

            // Five arguments pass only the lower bound to CDistrExtendedParams; the upper bound
            // and flag are then absent from the list.
            if (parameters.Count > BaseParametersCount)  {
                distr_ext_parms = new CDistrExtendedParams(parameters,BaseParametersCount, true);
                if(distr_ext_parms.ReflectDistribBounds()==false)
                    return distr_ext_parms.Error;
                tmp += distr_ext_parms.MakeString();
            }
            tmp += ")";
            return tmp;
        }
        /// <summary>
        /// Returns the same suffixed name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        #endregion
    }
}
