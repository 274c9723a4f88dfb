/*
 * Builds the text of a LantarioCumulD call as the result of a spreadsheet custom function, after
 * checking each argument in turn. Min and max must coerce to doubles and are formatted at
 * Utils.PARAM_VIEW_PRECISION. The two lists must be non-empty, and each is written either as a
 * range through makeStringReference or as an inline array through arg_to_str_array. Optional
 * trailing arguments are validated and rendered by CDistrExtendedParams, and any failure returns a
 * message string in place of the formula.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

/// <summary>
/// Builds a LantarioCumulD(...) formula from min, max, values and probabilities; the argument rules
/// match the CumulA function.
/// </summary>
public class LantarioCumulDObject : ICustomFunction
{
    /// <summary>
    /// Used both as the threshold for optional arguments and as their start index in
    /// CDistrExtendedParams; it is shared by all instances.
    /// </summary>
    public static int BaseParametersCount = 4;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Name the spreadsheet knows the function by; the emitted formula uses LantarioCumulD instead.
    /// </summary>
    private string functionName = "LantarioCumulDObject";

    public LantarioCumulDObject()
    {
        // Required min, max, values and probabilities, then three optional slots. Keeping
        // ConvertEmptyValueToZero false means a blank list is seen as empty and rejected with a
        // missing-argument error rather than read as zero.
        functionParameters = [
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required)
            { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required)
            { ConvertEmptyValueToZero = false },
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
        var distrMemberFunction = "LantarioCumulD(";
        var parameter = "";
        CDistrExtendedParams extendedParams = null;
        double min = 0d;
        // A false result ends evaluation with this message. Later arguments are not checked, so
        // only the first bad argument is reported.
        if (!Utils.coerce_to_double(parameters[0], ref min))
            return "Error: min is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter, min, Utils.PARAM_VIEW_PRECISION);
        parameter.Trim();
        distrMemberFunction += parameter;
        // Utils.list_delimiter separates the base arguments. After probabilities no delimiter is
        // added, so the optional text or the closing parenthesis follows directly.
        distrMemberFunction += Utils.list_delimiter;
        double max = 0d;
        if (!Utils.coerce_to_double(parameters[1], ref max))
            return "Error: max is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter, max, Utils.PARAM_VIEW_PRECISION);
        parameter.Trim();
        distrMemberFunction += parameter;
        distrMemberFunction += Utils.list_delimiter;
        // Emptiness is tested before the range check, so a blank cell gives the missing message,
        // not an array error.
        if (parameters[2].IsEmpty)
            return "Error: values is missing";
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

        // With exactly four arguments this block is skipped and the result ends right after
        // probabilities.
        if (parameters.Count > BaseParametersCount)
        {
            extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount,
                true);
            // The bounds error text from CDistrExtendedParams replaces the whole formula.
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
