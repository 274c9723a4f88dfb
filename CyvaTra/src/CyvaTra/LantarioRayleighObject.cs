/*
 * Registers a spreadsheet function that returns the text of a LantarioRayleigh formula built from
 * one b value. Evaluate coerces and formats b, then passes any later arguments to
 * CDistrExtendedParams and appends its text once the bounds check passes. An invalid b or a failed
 * check returns error text instead.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

#nullable enable

namespace CyvaTra
{
  /// <summary>
  /// Builds the text of a LantarioRayleigh formula from a single b argument, plus up to three
  /// optional extra arguments.
  /// </summary>
  public class LantarioRayleighObject : ICustomFunction, IFunction
  {
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// nameof yields "LantarioRayleighObject", which is not the "LantarioRayleigh(" prefix that
    /// Evaluate writes.
    /// </summary>
    private string functionName = nameof (LantarioRayleighObject);
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Extras begin at index 1 because b is the only base value.
    /// </summary>
    public static int BaseParametersCount = 1;
    public static int PARAM_VIEW_PRECISION = 15;

    public LantarioRayleighObject()
    {
      // One Required and three Optional entries allow one to four arguments.
      this.functionParameters = new ParameterInfo[4]
      {
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
        {
          // An empty cell reaches coerce_to_double as empty instead of as zero.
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
    /// For example, b = 2 gives "LantarioRayleigh(2)". There is no delimiter because only one base
    /// value exists.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      string asText = "LantarioRayleigh(";
      string cchString = "";
      CDistrExtendedParams? extendedParams = null;
      double bParam = 0.0;
      // Index 0 is read without a Count check because b is declared Required.
      if (!Utils.coerce_to_double(parameters[0], ref bParam))
        return "Error: b is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, bParam, LantarioRayleighObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // For example, b with one extra gives Count 2, so index 1 goes to CDistrExtendedParams.
      if (parameters.Count > LantarioRayleighObject.BaseParametersCount)
      {
        extendedParams = new CDistrExtendedParams(parameters, LantarioRayleighObject.BaseParametersCount, true);
        // On failure, only the error text is returned.
        if (!extendedParams.ReflectDistribBounds())
          return extendedParams.Error;
        asText += extendedParams.MakeString();
      }
      return asText + ")";
    }

    string IFunction.GetName(CultureInfo culture) => this.functionName;
  }
}
