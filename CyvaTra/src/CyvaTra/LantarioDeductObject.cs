/*
 * Spreadsheet custom function that returns formula text instead of a number. It appends the
 * distribution, Deductible, MaxLimit, the Zeros flag and any extended parameters to
 * "LantarioDeduct(", separated by Utils.list_delimiter. A cell reference is written as reference
 * text, while a text distribution is first converted by Utils.ConvertDistribToObject. No native
 * code is called, and the function is non-volatile.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Builds the text of a LantarioDeduct call from its arguments without evaluating it, so the
    /// object can be reused elsewhere.
    /// </summary>
    public class LantarioDeductObject : ICustomFunction
    {
        #region Fields

        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioDeductObject";
        /// <summary>
        /// Extended parameters begin right after Zeros; unlike LantarioDeduct, there is no U
        /// argument.
        /// </summary>
        public static int BaseParametersCount = 4;
        #endregion Fields

        public LantarioDeductObject()
        {
            // Slot 0 accepts a reference so that a cell address can be written into the text;
            // slots 1 to 3 are Deductible, MaxLimit and Zeros, and slots 4 and 5 are extended
            // values.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Reference | ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Output looks like LantarioDeduct(dist, 100, 5000, 1); an omitted Deductible or MaxLimit
        /// leaves its slot empty, as in LantarioDeduct(dist,,,0).
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string result = "LantarioDeduct(";
            string part = "";
            CDistrExtendedParams extParams = null;

            // An empty first argument stops evaluation before any text is built.
            if (parameters[0].IsEmpty)
                return "Error: Distribution is missing";
            // A range argument is written as its reference, not its contents.
            if (parameters[0].IsRange)
            {
                Utils.makeStringReference(out part, parameters[0]);
            }
            else
            {
                // Non-range values other than text are rejected.
                if (!parameters[0].IsText)
                    return "Error: Distribution is not valid";
                part = parameters[0].TextValue;
                Utils.ConvertDistribToObject(ref part);
            }
            result += part;
            // The delimiter is always appended, so an omitted argument still keeps its position in
            // the argument list.
            result += Utils.list_delimiter;

            double deductible = 0d;
            part = "";
            if (parameters.Count > 1 && !Utils.param_is_missing(parameters[1]))
            {
                if (!Utils.coerce_to_double(parameters[1], ref deductible))
                    return "Error: Deductible must be a value";
                // Formats with up to 15 digits, dropping trailing zeros, so 100 is written as 100.
                Utils.dbl_to_str_no_lastzeros(ref part, deductible, 15);
                part.Trim();
            }
            result += part;
            result += Utils.list_delimiter;

            double maxLimit = 0d;
            part = "";
            if (parameters.Count > 2 && !Utils.param_is_missing(parameters[2]))
            {
                if (!Utils.coerce_to_double(parameters[2], ref maxLimit))
                    return "Error: MaxLimit must be a value";
                Utils.dbl_to_str_no_lastzeros(ref part, maxLimit, 15);
                part.Trim();
            }
            result += part;
            result += Utils.list_delimiter;

            bool zeros = false;
            part = "";
            // When Zeros is omitted, zeros stays false and "0" is written.
            if (parameters.Count > 3 && !Utils.GetDefaultArgBool(parameters[3], ref zeros))
                return "Error: Zeros must be a value";
            result += zeros ? "1" : "0";

            // Extended parameters start at index 4 because there is no U slot.
            if (parameters.Count > BaseParametersCount)
            {
                extParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extParams.ReflectDistribBounds())
                    return extParams.Error;
                // MakeString supplies the text of the extended arguments, which is added before
                // the closing parenthesis.
                result += extParams.MakeString();
            }
            result += ")";
            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
