/*
 * Converts alpha and beta, plus up to three optional extras, into the text of a
 * LantarioLogLogistic call that the cell shows as its value. Evaluate coerces the two required
 * arguments to doubles, returning an error string at the first failure, and joins their rendered
 * forms with Utils.list_delimiter. When a third or later argument is present, CDistrExtendedParams
 * checks the extras against its bounds. It then either supplies their text or ends the call with
 * its error.
 */
namespace CyvaTra;
using DevExpress;
using DevExpress.Spreadsheet.Functions;

using System.Collections.Generic;
using System.Globalization;
using System;


/// <summary>
/// Spreadsheet function that checks alpha and beta and returns the formula text
/// LantarioLogLogistic(alpha, beta[, extras]).
/// </summary>
public class LantarioLogLogisticObject : ICustomFunction
{
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Two required arguments; when Count is above 2, the rest are passed to CDistrExtendedParams
    /// starting at index 2.
    /// </summary>
    static public int BaseParametersCount = 2;
    static public int PARAM_VIEW_PRECISION = 15;

    readonly ParameterInfo[] functionParameters;
    string functionName = "LantarioLogLogisticObject";


    public LantarioLogLogisticObject()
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
        string res_str = "LantarioLogLogistic(";
        string parameter_string = "";

        // AddExtParams
        CDistrExtendedParams pExtParams = null;


        double d_val = 0;
        if (!Utils.coerce_to_double(parameters[0], ref d_val))
            return "Error: alpha is not valid";
        Utils.dbl_to_str_no_lastzeros(ref parameter_string, d_val, PARAM_VIEW_PRECISION);
        parameter_string.Trim();
        res_str += parameter_string;
        // Only alpha is followed by a delimiter, giving LantarioLogLogistic(a D b) when no extras
        // are given.
        res_str += Utils.list_delimiter;


        double d_val2 = 0;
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

        // The check runs only inside the extras branch, so calls with just alpha and beta never
        // consult CDistrExtendedParams.
        if (!pExtParams.ReflectDistribBounds())
            return pExtParams.Error;

        res_str += pExtParams.MakeString();
        }	// if added


        res_str += ")";


        // A successful result is text, not a number, since the returned ParameterValue is built
        // from the string.
        return res_str;
    }

}
