/*
 * Implements a spreadsheet custom function that returns text naming a lognormal distribution and
 * its two arguments, not a computed number. Evaluate checks the argument count and turns mu and
 * sigma into text. It passes any further arguments to CDistrExtendedParams and appends its
 * MakeString output before the closing bracket. Every failure comes back as an error message
 * string in the cell rather than a spreadsheet error value.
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
    /// Builds a "LantarioLognormal(mu&lt;delimiter&gt;sigma...)" description string, with optional
    /// shift or truncation appended.
    /// </summary>
    public class LantarioLognormalObject : ICustomFunction
    {
        #region Public members -----------
        //constructor
        public LantarioLognormalObject() {
            // Two required and two optional value slots. ConvertEmptyValueToZero is false, so
            // empty cells arrive as empty values rather than 0.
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
            // Accepts from BaseParametersCount to BaseParametersCount + 3 arguments, so 2 to 5
            // here. The count also decides below whether extended parameters are read.
            if ((parameters.Count < LantarioLognormalObject.BaseParametersCount) || (parameters.Count > (LantarioLognormalObject.BaseParametersCount + 3)))
                return "Error: invalid number of parameters";

            string param_string = "LantarioLognormal(";
            string str = "";

            CDistrExtendedParams distrExtendedParams = null;

            double d = 0.0;
            // The same d and str are reused for mu and then sigma, so each value is appended to
            // param_string before it is overwritten.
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

            // Any argument after sigma means shift or truncation. CDistrExtendedParams is built
            // from the full argument list and BaseParametersCount. If ReflectDistribBounds fails,
            // its Error text is returned and nothing is appended. With exactly two arguments the
            // result is "LantarioLognormal(", the mu text, list_delimiter, the sigma text and ")".
            if (parameters.Count > BaseParametersCount)  //with shift or truncation
            {
                distrExtendedParams = new CDistrExtendedParams(parameters, LantarioLognormalObject.BaseParametersCount, true);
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
        private const string functionName = "_xll.LantarioLognormalObject";

        //last error handler
        private static Byte[] error_buffer = new byte[160];

        //information for Devexpress with parameter count and allowance of cells as args
        readonly ParameterInfo[] functionParameters;

        #endregion
    }
}
