/*
 * Registers a spreadsheet function that returns the text of a LantarioPoisson formula built from
 * one lambda value. Evaluate coerces and formats lambda, then passes any later arguments to
 * CDistrExtendedParams. The extended text is appended only if ReflectDistribBounds succeeds;
 * otherwise its error text is returned.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

#nullable enable

namespace CyvaTra
{
  /// <summary>
  /// Builds the text of a LantarioPoisson formula from a single lambda argument, plus up to three
  /// optional extra arguments.
  /// </summary>
  public class LantarioPoissonObject : ICustomFunction, IFunction
  {
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// The registered name is "LantarioPoissonObject", which differs from the "LantarioPoisson("
    /// text prefix.
    /// </summary>
    private string functionName = nameof (LantarioPoissonObject);
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Only index 0 is read directly, and the extras start at index 1.
    /// </summary>
    public static int BaseParametersCount = 1;
    public static int PARAM_VIEW_PRECISION = 15;

    public LantarioPoissonObject()
    {
      // One Required entry and three Optional entries allow one to four arguments.
      this.functionParameters = new ParameterInfo[4]
      {
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
        {
          // An empty cell is not converted to zero, so coerce_to_double judges an empty lambda.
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
    /// For example, lambda 2.5 gives "LantarioPoisson(2.5)". No delimiter is written because there
    /// is only one base value.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      string asText = "LantarioPoisson(";
      string cchString = "";
      CDistrExtendedParams? extendedParams = null;
      double lambda = 0.0;
      // Reading index 0 relies on lambda being declared Required.
      if (!Utils.coerce_to_double(parameters[0], ref lambda))
        return "Error: lambda is not valid";
      Utils.dbl_to_str_no_lastzeros(ref cchString, lambda, LantarioPoissonObject.PARAM_VIEW_PRECISION);
      cchString.Trim();
      asText += cchString;
      // For example, lambda plus two extras gives Count 3, and indices 1 and 2 go to
      // CDistrExtendedParams.
      if (parameters.Count > LantarioPoissonObject.BaseParametersCount)
      {
        extendedParams = new CDistrExtendedParams(parameters, LantarioPoissonObject.BaseParametersCount, true);
        // A failed bounds check returns only the error, and the text built so far is discarded.
        if (!extendedParams.ReflectDistribBounds())
          return extendedParams.Error;
        asText += extendedParams.MakeString();
      }
      return asText + ")";
    }

    string IFunction.GetName(CultureInfo culture) => this.functionName;
  }
}
