/*
 * Turns a single list of values, plus optional bound arguments, into the text of a
 * LantarioDUniform call for a spreadsheet custom function. A range is written through
 * makeStringReference and an inline array through arg_to_str_array. Any arguments after the first
 * go to CDistrExtendedParams, whose bounds check may return an error instead. An empty or invalid
 * list also yields an error message string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

/// <summary>
/// Builds a LantarioDUniform(values) formula from a single list, with optional bound arguments.
/// </summary>
public class LantarioDUniformObject : ICustomFunction
{
    /// <summary>
    /// With one required argument, CDistrExtendedParams reads optional arguments from index 1
    /// onward.
    /// </summary>
    public static int BaseParametersCount = 1;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioDUniformObject";

    public LantarioDUniformObject()
    {
        // One required list and three optional slots, so one to four arguments are accepted.
        functionParameters = [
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
        var distrMemberFunction = "LantarioDUniform(";
        CDistrExtendedParams extendedParams = null;
        // Requires ConvertEmptyValueToZero to be false; otherwise a blank cell would not be seen
        // as empty here.
        if (parameters[0].IsEmpty)
            return "Error: values is missing";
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

        // For example, with two arguments the count of 2 exceeds 1, so the second argument goes
        // through the bounds check before its text is appended.
        if (parameters.Count > BaseParametersCount)
        {
            extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount,
                true);
            if (!extendedParams.ReflectDistribBounds())
                return extendedParams.Error;
            distrMemberFunction += extendedParams.MakeString();
        }

        // No delimiter sits between the list and the extended text; the parenthesis closes either
        // form.
        distrMemberFunction += ")";
        return distrMemberFunction;
    }

    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
