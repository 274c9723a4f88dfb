/*
 * Registers a spreadsheet function that returns the text of a LantarioPolya formula built from
 * alpha and beta. Evaluate coerces alpha and then beta to double, formats each one and joins them
 * with Utils.list_delimiter. Arguments after the second are passed to CDistrExtendedParams, and
 * their text is appended only when ReflectDistribBounds succeeds. Any failure returns error text,
 * not a partial formula.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

#nullable enable

namespace CyvaTra
{
  /// <summary>
  /// Builds the text of a LantarioPolya formula from alpha and beta, plus up to three optional
  /// extra arguments.
  /// </summary>
  public class LantarioPolyaObject : ICustomFunction, IFunction
  {
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Gives "LantarioPolyaObject" as the function name reported by Name and GetName, while the
    /// formula text begins with "LantarioPolya(".
    /// </summary>
    private string functionName = nameof (LantarioPolyaObject);
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Number of base values that Evaluate reads itself. Extras begin at this index, so it has to
    /// match the two Required parameters.
    /// </summary>
    public static int BaseParametersCount = 2;
    public static int PARAM_VIEW_PRECISION = 15;

    public LantarioPolyaObject()
    {
      // Two Required entries come before three Optional ones, so a call may carry two to five
      // arguments.
      this.functionParameters = new ParameterInfo[5]
      {
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
        {
          // An empty cell is passed through rather than replaced by zero, so coerce_to_double
          // decides whether it is valid.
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
    /// For example, alpha 3 and beta 0.5 give "LantarioPolya(3,0.5)" when the delimiter is a comma.
    /// Arguments are validated in order and the first failure is the one reported.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      string asText = "LantarioPolya(";
      string cchString = "";
      CDistrExtendedParams? extendedParams = null;
      double alpha = 0.0;
      if (!Utils.coerce_to_double(parameters[0], ref alpha))
        return "Error: alpha is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, alpha, LantarioPolyaObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // Separates alpha from beta. No delimiter is added after beta by this method.
      asText += Utils.list_delimiter;
      double beta = 0.0;
      if (!Utils.coerce_to_double(parameters[1], ref beta))
        return "Error: beta is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, beta, LantarioPolyaObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // With all three extras, Count is 5, and indices 2 to 4 go to CDistrExtendedParams.
      if (parameters.Count > LantarioPolyaObject.BaseParametersCount)
      {
        extendedParams = new CDistrExtendedParams(parameters, LantarioPolyaObject.BaseParametersCount, true);
        // A bounds failure returns the extended-parameter error and drops the text built so far.
        if (!extendedParams.ReflectDistribBounds())
          return extendedParams.Error;
        asText += extendedParams.MakeString();
      }
      return asText + ")";
    }

    string IFunction.GetName(CultureInfo culture) => this.functionName;
  }
}
