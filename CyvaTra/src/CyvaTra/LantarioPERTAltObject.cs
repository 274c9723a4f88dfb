/*
 * Registers a spreadsheet function that returns the text of a LantarioPERTAlt formula instead of a
 * computed value. Evaluate takes the five base cell values in a fixed order, coerces each to
 * double, formats it and joins the results with Utils.list_delimiter. Arguments after the fifth go
 * to CDistrExtendedParams, and its MakeString text is appended only if ReflectDistribBounds
 * succeeds. When an argument or the bounds check fails, the result is error text rather than a
 * formula.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

#nullable enable

namespace CyvaTra
{
  /// <summary>
  /// Builds the text of a LantarioPERTAlt formula from five required cell values (low, mode, high,
  /// lowP, highP) plus up to three optional extra arguments, and returns it as a spreadsheet value.
  /// </summary>
  public class LantarioPERTAltObject : ICustomFunction, IFunction
  {
    /// <summary>
    /// Filled once in the constructor and returned unchanged through IFunction.Parameters; its
    /// order decides which index Evaluate reads for each value.
    /// </summary>
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// nameof yields "LantarioPERTAltObject", so the registered name differs from the
    /// "LantarioPERTAlt(" prefix that Evaluate writes.
    /// </summary>
    private string functionName = nameof (LantarioPERTAltObject);
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Marks where the optional arguments begin. Evaluate reads indices 0 to 4 itself and passes
    /// this offset to CDistrExtendedParams, so the value must match the five Required entries in
    /// functionParameters.
    /// </summary>
    public static int BaseParametersCount = 5;
    /// <summary>
    /// Precision passed to dbl_to_str_no_lastzeros for every base value.
    /// </summary>
    public static int PARAM_VIEW_PRECISION = 15;

    public LantarioPERTAltObject()
    {
      // Five Required entries are followed by three Optional ones, so the declared list allows
      // five to eight arguments. When all three extras are given, Count is 8.
      this.functionParameters = new ParameterInfo[8]
      {
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
        {
          // An empty cell is not turned into zero, so coerce_to_double receives the empty value
          // and decides whether it is valid.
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
      };
    }

    public string Name => this.functionName;

    ParameterInfo[] IFunction.Parameters => this.functionParameters;

    ParameterType IFunction.ReturnType => ParameterType.Value;

    /// <summary>
    /// Not volatile, so the spreadsheet recomputes the text only when the inputs change.
    /// </summary>
    bool IFunction.Volatile => false;

    /// <summary>
    /// Each base argument is checked, formatted and appended in order, with the delimiter written
    /// between values but not after the last one. The first invalid argument ends the call with an
    /// error text naming it. For example, 1, 2, 3, 0.1, 0.9 gives "LantarioPERTAlt(1,2,3,0.1,0.9)"
    /// when the delimiter is a comma.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      // The prefix is the formula name without the Object suffix that Name carries.
      string asText = "LantarioPERTAlt(";
      // Reused as the ref output of dbl_to_str_no_lastzeros for each value before that value is
      // appended.
      string cchString = "";
      CDistrExtendedParams? extendedParams = null;
      double low = 0.0;
      // Indexes 0 to 4 are read without checking Count, which relies on all five being declared
      // Required.
      if (!Utils.coerce_to_double(parameters[0], ref low))
        return "Error: low is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, low, LantarioPERTAltObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      asText += Utils.list_delimiter;
      double mode = 0.0;
      if (!Utils.coerce_to_double(parameters[1], ref mode))
        return "Error: mode is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, mode, LantarioPERTAltObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      asText += Utils.list_delimiter;
      double high = 0.0;
      if (!Utils.coerce_to_double(parameters[2], ref high))
        return "Error: high is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, high, LantarioPERTAltObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      asText += Utils.list_delimiter;
      double lowP = 0.0;
      if (!Utils.coerce_to_double(parameters[3], ref lowP))
        return "Error: lowP is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, lowP, LantarioPERTAltObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      asText += Utils.list_delimiter;
      double highP = 0.0;
      if (!Utils.coerce_to_double(parameters[4], ref highP))
        return "Error: highP is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, highP, LantarioPERTAltObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // A Count above five means extras were given. For example, six arguments send only index 5
      // to CDistrExtendedParams. No delimiter is written after highP here.
      if (parameters.Count > LantarioPERTAltObject.BaseParametersCount)
      {
        extendedParams = new CDistrExtendedParams(parameters, LantarioPERTAltObject.BaseParametersCount, true);
        // If the bounds check fails, the extended-parameter error is returned and the partly built
        // text is dropped.
        if (!extendedParams.ReflectDistribBounds())
          return extendedParams.Error;
        asText += extendedParams.MakeString();
      }
      return asText + ")";
    }

    string IFunction.GetName(CultureInfo culture) => this.functionName;
  }
}
