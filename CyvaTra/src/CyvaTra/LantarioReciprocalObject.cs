/*
 * Registers a spreadsheet function that returns the text of a LantarioReciprocal formula built
 * from a and b. Evaluate coerces a and then b to double, formats each one and places
 * Utils.list_delimiter between them. Arguments after the second are handled by
 * CDistrExtendedParams, whose text is appended after ReflectDistribBounds succeeds. When an
 * argument or the check fails, error text is returned instead of the formula.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

#nullable enable

namespace CyvaTra
{
  /// <summary>
  /// Builds the text of a LantarioReciprocal formula from a and b, plus up to three optional extra
  /// arguments.
  /// </summary>
  public class LantarioReciprocalObject : ICustomFunction, IFunction
  {
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// The registered name is "LantarioReciprocalObject", while the formula text starts with
    /// "LantarioReciprocal(".
    /// </summary>
    private string functionName = nameof (LantarioReciprocalObject);
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Offset passed to CDistrExtendedParams. It must equal the two Required parameters so that a
    /// and b are never read as extras.
    /// </summary>
    public static int BaseParametersCount = 2;
    public static int PARAM_VIEW_PRECISION = 15;

    public LantarioReciprocalObject()
    {
      // Two Required and three Optional entries allow two to five arguments.
      this.functionParameters = new ParameterInfo[5]
      {
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
        {
          // Empty cells are not turned into zero, which leaves coerce_to_double to reject or
          // accept them.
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
    /// For example, a = 1 and b = 100 give "LantarioReciprocal(1,100)" when the delimiter is a
    /// comma. The first invalid argument returns an error naming it.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      string asText = "LantarioReciprocal(";
      string cchString = "";
      CDistrExtendedParams? extendedParams = null;
      double aParam = 0.0;
      if (!Utils.coerce_to_double(parameters[0], ref aParam))
        return "Error: a is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, aParam, LantarioReciprocalObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // The delimiter is written only between a and b, and none follows b.
      asText += Utils.list_delimiter;
      double bParam = 0.0;
      if (!Utils.coerce_to_double(parameters[1], ref bParam))
        return "Error: b is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, bParam, LantarioReciprocalObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // For example, a, b and two extras give Count 4, so indices 2 and 3 go to
      // CDistrExtendedParams.
      if (parameters.Count > LantarioReciprocalObject.BaseParametersCount)
      {
        extendedParams = new CDistrExtendedParams(parameters, LantarioReciprocalObject.BaseParametersCount, true);
        // A failed bounds check returns that error, and the text built so far is discarded.
        if (!extendedParams.ReflectDistribBounds())
          return extendedParams.Error;
        asText += extendedParams.MakeString();
      }
      return asText + ")";
    }

    string IFunction.GetName(CultureInfo culture) => this.functionName;
  }
}
