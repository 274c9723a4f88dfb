/*
 * Registers a spreadsheet function that returns the text of a LantarioPoissonUniform formula built
 * from Min and Max. Evaluate coerces Min and then Max to double, formats each one and separates
 * them with Utils.list_delimiter. Any further arguments are handled by CDistrExtendedParams, whose
 * text is appended after its bounds check passes. An invalid argument or a failed check returns
 * error text instead of the formula.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

#nullable enable

namespace CyvaTra
{
  /// <summary>
  /// Builds the text of a LantarioPoissonUniform formula from Min and Max, plus up to three
  /// optional extra arguments.
  /// </summary>
  public class LantarioPoissonUniformObject : ICustomFunction, IFunction
  {
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// nameof yields "LantarioPoissonUniformObject" for Name and GetName, while Evaluate writes the
    /// shorter "LantarioPoissonUniform(" prefix.
    /// </summary>
    private string functionName = nameof (LantarioPoissonUniformObject);
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Offset of the first optional argument. It must stay equal to the two Required entries, or
    /// Evaluate would hand a base value to CDistrExtendedParams.
    /// </summary>
    public static int BaseParametersCount = 2;
    public static int PARAM_VIEW_PRECISION = 15;

    public LantarioPoissonUniformObject()
    {
      // Two Required and three Optional entries allow two to five arguments.
      this.functionParameters = new ParameterInfo[5]
      {
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
        {
          // Keeps empty cells from being read as zero, so an empty Min or Max goes to
          // coerce_to_double unchanged.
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
    /// For example, 1 and 4 give "LantarioPoissonUniform(1,4)" when the delimiter is a comma. Min
    /// is checked first, so if both arguments are invalid only the Min error is reported.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      string asText = "LantarioPoissonUniform(";
      string cchString = "";
      CDistrExtendedParams? extendedParams = null;
      double min = 0.0;
      if (!Utils.coerce_to_double(parameters[0], ref min))
        return "Error: Min is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, min, LantarioPoissonUniformObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // The only delimiter written by this method separates Min from Max.
      asText += Utils.list_delimiter;
      double max = 0.0;
      if (!Utils.coerce_to_double(parameters[1], ref max))
        return "Error:  Max is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, max, LantarioPoissonUniformObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // For example, Min, Max and one extra give Count 3, so index 2 alone goes to
      // CDistrExtendedParams.
      if (parameters.Count > LantarioPoissonUniformObject.BaseParametersCount)
      {
        extendedParams = new CDistrExtendedParams(parameters, LantarioPoissonUniformObject.BaseParametersCount, true);
        // If the extras fail the bounds check, their error is returned in place of the formula.
        if (!extendedParams.ReflectDistribBounds())
          return extendedParams.Error;
        asText += extendedParams.MakeString();
      }
      return asText + ")";
    }

    string IFunction.GetName(CultureInfo culture) => this.functionName;
  }
}
