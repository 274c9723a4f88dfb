/*
 * Returns the text of a LantarioErf call whose single argument h has been coerced to a double and
 * formatted at precision 15. Optional bound arguments after h are checked and rendered by
 * CDistrExtendedParams. A bad h or a failed bounds check returns an error string instead of the
 * formula.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

/// <summary>
/// Builds a LantarioErf(h) formula; h must coerce to a double.
/// </summary>
public class LantarioErfObject : ICustomFunction
{
    /// <summary>
    /// One required argument, so optional bound arguments are read from index 1.
    /// </summary>
    public static int BaseParametersCount = 1;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// This class keeps its own precision rather than reading Utils.PARAM_VIEW_PRECISION.
    /// </summary>
    public static int PARAM_VIEW_PRECISION = 15;
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioErfObject";

    public LantarioErfObject()
    {
        // A required h and three optional slots, allowing one to four arguments.
        // ConvertEmptyValueToZero is false, so a blank h is not passed through as zero.
        functionParameters = [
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
        var distrMemberFunction = "LantarioErf(";
        var parameter = "";
        CDistrExtendedParams extendedParams = null;
        double h = 0d;
        // If coercion fails, the call ends here and h is never formatted.
        if (!Utils.coerce_to_double(parameters[0], ref h))
            return "Error: h is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter, h, PARAM_VIEW_PRECISION);
        parameter.Trim();
        distrMemberFunction += parameter;
        // For example, LantarioErfObject(h, x) has two arguments, so x is read from index 1 and
        // its text follows h with no delimiter added here.
        if (parameters.Count > BaseParametersCount)
        {
            extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount,
                true);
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
