/*
 * Checks alpha and beta, and any of up to three extras, then writes them into the text
 * LantarioLogistic(...) returned as the cell value. The engine learns from the IFunction members
 * that two arguments are required and three optional, that the result is a value, and that the
 * function is not volatile. Evaluate validates in order and stops with an error string naming the
 * first argument that is not a usable number. Extras are validated and rendered by
 * CDistrExtendedParams.
 */
namespace CyvaTra;
using DevExpress;
using DevExpress.Spreadsheet.Functions;

using System.Collections.Generic;
using System.Globalization;
using System;


/// <summary>
/// Spreadsheet function that checks alpha and beta and returns the formula text
/// LantarioLogistic(alpha, beta[, extras]) as a value; it never evaluates the distribution.
/// </summary>
public class LantarioLogisticObject : ICustomFunction
{
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Boundary between the two required arguments and the optional extras that start at index 2.
    /// </summary>
    static public int BaseParametersCount = 2;
    static public int PARAM_VIEW_PRECISION = 15;

    readonly ParameterInfo[] functionParameters;
    string functionName = "LantarioLogisticObject";


    public LantarioLogisticObject()
    {
        // f(alpha, beta, opt: value) 
        functionParameters = new ParameterInfo[]{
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
    /// Culture is ignored; the registered name is LantarioLogisticObject while the emitted text
    /// starts with LantarioLogistic.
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

    bool IFunction.Volatile
    {
        get { return false; }
    }





    //f(alpha, beta, opt: value) 
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        // Function definition
        string res_str = "LantarioLogistic(";
        string parameter_string = "";

        // AddExtParams
        CDistrExtendedParams pExtParams = null;


        double d_val = 0;
        if (!Utils.coerce_to_double(parameters[0], ref d_val))
            return "Error: alpha is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        res_str += Utils.list_delimiter;


        double d_val2 = 0;
        // If alpha coerces but beta does not, the call returns the beta error and the partial text
        // built from alpha is dropped.
        if (!Utils.coerce_to_double(parameters[1], ref d_val2))
            return "Error: beta is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val2, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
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


        // With no extras the finished text is LantarioLogistic( + alpha + delimiter + beta + ).
        res_str += ")";


        return res_str;
    }

}
