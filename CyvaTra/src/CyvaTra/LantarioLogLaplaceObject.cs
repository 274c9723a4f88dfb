/*
 * Turns three numeric spreadsheet arguments, plus up to three optional extras, into the text of a
 * LantarioLogLaplace call instead of computing a distribution value. The engine reads the
 * parameter list and flags through the IFunction members, then calls Evaluate. Evaluate coerces
 * alpha, beta and delta in order, stops at the first bad one with an error string, and appends
 * each rendered number. Arguments past the third go to CDistrExtendedParams, whose bounds check
 * can also end the call with its own error.
 */
namespace CyvaTra;
using DevExpress;
using DevExpress.Spreadsheet.Functions;

using System.Collections.Generic;
using System.Globalization;
using System;


/// <summary>
/// Spreadsheet function that checks alpha, beta and delta and returns the formula text
/// LantarioLogLaplace(alpha, beta, delta[, extras]).
/// </summary>
public class LantarioLogLaplaceObject : ICustomFunction
{
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Number of required leading arguments; any argument at this index or later is treated as an
    /// extended parameter.
    /// </summary>
    static public int BaseParametersCount = 3;
    static public int PARAM_VIEW_PRECISION = 15;

    readonly ParameterInfo[] functionParameters;
    string functionName = "LantarioLogLaplaceObject";


    public LantarioLogLaplaceObject()
    {
        // Three required slots then three optional ones, so 3 to 6 arguments are accepted; with
        // ConvertEmptyValueToZero off, an empty cell is not turned into 0 before coerce_to_double
        // sees it.
        functionParameters = new ParameterInfo[]{
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            { ConvertEmptyValueToZero = false },
        };

    }

    #region IFunction Members

    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }

    #endregion

    public string Name
    {
        get { return functionName; }
    }

    ParameterInfo[] IFunction.Parameters
    {
        get
        {
            return functionParameters;
        }
    }

    ParameterType IFunction.ReturnType
    {
        get
        {
            return ParameterType.Value;
        }
    }

    bool IFunction.Volatile
    {
        get { return false; }
    }


    //f(alpha, beta, delta, opt: value) 
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        // Function definition
        string res_str = "LantarioLogLaplace(";
        string parameter_string = "";

        // AddExtParams
        CDistrExtendedParams pExtParams = null;


        double d_val = 0;
        if (!Utils.coerce_to_double(parameters[0], ref d_val))
            return "Error: alpha is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        // A delimiter follows alpha and beta but not delta, so with no extras the text is
        // LantarioLogLaplace( + a + D + b + D + c + ), two delimiters for three values.
        res_str += Utils.list_delimiter;


        double d_val2 = 0;
        if (!Utils.coerce_to_double(parameters[1], ref d_val2))
            return "Error: beta is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val2, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        res_str += Utils.list_delimiter;


        double d_val3 = 0;
        if (!Utils.coerce_to_double(parameters[2], ref d_val3))
            return "Error: delta is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val3, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;

        // check if extended parameters are here
        if(parameters.Count > BaseParametersCount)
        { 
            // exp params
            pExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);

            // A false result discards the text built so far and returns the error from
            // CDistrExtendedParams as the cell value.
            if (!pExtParams.ReflectDistribBounds())
                return pExtParams.Error;

            res_str += pExtParams.MakeString();
        }	// if added


        res_str += ")";


        return res_str;
    }

}
