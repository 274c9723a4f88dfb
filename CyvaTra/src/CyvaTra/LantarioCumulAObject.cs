/*
 * Acts as a spreadsheet custom function that checks its arguments and returns the text of a
 * LantarioCumulA call built from them. Evaluate walks the arguments in order. It coerces min and
 * max to doubles and formats them with the Utils helpers. It writes the values and probabilities
 * lists through makeStringReference for a range, or through arg_to_str_array otherwise. It hands
 * any trailing optional arguments to CDistrExtendedParams. The first argument that fails stops the
 * build, and its error message is returned instead of the formula.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that validates min, max, values and probabilities and returns the text
    /// of a LantarioCumulA(...) formula, or an error message string when an argument is invalid.
    /// </summary>
    public class LantarioCumulAObject : ICustomFunction
    {
        /// <summary>
        /// Count of leading required arguments. Evaluate uses it both to detect optional arguments
        /// and as the index where CDistrExtendedParams starts reading. It is public, static and
        /// writable, so a change affects every instance.
        /// </summary>
        public static int BaseParametersCount = 4;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Registered name, returned by Name and GetName; it differs from the LantarioCumulA text
        /// that Evaluate emits.
        /// </summary>
        private string functionName = "LantarioCumulAObject";

        public LantarioCumulAObject()
        {
            // Four required slots (min, max, values, probabilities) are followed by three optional
            // ones, so a call takes four to seven arguments. ConvertEmptyValueToZero is off on
            // each, so blank inputs arrive as empty rather than zero and the IsEmpty checks can
            // report a missing list.
            functionParameters = [
                new ParameterInfo(ParameterType.Reference,
                    ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference,
                    ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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

        /// <summary>
        /// Declared as Reference, while Evaluate returns strings that convert implicitly to
        /// ParameterValue.
        /// </summary>
        ParameterType IFunction.ReturnType => ParameterType.Reference;

        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
            EvaluationContext context)
        {
            var distrMemberFunction = "LantarioCumulA(";
            var parameter = "";
            CDistrExtendedParams extendedParams = null;
            double min = 0d;
            // Each failure returns at once and discards the partial text, so errors surface in
            // argument order, min first.
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: min is not valid";
            // The ref string is overwritten with the formatted number, which lets the same
            // variable be reused for max.
            Utils.dbl_to_str_no_lastzeros(ref parameter, min, Utils.PARAM_VIEW_PRECISION);
            parameter.Trim();
            distrMemberFunction += parameter;
            distrMemberFunction += Utils.list_delimiter;
            double max = 0d;
            if (!Utils.coerce_to_double(parameters[1], ref max))
                return "Error: max is not valid";
            Utils.dbl_to_str_no_lastzeros(ref parameter, max, Utils.PARAM_VIEW_PRECISION);
            parameter.Trim();
            distrMemberFunction += parameter;
            distrMemberFunction += Utils.list_delimiter;
            if (parameters[2].IsEmpty)
                return "Error: values is missing";
            // A range and an inline array take different paths; only the array path can fail, with
            // its own message.
            if (parameters[2].IsRange)
            {
                Utils.makeStringReference(out var reference, parameters[2]);
                distrMemberFunction += reference;
            }
            else
            {
                var valuesStr = "";
                if (!Utils.arg_to_str_array(out valuesStr, parameters[2]))
                    return "Error: values must be a valid array";
                distrMemberFunction += valuesStr;
            }

            distrMemberFunction += Utils.list_delimiter;
            if (parameters[3].IsEmpty)
                return "Error: probabilities is missing";
            if (parameters[3].IsRange)
            {
                Utils.makeStringReference(out var reference, parameters[3]);
                distrMemberFunction += reference;
            }
            else
            {
                var valuesStr = "";
                if (!Utils.arg_to_str_array(out valuesStr, parameters[3]))
                    return "Error: probabilities must be a valid array";
                distrMemberFunction += valuesStr;
            }

            // Entered only when at least one optional argument was passed. No delimiter is added
            // before MakeString's text here.
            if (parameters.Count > BaseParametersCount)
            {
                extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount,
                    true);
                if (!extendedParams.ReflectDistribBounds())
                    return extendedParams.Error;
                distrMemberFunction += extendedParams.MakeString();
            }

            // With a comma delimiter, formatted numbers m and M, and list texts V and P, a call
            // with no optional arguments yields LantarioCumulA(m,M,V,P).
            distrMemberFunction += ")";
            return distrMemberFunction;
        }

        /// <summary>
        /// The same name is returned for every culture, so no localized name exists.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
