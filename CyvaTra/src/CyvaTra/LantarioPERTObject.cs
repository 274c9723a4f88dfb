/*
 * Registers a spreadsheet function that returns the text of a LantarioPERT formula instead of a
 * computed value. Evaluate coerces minimum, mode and maximum to double in that order, formats each
 * one and joins them with Utils.list_delimiter. Arguments after the third go through
 * CDistrExtendedParams, whose bounds check must succeed before its text is appended. Otherwise the
 * error text is returned in place of the formula.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

#nullable enable

namespace CyvaTra
{
  /// <summary>
  /// Builds the text of a LantarioPERT formula from minimum, mode and maximum, plus up to three
  /// optional extra arguments.
  /// </summary>
  public class LantarioPERTObject : ICustomFunction, IFunction
  {
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// nameof yields "LantarioPERTObject", which both Name and GetName return for every culture.
    /// The formula text itself starts with "LantarioPERT(".
    /// </summary>
    private string functionName = nameof (LantarioPERTObject);
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Index where the optional arguments start. It must equal the three Required entries declared
    /// in the constructor, because Evaluate reads indices 0 to 2 directly.
    /// </summary>
    public static int BaseParametersCount = 3;
    public static int PARAM_VIEW_PRECISION = 15;

    public LantarioPERTObject()
    {
      // Three Required and three Optional entries, so the declared argument count runs from 3 to
      // 6.
      this.functionParameters = new ParameterInfo[6]
      {
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
        {
          // Empty cells stay empty instead of becoming zero, which leaves coerce_to_double to
          // accept or reject them.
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

    bool IFunction.Volatile => false;

    /// <summary>
    /// For example, 1, 5, 10 gives "LantarioPERT(1,5,10)" when the delimiter is a comma. The first
    /// argument that fails coercion returns an error text naming it, and no partial formula is
    /// returned.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      string asText = "LantarioPERT(";
      string cchString = "";
      CDistrExtendedParams? extendedParams = null;
      double minimum = 0.0;
      // Index 0 is read without a Count check; this relies on the parameter being Required.
      if (!Utils.coerce_to_double(parameters[0], ref minimum))
        return "Error: minimum is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, minimum, LantarioPERTObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // A delimiter is written between base values only, so none follows maximum.
      asText += Utils.list_delimiter;
      double mode = 0.0;
      if (!Utils.coerce_to_double(parameters[1], ref mode))
        return "Error: mode is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, mode, LantarioPERTObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      asText += Utils.list_delimiter;
      double maximum = 0.0;
      if (!Utils.coerce_to_double(parameters[2], ref maximum))
        return "Error: maximum is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, maximum, LantarioPERTObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // With four arguments, Count 4 is greater than 3 and only index 3 goes to
      // CDistrExtendedParams.
      if (parameters.Count > LantarioPERTObject.BaseParametersCount)
      {
        extendedParams = new CDistrExtendedParams(parameters, LantarioPERTObject.BaseParametersCount, true);
        // On failure, the extended-parameter error replaces the whole formula text.
        if (!extendedParams.ReflectDistribBounds())
          return extendedParams.Error;
        asText += extendedParams.MakeString();
      }
      return asText + ")";
    }

    string IFunction.GetName(CultureInfo culture) => this.functionName;
  }
}
