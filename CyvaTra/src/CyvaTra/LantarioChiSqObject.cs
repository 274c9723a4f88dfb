/*
 * Provides a spreadsheet function returning text of the form LantarioChiSq(nu followed by any
 * truncation text), where nu is the degrees of freedom. Evaluate coerces and formats nu, then
 * hands any remaining arguments to CDistrExtendedParams. That class must accept the bounds through
 * ReflectDistribBounds before its MakeString output is added. Failures return an Error: message
 * rather than a number or the partial text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
namespace CyvaTra
{
    public class LantarioChiSqObject : ICustomFunction {
        private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// One direct parameter, so with four arguments indexes 1 to 3 are treated as truncation
        /// lower bound, upper bound and flag.
        /// </summary>
        public static int BaseParametersCount=1;
        public static int PARAM_VIEW_PRECISION=15;
        readonly ParameterInfo[] functionParameters;
        string functionName="LantarioChiSqObject";
        public LantarioChiSqObject() {
            functionParameters = new[] {
                // nu
               new ParameterInfo(ParameterType.Value,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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

        /// <summary>
        /// The declared list allows one to four arguments, with only nu required.
        /// </summary>
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// The formula name LantarioChiSq differs from the registered name LantarioChiSqObject
        /// returned by Name and GetName.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            string tmp = "LantarioChiSq(";
            string strbuf = "";
            CDistrExtendedParams distr_ext_parms = null;
            double nu = 0;
            // A nu that cannot be coerced, such as text or an empty cell, stops evaluation with
            // this message.
            if (Utils.coerce_to_double(parameters[0],ref nu)==false)
                return "Error: nu is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,nu,PARAM_VIEW_PRECISION);
            strbuf.Trim();
           tmp+=strbuf;

            // For nu 4 alone the result is LantarioChiSq( followed by the text of 4 and ); adding
            // a lower bound sends index 1 onward to CDistrExtendedParams.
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
        /// Returns the same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        #endregion
    }
}
