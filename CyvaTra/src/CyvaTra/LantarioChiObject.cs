/*
 * Exposes a spreadsheet function whose value is the text of a Chi distribution call with a single
 * parameter, nu, and optional truncation arguments. Evaluate coerces nu to a double, formats it at
 * PARAM_VIEW_PRECISION and, when more arguments exist, asks CDistrExtendedParams to validate them
 * and supply their text. An invalid nu or rejected bounds returns an Error: string instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
namespace CyvaTra
{
    public class LantarioChiObject : ICustomFunction {
        private static byte[] error_buffer=new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Only nu is read directly, so truncation arguments start at index 1.
        /// </summary>
        public static int BaseParametersCount=1;
        public static int PARAM_VIEW_PRECISION=15;
        readonly ParameterInfo[] functionParameters;
        string functionName="LantarioChiObject";
        public LantarioChiObject() {
            // One Required entry followed by three Optional ones, so the function accepts one to
            // four arguments.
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

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// No Utils.list_delimiter is appended after nu, so whatever separates nu from the
        /// truncation text is part of the MakeString result.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            string tmp = "LantarioChi(";
            string strbuf = "";
            CDistrExtendedParams distr_ext_parms = null;
            double nu = 0;
            if (Utils.coerce_to_double(parameters[0],ref nu)==false)
                return "Error: nu is not valid";
            Utils.dbl_to_str_no_lastzeros(ref strbuf,nu,PARAM_VIEW_PRECISION);
            strbuf.Trim();
           tmp+=strbuf;

            // When only nu is given the result is simply the function name with nu and a closing
            // parenthesis, for example nu 3 yields LantarioChi(3).
            if (parameters.Count > BaseParametersCount)  {
                distr_ext_parms = new CDistrExtendedParams(parameters,BaseParametersCount, true);
                // If the bounds check fails, the error from CDistrExtendedParams replaces the
                // whole result, including the nu text.
                if(distr_ext_parms.ReflectDistribBounds()==false)
                    return distr_ext_parms.Error;
                tmp += distr_ext_parms.MakeString();
            }
            tmp += ")";
            return tmp;
        }
        /// <summary>
        /// Returns the suffixed registered name regardless of culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        #endregion
    }
}
