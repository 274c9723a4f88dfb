/*
 * Implements a spreadsheet custom function whose result is a text description of a normal
 * distribution built from mu and sigma. Evaluate validates the argument count, converts each
 * numeric argument to text at PARAM_VIEW_PRECISION and joins them with list_delimiter. When more
 * arguments are given, CDistrExtendedParams appends shift or truncation text. Errors come back as
 * message strings, so the cell shows text either way.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace ModelRiskModelSimulEngine
{
    /// <summary>
    /// Builds a text description such as "LantarioNormal(mu&lt;delimiter&gt;sigma...)" from its
    /// arguments; nothing is computed here.
    /// </summary>
    public class LantarioNormalObject : ICustomFunction
    {
        #region Public members -----------
        //constructor
        public LantarioNormalObject()
        {
            // Slots 0 and 1 are required, slots 2 and 3 optional, and none of them converts an
            // empty cell to zero.
            functionParameters = new ParameterInfo[4] {
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //parameter 0
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //parameter 1
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //parameter 2
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } //parameter 3
            };
        }

        public static int BaseParametersCount = 2;
        public static int PARAM_VIEW_PRECISION = 15;

#endregion
        #region ICustomFunction implementation -----------
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // With BaseParametersCount at 2, the check admits 2 to 5 arguments. Changing that
            // static shifts both this range and the value handed to CDistrExtendedParams.
            if ((parameters.Count < LantarioNormalObject.BaseParametersCount) || (parameters.Count > (LantarioNormalObject.BaseParametersCount + 3)))
                return "Error: invalid number of parameters";
            string param_string = "LantarioNormal(";
            string str = "";

            CDistrExtendedParams distrExtendedParams = null;

            double d = 0.0;
            // A mu or sigma that coerce_to_double rejects stops evaluation with its own message,
            // before any later argument is looked at.
            if (!CyvaTra.Utils.coerce_to_double(parameters[0], ref d))
                return "Error: Mu is not valid";
            CyvaTra.Utils.dbl_to_str_no_lastzeros(ref str, d, PARAM_VIEW_PRECISION);
            str.Trim();
            param_string += str;

            param_string += CyvaTra.Utils.list_delimiter;

            if (!CyvaTra.Utils.coerce_to_double(parameters[1], ref d))
                return "Error: Sigma is not valid";
            CyvaTra.Utils.dbl_to_str_no_lastzeros(ref str, d, PARAM_VIEW_PRECISION);
            str.Trim();
            param_string += str;

            // Runs only when a third argument exists, and a failing ReflectDistribBounds returns
            // its Error text in place of the description. For mu 0 and sigma 1 with no extras, the
            // result is "LantarioNormal(", the two numbers as dbl_to_str_no_lastzeros formats them
            // separated by list_delimiter, and ")".
            if (parameters.Count > BaseParametersCount)  //with shift or truncation
            {
                distrExtendedParams = new CDistrExtendedParams(parameters, LantarioNormalObject.BaseParametersCount, true);
                if (!distrExtendedParams.ReflectDistribBounds())
                {
                    return distrExtendedParams.Error;
                }

                param_string += distrExtendedParams.MakeString();
            }

            param_string += ")";
            return param_string;


        }
        #endregion
        #region Fields -----------
        private const string functionName = "_xll.LantarioNormalObject";

        //last error handler
        private static Byte[] error_buffer = new byte[160];

        //information for Devexpress with parameter count and allowance of cells as args
        readonly ParameterInfo[] functionParameters;

        #endregion
    }
}
