/*
 * Provides a spreadsheet function that returns a LantarioGammaAlt expression as text, built from
 * three value and probability pairs. Evaluate reads the six required arguments in order,
 * alternating value and probability, converts each to a double and formats it through Utils. The
 * pieces are joined with Utils.list_delimiter. Any arguments past the sixth go to
 * CDistrExtendedParams, which checks them and adds their text before the closing bracket. The
 * IFunction properties describe the argument slots and the single value returned.
 */
using System.Collections.Generic;
using DevExpress.Export.Xl;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;

namespace CyvaTra;

//* class LantarioGammaAltObject
//*****************************
public class LantarioGammaAltObject : ICustomFunction
{
    /// <summary>
    /// Created in the constructor and returned as is by IFunction.Parameters.
    /// </summary>
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Name and GetName both report this string as the function's registered name.
    /// </summary>
    string functionName = "LantarioGammaAltObject";
    public LantarioGammaAltObject()
    {
        // Nine slots: six Required, then three Optional. The Required count must equal
        // BaseParametersCount, since Evaluate hands arguments from that index onward to
        // CDistrExtendedParams.
        functionParameters =
        [
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            {
                // ConvertEmptyValueToZero is false on every slot, so a blank cell arrives as empty
                // rather than 0 and coerce_to_double can reject it.
                ConvertEmptyValueToZero = false
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            {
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
    /// Number of arguments formatted directly, and the index where extended parameters begin. Eight
    /// arguments, for example, give Count 8 &gt; 6, so indexes 6 and 7 go to CDistrExtendedParams.
    /// The field is static, so a change affects every instance.
    /// </summary>
    public static int BaseParametersCount = 6;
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
    /// Not volatile; the cell is recomputed only when an input changes.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    /// <summary>
    /// Builds text such as LantarioGammaAlt(1;0.1;2;0.5;3;0.9) when the delimiter is ";". Each
    /// argument is checked in order, and the first invalid one returns its error message at once,
    /// so no partial expression is ever returned.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        string s = "LantarioGammaAlt(";
        string temp = "";
        
        //1st param is value
        double value = 0.0;
        // The message here names value1 although the local is value; it is returned as the cell
        // text, and nothing after it is read.
        if (!Utils.coerce_to_double(parameters[0], ref value))
            return "Error: value1 is not valid";
        // temp is reused for each of the six arguments; dbl_to_str_no_lastzeros overwrites it by
        // ref at PARAM_VIEW_PRECISION.
        Utils.dbl_to_str_no_lastzeros(ref temp, value, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
        s += Utils.list_delimiter;
        
        double probability1 = 0.0;
        // Probabilities are only coerced to double here; no range check is made on them.
        if (!Utils.coerce_to_double(parameters[1], ref probability1))
            return "Error: probability1 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref temp, probability1, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
        s += Utils.list_delimiter;
        
        double value2 = 0.0;
        if (!Utils.coerce_to_double(parameters[2], ref value2))
            return "Error: value2 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref temp, value2, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
        s += Utils.list_delimiter;
        
        double probability2 = 0.0;
        if (!Utils.coerce_to_double(parameters[3], ref probability2))
            return "Error: probability2 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref temp, probability2, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
        // The delimiter follows each argument except the sixth, keeping the pairs in value,
        // probability order.
        s += Utils.list_delimiter;
        
        double value3 = 0.0;
        if (!Utils.coerce_to_double(parameters[4], ref value3))
            return "Error: value3 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref temp, value3, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
        s += Utils.list_delimiter;
        
        double probability3 = 0.0;
        if (!Utils.coerce_to_double(parameters[5], ref probability3))
            return "Error: probability3 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref temp, probability3, PARAM_VIEW_PRECISION);
        temp.Trim();
        // probability3 gets no trailing delimiter, so bounds text from MakeString attaches
        // directly after it.
        s += temp;

#pragma warning disable 472
        // With exactly six arguments this block is skipped and the bracket closes right after
        // probability3.
        if (parameters.Count > BaseParametersCount)
        {
            var dext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
            // ReflectDistribBounds must succeed before MakeString; on failure its Error text is
            // the only thing returned.
            if (!dext_params.ReflectDistribBounds())
                return dext_params.Error;
            s += dext_params.MakeString();
        }
#pragma warning restore 472

        s += ")";
        return s;
    }

    /// <summary>
    /// The registered name is the class-style name, which differs from the LantarioGammaAlt prefix
    /// written into the result text.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
    #endregion
}
