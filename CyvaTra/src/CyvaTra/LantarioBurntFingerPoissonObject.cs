/*
 * Provides a spreadsheet function whose value is text of the form
 * LantarioBurntFingerPoisson(lambda1, lambda2 and optional truncation text), not a numeric result.
 * Evaluate coerces lambda1 and then lambda2 to doubles, formats each and joins them with
 * Utils.list_delimiter. When more than two arguments are supplied, CDistrExtendedParams validates
 * them and contributes the rest of the text. Any failed step returns an Error: message as the cell
 * value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
namespace CyvaTra
{
    public class LantarioBurntFingerPoissonObject : ICustomFunction {
        private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two direct parameters, lambda1 and lambda2, so the truncation lower bound, upper bound
        /// and flag start at index 2.
        /// </summary>
        public static int BaseParametersCount=2;
        public static int PARAM_VIEW_PRECISION=15;
        readonly ParameterInfo[] functionParameters;
        string functionName="LantarioBurntFingerPoissonObject";
        public LantarioBurntFingerPoissonObject() {
            functionParameters = new[] {
                // lambda1
               new ParameterInfo(ParameterType.Value,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
               // lambda2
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
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// With lambda1 1.5 and lambda2 3 only, the result is LantarioBurntFingerPoisson( followed
        /// by the text of 1.5, Utils.list_delimiter, the text of 3 and ).
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            string tmp = "LantarioBurntFingerPoisson(";
            string strbuf = "";
            CDistrExtendedParams distr_ext_parms = null;
           double lambda1 = 0;
            // A non-numeric lambda1 ends evaluation here, before lambda2 is looked at.
            if (Utils.coerce_to_double(parameters[0],ref lambda1)==false)
                return "Error: Lambda1 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf, lambda1,PARAM_VIEW_PRECISION);
            strbuf.Trim();
           tmp+=strbuf;

           tmp+= Utils.list_delimiter;
           double lambda2 = 0;
            if(Utils.coerce_to_double(parameters[1],ref lambda2)==false)
                return "Error:  Lambda2 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,lambda2,PARAM_VIEW_PRECISION);
            strbuf.Trim();
            tmp += strbuf;

            // A three-argument call passes only the lower bound on. CDistrExtendedParams receives
            // the full argument list with start index 2, not a shortened list.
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
        /// The culture argument is ignored, so every locale sees the same function name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        #endregion
    }
}
