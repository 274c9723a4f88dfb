/*
 * Registers a spreadsheet function that returns a LantarioGeometric expression as text built from
 * one argument, p. Evaluate converts p to a double and formats it through Utils. If more arguments
 * were supplied, CDistrExtendedParams validates them and adds bounds text before the closing
 * bracket.
 */
using System.Collections.Generic;
using DevExpress.Export.Xl;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

//* class LantarioGeometricObject
//*****************************
public class LantarioGeometricObject : ICustomFunction
{
    /// <summary>
    /// Built in the constructor and returned unchanged by IFunction.Parameters.
    /// </summary>
    readonly ParameterInfo[] functionParameters;
    string functionName = "LantarioGeometricObject";
    public LantarioGeometricObject()
    {
        // Four slots: only the first is Required, matching BaseParametersCount of 1. The three
        // Optional slots are read through CDistrExtendedParams.
        functionParameters =
        [
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            {
                // Blank cells are passed as empty values, not 0, so coerce_to_double decides what
                // they mean.
                ConvertEmptyValueToZero = false
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            }, 
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            }
        ];
    }
    /// <summary>
    /// Only p is formatted directly. For example, with p and one more argument, Count 2 &gt; 1, so
    /// index 1 goes to CDistrExtendedParams.
    /// </summary>
    public static int BaseParametersCount = 1;
    public static int PARAM_VIEW_PRECISION = 15;
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    #region ICustomFunction Members
    public string Name
    {
        get { return functionName; }
    }
    #endregion
    #region IFunction Members

    ParameterInfo[] IFunction.Parameters
    {
        get { return functionParameters; }
    }

    ParameterType IFunction.ReturnType
    {
        get { return ParameterType.Value; }
    }

    /// <summary>
    /// Non-volatile, so the cell is recomputed only when its inputs change.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    /// <summary>
    /// Yields text such as LantarioGeometric(0.25) when only p is given. A non-numeric p returns an
    /// error message instead.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        string s = "LantarioGeometric(";
        string temp = "";
        
        //1st param is p
        double p = 0.0;
        if (!Utils.coerce_to_double(parameters[0], ref p))
            return "Error: p is not valid";
        // The formatted p is written into temp by ref at PARAM_VIEW_PRECISION; no delimiter
        // follows it.
        Utils.dbl_to_str_no_lastzeros(ref temp, p, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;

#pragma warning disable 472
        if (parameters.Count > BaseParametersCount)
        {
            var dext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
            // ReflectDistribBounds must succeed before MakeString; on failure Error is returned
            // instead of the built text.
            if (!dext_params.ReflectDistribBounds())
                return dext_params.Error;
            s += dext_params.MakeString();
        }
#pragma warning restore 472

        s += ")";
        return s;
    }

    /// <summary>
    /// The culture is ignored, so every locale sees the same registered name; it differs from the
    /// LantarioGeometric prefix in the result text.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
    #endregion
}
