/*
 * Assembles the text of a LantarioDelaporte call from alpha, beta and lambda for a spreadsheet
 * custom function. Each value passes through Utils.coerce_to_double and then
 * dbl_to_str_no_lastzeros at a precision of 15 held in this class. The values are separated by
 * Utils.list_delimiter and closed with a parenthesis. When more than three arguments are given,
 * CDistrExtendedParams validates them and contributes its text, or its error message becomes the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

/// <summary>
/// Builds a LantarioDelaporte(alpha, beta, lambda) formula text; each number must coerce to double
/// or an error naming it is returned.
/// </summary>
public class LantarioDelaporteObject : ICustomFunction
{
    /// <summary>
    /// Marks where the three required numbers end. Optional arguments start at this index, and
    /// their presence is detected by a count above it.
    /// </summary>
    public static int BaseParametersCount = 3;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// This class's own formatting precision, used instead of the Utils value.
    /// </summary>
    public static int PARAM_VIEW_PRECISION = 15;
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioDelaporteObject";

    public LantarioDelaporteObject()
    {
        // Alpha, beta and lambda are required and three optional slots follow.
        // ConvertEmptyValueToZero is false, so a blank cell is not passed through as zero.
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
        var distrMemberFunction = "LantarioDelaporte(";
        var parameter = "";
        CDistrExtendedParams extendedParams = null;
        double alpha = 0d;
        // Validation runs alpha, then beta, then lambda. The first failure returns its message and
        // the text built so far is dropped.
        if (!Utils.coerce_to_double(parameters[0], ref alpha))
            return "Error: alpha is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter, alpha, PARAM_VIEW_PRECISION);
        parameter.Trim();
        distrMemberFunction += parameter;
        distrMemberFunction += Utils.list_delimiter;
        double beta = 0d;
        if (!Utils.coerce_to_double(parameters[1], ref beta))
            return "Error: beta is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter, beta, PARAM_VIEW_PRECISION);
        parameter.Trim();
        distrMemberFunction += parameter;
        // Two delimiters are written in total, after alpha and after beta; lambda ends the base
        // list.
        distrMemberFunction += Utils.list_delimiter;
        double lambda = 0d;
        if (!Utils.coerce_to_double(parameters[2], ref lambda))
            return "Error: lambda is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter, lambda, PARAM_VIEW_PRECISION);
        parameter.Trim();
        distrMemberFunction += parameter;
        // For example, four arguments give a count of 4, above 3, so the fourth goes to
        // CDistrExtendedParams from index 3.
        if (parameters.Count > BaseParametersCount)
        {
            extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount,
                true);
            if (!extendedParams.ReflectDistribBounds())
                return extendedParams.Error;
            distrMemberFunction += extendedParams.MakeString();
        }

        // Reached only when every check passed; the string converts implicitly to the returned
        // ParameterValue.
        distrMemberFunction += ")";
        return distrMemberFunction;
    }

    /// <summary>
    /// The name is the same for every culture.
    /// </summary>
    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
