/*
 * Serves as a spreadsheet custom function that returns the text of a LantarioDiscrete call built
 * from a values list and a probabilities list. Each list is checked for emptiness first. A range
 * is then written through Utils.makeStringReference, and anything else must convert through
 * Utils.arg_to_str_array. The two parts are joined by Utils.list_delimiter, and any optional
 * trailing arguments are validated and rendered by CDistrExtendedParams. The first failing step
 * returns an error message string instead of the formula.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Builds a LantarioDiscrete(values, probabilities) formula, taking each list as a cell range
    /// or an inline array.
    /// </summary>
    public class LantarioDiscreteObject : ICustomFunction
    {
        /// <summary>
        /// Two required lists, so optional arguments begin at index 2. The field is static, public
        /// and writable, and shared by every instance.
        /// </summary>
        public static int BaseParametersCount = 2;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Registered name, distinct from the LantarioDiscrete text placed in the result.
        /// </summary>
        private string functionName = "LantarioDiscreteObject";

        public LantarioDiscreteObject()
        {
            // Two required list slots accept values or arrays, followed by three optional slots,
            // so two to five arguments are allowed. Empty inputs stay empty so the missing-list
            // checks can fire.
            functionParameters = [
                new ParameterInfo(ParameterType.Value | ParameterType.Array,
                    ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value | ParameterType.Array,
                    ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional)
                { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional)
                { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional)
                { ConvertEmptyValueToZero = false }
            ];
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Reference;

        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
            EvaluationContext context)
        {
            var distrMemberFunction = "LantarioDiscrete(";
            CDistrExtendedParams extendedParams = null;
            // The values list is checked first, so when both lists are blank the message names
            // values.
            if (parameters[0].IsEmpty)
                return "Error: values is missing";
            // A range goes through makeStringReference, which is not checked for failure; only the
            // inline-array path can reject the argument.
            if (parameters[0].IsRange)
            {
                Utils.makeStringReference(out var reference, parameters[0]);
                distrMemberFunction += reference;
            }
            else
            {
                var valuesStr = "";
                if (!Utils.arg_to_str_array(out valuesStr, parameters[0]))
                    return "Error: values must be a valid array";
                distrMemberFunction += valuesStr;
            }

            // The delimiter is written only after values has been accepted; after probabilities
            // none is added.
            distrMemberFunction += Utils.list_delimiter;
            if (parameters[1].IsEmpty)
                return "Error: probabilities is missing";
            if (parameters[1].IsRange)
            {
                Utils.makeStringReference(out var reference, parameters[1]);
                distrMemberFunction += reference;
            }
            else
            {
                var valuesStr = "";
                if (!Utils.arg_to_str_array(out valuesStr, parameters[1]))
                    return "Error: probabilities must be a valid array";
                distrMemberFunction += valuesStr;
            }

            // With exactly two arguments the result closes right after probabilities. A third
            // argument triggers the bounds check from index 2.
            if (parameters.Count > BaseParametersCount)
            {
                extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount,
                    true);
                // A failed bounds check returns its error text in place of the formula.
                if (!extendedParams.ReflectDistribBounds())
                    return extendedParams.Error;
                distrMemberFunction += extendedParams.MakeString();
            }

            distrMemberFunction += ")";
            return distrMemberFunction;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
