/*
 * Registers a spreadsheet function that returns a LantarioGamma expression as text, made from
 * alpha and beta. Evaluate converts both to doubles, formats them through Utils and joins them
 * with Utils.list_delimiter. When more than two arguments are supplied, CDistrExtendedParams
 * validates the rest and appends its text before the closing bracket. The IFunction properties
 * tell the spreadsheet the argument layout.
 */
using System.Collections.Generic;
using DevExpress.Export.Xl;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

//* class LantarioGammaObject
//*****************************
public class LantarioGammaObject : ICustomFunction
{
    /// <summary>
    /// Filled by the constructor and returned directly by IFunction.Parameters.
    /// </summary>
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Used by both Name and GetName, so the registered name comes from here.
    /// </summary>
    string functionName = "LantarioGammaObject";
    public LantarioGammaObject()
    {
        // Five slots: two Required, then three Optional. The two Required ones match
        // BaseParametersCount, the index where Evaluate begins passing arguments to
        // CDistrExtendedParams.
        functionParameters =
        [
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            {
                // Blank cells reach Evaluate as empty values instead of 0, so coerce_to_double
                // handles them.
                ConvertEmptyValueToZero = false
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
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
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            }
        ];
    }
    /// <summary>
    /// For example, three arguments give Count 3 &gt; 2, so only index 2 goes to
    /// CDistrExtendedParams. Static and writable, so all instances share it.
    /// </summary>
    public static int BaseParametersCount = 2;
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
    /// Recalculated only when inputs change, since the text depends on the arguments alone.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    /// <summary>
    /// Produces text such as LantarioGamma(2;0.5) when the delimiter is ";", with any bounds text
    /// inserted before the closing bracket. The first invalid argument returns its own error
    /// message.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        string s = "LantarioGamma(";
        string temp = "";
        
        //1st param is alpha
        double alpha = 0.0;
        // If alpha cannot be coerced, the call returns this message and beta is never checked.
        if (!Utils.coerce_to_double(parameters[0], ref alpha))
            return "Error: alpha is not valid";
        // temp receives the formatted text by ref at PARAM_VIEW_PRECISION and is reused for beta.
        Utils.dbl_to_str_no_lastzeros(ref temp, alpha, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
        s += Utils.list_delimiter;
        
        double beta = 0.0;
        if (!Utils.coerce_to_double(parameters[1], ref beta))
            return "Error: beta is not valid";
        Utils.dbl_to_str_no_lastzeros(ref temp, beta, PARAM_VIEW_PRECISION);
        temp.Trim();
        // No delimiter follows beta; any bounds text from MakeString is appended directly after
        // it.
        s += temp;

#pragma warning disable 472
        if (parameters.Count > BaseParametersCount)
        {
            var dext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
            // MakeString runs only after ReflectDistribBounds succeeds; otherwise Error is the
            // entire result.
            if (!dext_params.ReflectDistribBounds())
                return dext_params.Error;
            s += dext_params.MakeString();
        }
#pragma warning restore 472

        s += ")";
        return s;
    }

    /// <summary>
    /// Returns the registered name, not the LantarioGamma prefix used in the output text.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
    #endregion
}
