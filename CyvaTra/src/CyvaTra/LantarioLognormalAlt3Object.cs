/*
 * Validates a mean, an XHigh value and p, plus up to three optional extras, and returns the text
 * of a LantarioLognormalAlt3 call built from them instead of a computed result. Evaluate coerces
 * the three required arguments in order, returning an error that names the first one failing, and
 * renders each accepted number with PARAM_VIEW_PRECISION. Extras, when present, are bounds-checked
 * and rendered by CDistrExtendedParams, whose failure replaces the whole result with its error.
 */
namespace CyvaTra;
using DevExpress;
using DevExpress.Spreadsheet.Functions;

using System.Collections.Generic;
using System.Globalization;
using System;


/// <summary>
/// Spreadsheet function that checks a mean, XHigh and p and returns the formula text
/// LantarioLognormalAlt3(mean, xhigh, p[, extras]).
/// </summary>
public class LantarioLognormalAlt3Object : ICustomFunction
{
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Three leading arguments are required; index 3 onward is treated as extended parameters.
    /// </summary>
    static public int BaseParametersCount = 3;
    static public int PARAM_VIEW_PRECISION = 15;

    readonly ParameterInfo[] functionParameters;
    string functionName = "LantarioLognormalAlt3Object";


    public LantarioLognormalAlt3Object()
    {
        // Three required then three optional slots, 3 to 6 arguments in all; blanks are not
        // converted to 0.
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

    /// <summary>
    /// One name for every culture; it carries the Object suffix that the emitted text lacks.
    /// </summary>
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

    /// <summary>
    /// Not volatile, so the engine need not recompute the cell unless mean, XHigh, p or an extra
    /// changes.
    /// </summary>
    bool IFunction.Volatile
    {
        get { return false; }
    }



    //f(M	, X	, p	) 
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        // Function definition
        string res_str = "LantarioLognormalAlt3(";
        // Passed by ref to every dbl_to_str_no_lastzeros call and appended right after, so it
        // holds one rendered number at a time.
        string parameter_string = "";

        // AddExtParams
        CDistrExtendedParams pExtParams = null;


        double d_val = 0;
        if (!Utils.coerce_to_double(parameters[0], ref d_val))
            return "Error: Mean is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        res_str += Utils.list_delimiter;


        double d_val2 = 0;
        if (!Utils.coerce_to_double(parameters[1], ref d_val2))
            return "Error: XHigh is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val2, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        res_str += Utils.list_delimiter;


        double d_val3 = 0;
        if (!Utils.coerce_to_double(parameters[2], ref d_val3))
            return "Error: p is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val3, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        // p is the last base value, so no delimiter follows it; with no extras the text ends here
        // apart from the closing parenthesis.
        res_str += parameter_string;

        // check if extended parameters are here
        if(parameters.Count > BaseParametersCount)
        { 
            // exp params
            pExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);

            if (!pExtParams.ReflectDistribBounds())
                return pExtParams.Error;

            res_str += pExtParams.MakeString();
        }	// if added


        res_str += ")";


        return res_str;
    }

}
