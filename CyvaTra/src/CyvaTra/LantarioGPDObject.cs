/*
 * Exposes a spreadsheet function whose result is the text of a LantarioGPD expression rather than
 * a number. Evaluate converts a, b and c to doubles one after another, formats each through Utils
 * and separates them with Utils.list_delimiter. Arguments beyond the third are handed to
 * CDistrExtendedParams, which validates them and supplies bounds text. The spreadsheet learns the
 * argument layout and return kind from the IFunction properties.
 */
using System.Collections.Generic;
using DevExpress.Export.Xl;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

//* class LantarioGPDObject
//*****************************
public class LantarioGPDObject : ICustomFunction
{
    /// <summary>
    /// Assigned in the constructor and returned unchanged by IFunction.Parameters.
    /// </summary>
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Shared by Name and GetName as the registered name.
    /// </summary>
    string functionName = "LantarioGPDObject";
    public LantarioGPDObject()
    {
        // The first three slots are Required and the last three Optional. Their split must agree
        // with BaseParametersCount, where Evaluate switches to extended parameters.
        functionParameters =
        [
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            {
                // A blank cell is passed through as empty, not 0, so coerce_to_double decides
                // whether it is valid.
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
    /// Arguments up to this count are formatted by Evaluate; any beyond it start at this index in
    /// CDistrExtendedParams. For example, six arguments pass indexes 3 to 5.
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
    /// The cell is recalculated only when its inputs change, which fits output that depends only on
    /// the arguments.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    /// <summary>
    /// Produces text such as LantarioGPD(0;1;0.3) when the delimiter is ";". The first invalid
    /// argument returns its message, and nothing else is built.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        string s = "LantarioGPD(";
        string temp = "";
        
        //1st param is a
        double a = 0.0;
        // An invalid a ends the call at once with its message as the value.
        if (!Utils.coerce_to_double(parameters[0], ref a))
            return "Error: a is not valid";
        // temp is refilled by ref for each argument, at PARAM_VIEW_PRECISION.
        Utils.dbl_to_str_no_lastzeros(ref temp, a, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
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
        // The last base argument gets no trailing delimiter; MakeString supplies whatever follows
        // it.
        s += temp;

#pragma warning disable 472
        if (parameters.Count > BaseParametersCount)
        {
            var dext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
            // ReflectDistribBounds must pass before MakeString; otherwise its Error text is
            // returned alone.
            if (!dext_params.ReflectDistribBounds())
                return dext_params.Error;
            s += dext_params.MakeString();
        }
#pragma warning restore 472

        s += ")";
        return s;
    }

    /// <summary>
    /// Returns the registered name, which differs from the LantarioGPD prefix used in the output.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
    #endregion
}
