/*
 * Registers a spreadsheet function that returns a LantarioGLogistic expression as text instead of
 * a computed value. Evaluate turns alpha, beta and gamma into doubles in that order, formats each
 * through Utils and joins them with Utils.list_delimiter. When more than three arguments arrive,
 * CDistrExtendedParams validates the extra ones and adds their text before the closing bracket.
 * Parameters, ReturnType and Volatile tell the spreadsheet how to call it.
 */
using System.Collections.Generic;
using DevExpress.Export.Xl;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

//* class LantarioGLogisticObject
//*****************************
public class LantarioGLogisticObject : ICustomFunction
{
    /// <summary>
    /// Built in the constructor; IFunction.Parameters returns this same array on every call.
    /// </summary>
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Returned by both Name and GetName, which makes it the registered function name.
    /// </summary>
    string functionName = "LantarioGLogisticObject";
    public LantarioGLogisticObject()
    {
        // Three Required slots followed by three Optional ones. The number of Required entries has
        // to match BaseParametersCount, since Evaluate treats everything past that index as
        // extended parameters.
        functionParameters =
        [
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
            {
                // Keeping ConvertEmptyValueToZero false lets a blank cell arrive as empty instead
                // of 0, so coerce_to_double can reject it.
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
    /// Count of leading arguments handled directly, and the starting index given to
    /// CDistrExtendedParams. With four arguments, Count 4 &gt; 3 and only index 3 is passed on.
    /// Being static and writable, any change affects all instances.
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
    /// Non-volatile: recalculation happens only when the input cells change.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    /// <summary>
    /// Returns text such as LantarioGLogistic(0;1;0.2) when the delimiter is ";". The arguments are
    /// validated in order, and the first invalid one ends the call with its message.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        string s = "LantarioGLogistic(";
        string temp = "";
        
        //1st param is alpha
        double alpha = 0.0;
        // On failure the message string is returned as the cell result, and beta and gamma are
        // never read.
        if (!Utils.coerce_to_double(parameters[0], ref alpha))
            return "Error: alpha is not valid";
        // dbl_to_str_no_lastzeros writes into temp by ref, using PARAM_VIEW_PRECISION; temp is
        // reused for each argument.
        Utils.dbl_to_str_no_lastzeros(ref temp, alpha, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
        s += Utils.list_delimiter;
        
        double beta = 0.0;
        if (!Utils.coerce_to_double(parameters[1], ref beta))
            return "Error: beta is not valid";
        Utils.dbl_to_str_no_lastzeros(ref temp, beta, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;
        // No delimiter is added after gamma, so bounds text from MakeString follows it directly.
        s += Utils.list_delimiter;
        
        double gamma = 0.0;
        if (!Utils.coerce_to_double(parameters[2], ref gamma))
            return "Error: gamma is not valid";
        Utils.dbl_to_str_no_lastzeros(ref temp, gamma, PARAM_VIEW_PRECISION);
        temp.Trim();
        s += temp;

#pragma warning disable 472
        // With exactly three arguments this block is skipped and the text closes right after
        // gamma.
        if (parameters.Count > BaseParametersCount)
        {
            var dext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
            // MakeString is used only after ReflectDistribBounds succeeds; on failure Error
            // replaces everything built so far.
            if (!dext_params.ReflectDistribBounds())
                return dext_params.Error;
            s += dext_params.MakeString();
        }
#pragma warning restore 472

        s += ")";
        return s;
    }

    /// <summary>
    /// Returns the registered name, not the LantarioGLogistic prefix in the result.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
    #endregion
}
