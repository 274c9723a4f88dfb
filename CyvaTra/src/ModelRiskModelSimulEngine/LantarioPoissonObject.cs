/*
 * Implements a spreadsheet custom function that returns text describing a Poisson distribution
 * from a single lambda argument, not a computed value. Evaluate converts lambda to text. When more
 * arguments follow, it appends the string CDistrExtendedParams builds for shift or truncation
 * before closing the bracket. Any invalid input yields an error message string instead.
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
    /// Builds a "LantarioPoisson(lambda...)" description string, with optional shift or truncation
    /// appended.
    /// </summary>
    public class LantarioPoissonObject : ICustomFunction
    {
        #region Public members -----------
        //constructor
        public LantarioPoissonObject() {
            // One required slot for lambda and two optional ones, each keeping empty cells as
            // empty rather than zero.
            functionParameters = new ParameterInfo[3] {
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //parameter 0
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //parameter 1
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } //parameter 2
            };
        }

        public static int BaseParametersCount = 1;
        public static int PARAM_VIEW_PRECISION = 15;

#endregion

        #region ICustomFunction implementation -----------
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Not volatile, so the engine need not re-run it on each recalculation unless its inputs
        /// change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // With BaseParametersCount at 1 this allows 1 to 4 arguments, and the same static
            // decides when extended parameters are read.
            if ((parameters.Count < LantarioPoissonObject.BaseParametersCount) || (parameters.Count > (LantarioPoissonObject.BaseParametersCount + 3)))
                return "Error: invalid number of parameters";

            string param_string = "LantarioPoisson(";
            string str = "";

            CDistrExtendedParams distrExtendedParams = null;

            double d = 0.0;
            // No list_delimiter is written after lambda here, so whatever MakeString returns
            // follows the lambda text directly.
            if (!CyvaTra.Utils.coerce_to_double(parameters[0], ref d))
                return "Error: Lambda is not valid";
            CyvaTra.Utils.dbl_to_str_no_lastzeros(ref str, d, PARAM_VIEW_PRECISION);
            str.Trim();
            param_string += str;

            // A second argument or more triggers the extended parameters, and if
            // ReflectDistribBounds reports failure its Error text replaces the whole result. With
            // only lambda given, the output is "LantarioPoisson(", the formatted lambda and ")".
            if (parameters.Count > BaseParametersCount)  //with shift or truncation
            {
                distrExtendedParams = new CDistrExtendedParams(parameters, LantarioPoissonObject.BaseParametersCount, true);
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
        private const string functionName = "_xll.LantarioPoissonObject";

        //last error handler
        private static Byte[] error_buffer = new byte[160];

        //information for Devexpress with parameter count and allowance of cells as args
        readonly ParameterInfo[] functionParameters;

        #endregion
    }
}
