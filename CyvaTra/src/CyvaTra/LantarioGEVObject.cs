/*
 * Registers a spreadsheet function that does not compute a number but returns the text of a
 * LantarioGEV expression built from its arguments. The spreadsheet reads Parameters, ReturnType
 * and Volatile to set up calls. Evaluate then coerces the three required arguments to doubles,
 * formats each through Utils and joins them with Utils.list_delimiter. Any further arguments go to
 * CDistrExtendedParams, which adds bounds text. The static fields are shared by every instance.
 */
using System.Collections.Generic;
using DevExpress.Export.Xl;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

//* class LantarioGEVObject
//*****************************
public class LantarioGEVObject : ICustomFunction
{
    /// <summary>
    /// Filled once in the constructor and handed out as is by IFunction.Parameters.
    /// </summary>
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Name and GetName both return this value, so this is the name the function is registered
    /// under.
    /// </summary>
    string functionName = "LantarioGEVObject";
    public LantarioGEVObject()
    {
        // Six slots: three Required, then three Optional. The Required count must stay equal to
        // BaseParametersCount, because Evaluate passes everything from that index onward to
        // CDistrExtendedParams.
        functionParameters =
        [
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            {
                // With ConvertEmptyValueToZero false, an empty cell reaches Evaluate as an empty
                // value rather than 0, so coerce_to_double decides how blanks are treated.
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
    /// Number of leading arguments that Evaluate formats itself, and the index where extended
    /// parameters start. For example, five arguments give Count 5 &gt; 3, so the arguments at
    /// indexes 3 and 4 go to CDistrExtendedParams.
    /// </summary>
    public static int BaseParametersCount = 3;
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
    /// Not volatile, so the spreadsheet recalculates the cell only when its inputs change; the text
    /// depends on nothing but the arguments.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    /// <summary>
    /// Builds text such as LantarioGEV(1;2;0.1) when the delimiter is ";". The arguments are
    /// checked in the order a, b, c, and the first failure returns its message, so later arguments
    /// are never examined.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        string s = "LantarioGEV(";
        string temp = "";
        
        //1st param is a
        double a = 0.0;
        // A failed coercion returns the message as the cell's value rather than throwing.
        if (!Utils.coerce_to_double(parameters[0], ref a))
            return "Error: a is not valid";
        // temp is reused for every argument; dbl_to_str_no_lastzeros refills it by ref with
        // PARAM_VIEW_PRECISION as the precision.
        Utils.dbl_to_str_no_lastzeros(ref temp, a, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
        // The delimiter follows a and b but not c, so any bounds text from MakeString is appended
        // directly after c.
        s += Utils.list_delimiter;
        
        double b = 0.0;
        if (!Utils.coerce_to_double(parameters[1], ref b))
            return "Error: b is not valid";
        Utils.dbl_to_str_no_lastzeros(ref temp, b, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
        s += Utils.list_delimiter;
        
        double c = 0.0;
        if (!Utils.coerce_to_double(parameters[2], ref c))
            return "Error: c is not valid";
        Utils.dbl_to_str_no_lastzeros(ref temp, c, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;

#pragma warning disable 472
        if (parameters.Count > BaseParametersCount)
        {
            var dext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
            // ReflectDistribBounds must succeed before MakeString is called; on failure its Error
            // text becomes the whole result.
            if (!dext_params.ReflectDistribBounds())
                return dext_params.Error;
            s += dext_params.MakeString();
        }
#pragma warning restore 472

        s += ")";
        return s;
    }

    /// <summary>
    /// Returns the registered name, which is not the LantarioGEV prefix placed in the output.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
    #endregion
}
