/*
 * Builds the text of a LantarioLogLogisticAlt6 call from three value/probability pairs and up to
 * three optional extras, without evaluating the distribution. Evaluate walks the six required
 * arguments in a fixed order: value1, probability1, value2, probability2, value3, probability3. It
 * coerces each one to a double and returns a named error string at the first one that fails. Each
 * accepted number is rendered with PARAM_VIEW_PRECISION and appended, separated by
 * Utils.list_delimiter. Arguments past the sixth go to CDistrExtendedParams, which can veto the
 * result with its own error before its text is appended.
 */
namespace CyvaTra;
using DevExpress;
using DevExpress.Spreadsheet.Functions;

using System.Collections.Generic;
using System.Globalization;
using System;


/// <summary>
/// Spreadsheet function that checks three value/probability pairs and returns the formula text
/// LantarioLogLogisticAlt6(v1, p1, v2, p2, v3, p3[, extras]).
/// </summary>
public class LantarioLogLogisticAlt6Object : ICustomFunction
{
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Six required arguments come first; Evaluate uses this both to detect extras and as the index
    /// where CDistrExtendedParams starts reading them.
    /// </summary>
    static public int BaseParametersCount = 6;
    static public int PARAM_VIEW_PRECISION = 15;

    readonly ParameterInfo[] functionParameters;
    string functionName = "LantarioLogLogisticAlt6Object";


    public LantarioLogLogisticAlt6Object()
    {
        // Six required slots followed by three optional ones, so a call may carry 6 to 9
        // arguments; empty cells are not converted to zero, which leaves coerce_to_double to
        // decide on them.
        functionParameters = new ParameterInfo[]{
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            { ConvertEmptyValueToZero = false },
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
    /// Ignores the culture, so the function is known by the same name in every locale.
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
    /// Not volatile, so the spreadsheet need only recalculate this cell when its inputs change.
    /// </summary>
    bool IFunction.Volatile
    {
        get { return false; }
    }



    //f(val1, p1, val2, p2, val3, p3, opt: value) 
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        // Function definition
        string res_str = "LantarioLogLogisticAlt6(";
        // Passed by ref to each dbl_to_str_no_lastzeros call and appended right after, so it
        // carries one rendered number at a time.
        string parameter_string = "";

        // AddExtParams
        CDistrExtendedParams pExtParams = null;


        double d_val = 0;
        if (!Utils.coerce_to_double(parameters[0], ref d_val))
            return "Error: value1 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        res_str += Utils.list_delimiter;


        double d_val2 = 0;
        if (!Utils.coerce_to_double(parameters[1], ref d_val2))
            return "Error: probability1 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val2, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        res_str += Utils.list_delimiter;


        double d_val3 = 0;
        if (!Utils.coerce_to_double(parameters[2], ref d_val3))
            return "Error: value2 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val3, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        res_str += Utils.list_delimiter;


        double d_val4 = 0;
        if (!Utils.coerce_to_double(parameters[3], ref d_val4))
            return "Error: probability2 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val4, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        res_str += Utils.list_delimiter;


        double d_val5 = 0;
        if (!Utils.coerce_to_double(parameters[4], ref d_val5))
            return "Error: value3 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val5, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        res_str += Utils.list_delimiter;


        double d_val6 = 0;
        // The last base value gets no trailing delimiter; with six inputs and no extras the text
        // has five delimiters between six numbers before the closing parenthesis.
        if (!Utils.coerce_to_double(parameters[5], ref d_val6))
            return "Error: probability3 is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val6, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;

        // check if extended parameters are here
        if(parameters.Count > BaseParametersCount)
        { 
            // exp params
            pExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);

            if (!pExtParams.ReflectDistribBounds())
                return pExtParams.Error;

            // Nothing is placed between probability3 and this text, so any separator the extras
            // need must come from MakeString itself.
            res_str += pExtParams.MakeString();
        }	// if added


        res_str += ")";


        return res_str;
    }



}
