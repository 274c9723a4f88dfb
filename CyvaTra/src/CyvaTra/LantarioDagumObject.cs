/*
 * Produces the text of a LantarioDagum call from three numeric arguments a, b and p, followed by
 * optional bound arguments. Each number is coerced to a double and formatted at this class's own
 * precision, then joined by Utils.list_delimiter. Trailing arguments go to CDistrExtendedParams,
 * which can reject them with its own message. The first invalid input returns an error string
 * naming it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

/// <summary>
/// Builds a LantarioDagum(a, b, p) formula, with optional bound arguments after the three numbers.
/// </summary>
public class LantarioDagumObject : ICustomFunction
{
    /// <summary>
    /// Three numeric arguments come first, so optional arguments are read from index 3.
    /// </summary>
    public static int BaseParametersCount = 3;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Precision for formatting a, b and p. This class reads its own field rather than
    /// Utils.PARAM_VIEW_PRECISION, so changing either one does not affect the other.
    /// </summary>
    public static int PARAM_VIEW_PRECISION = 15;
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioDagumObject";

    public LantarioDagumObject()
    {
        // Three required numeric slots are followed by three optional ones, allowing three to six
        // arguments. Empty values are not turned into zero.
        functionParameters = [
            new ParameterInfo(ParameterType.Reference,
                ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference,
                ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference,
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
        var distrMemberFunction = "LantarioDagum(";
        var parameter = "";
        CDistrExtendedParams extendedParams = null;
        double a = 0d;
        // Each failed coercion returns at once, so a bad a is reported even if b and p are also
        // bad.
        if (!Utils.coerce_to_double(parameters[0], ref a))
            return "Error: a is not valid";
        // The shared parameter string is rewritten by each formatting call before it is appended.
        Utils.dbl_to_str_no_lastzeros(ref parameter, a, PARAM_VIEW_PRECISION);
        parameter.Trim();
        distrMemberFunction += parameter;
        distrMemberFunction += Utils.list_delimiter;
        double b = 0d;
        if (!Utils.coerce_to_double(parameters[1], ref b))
            return "Error: b is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter, b, PARAM_VIEW_PRECISION);
        parameter.Trim();
        distrMemberFunction += parameter;
        distrMemberFunction += Utils.list_delimiter;
        double p = 0d;
        if (!Utils.coerce_to_double(parameters[2], ref p))
            return "Error: p is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter, p, PARAM_VIEW_PRECISION);
        parameter.Trim();
        // Unlike a and b, p gets no delimiter after it, because it is the last base argument.
        distrMemberFunction += parameter;
        if (parameters.Count > BaseParametersCount)
        {
            extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount,
                true);
            // Optional arguments that fail the bounds check replace the whole result with that
            // check's error.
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
