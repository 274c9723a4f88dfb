/*
 * Instead of sampling, builds the text of a LantarioAggregateFFT(...) call from its arguments.
 * Range arguments become reference text, and text arguments are passed through
 * Utils.ConvertDistribToObject. An optional density is formatted as a number, and extended
 * bound/shift arguments are appended through CDistrExtendedParams.MakeString. Any invalid argument
 * returns an error string instead of the formula text.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Builds a "LantarioAggregateFFT(...)" formula string from the arguments instead of computing
	/// a value, so it can be stored and evaluated later.
	/// </summary>
	public class LantarioAggregateFFTObject : ICustomFunction
  {
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioAggregateFFTObject";

    /// <summary>
    /// Extended arguments start at this index, directly after frequency, severity and density.
    /// </summary>
    public static int BaseParametersCount = 3;

    public LantarioAggregateFFTObject()
    {
      functionParameters = new ParameterInfo[]
      {
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
      };
    }

    public string Name { get { return functionName; } }

		ParameterInfo[] IFunction.Parameters
		{
  	  get {return functionParameters; }
		}

		ParameterType IFunction.ReturnType
    {
      get { return ParameterType.Value; }
    }

		/// <summary>
		/// Not volatile: the output is only text built from the arguments, so recalculation happens
		/// only when they change.
		/// </summary>
		bool IFunction.Volatile { get { return false; } }

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      string s_res = "LantarioAggregateFFT(";
      string s_param;
      CDistrExtendedParams tr_params = null;

      // get expression strings of the distributions
      if(parameters[0].IsEmpty)
        return "Error: Frequency is missing";

      // A range argument is written as a reference, so the stored formula keeps pointing at the
      // cells instead of copying their current content.
      if(parameters[0].IsRange)
      {
        Utils.makeStringReference(out s_param, parameters[0]);
        s_res += s_param;
      }
      else
      {
        if(!parameters[0].IsText)
          return "Error: Frequency Distribution is not valid";

        s_param = parameters[0].TextValue;
        // Text distributions are rewritten in place by Utils.ConvertDistribToObject before being
        // appended.
        Utils.ConvertDistribToObject(ref s_param);
        s_res += s_param;
      }

      // The delimiter is appended even if density is omitted, so the result always has an empty
      // third slot, for example LantarioAggregateFFT(f,s,).
      s_res += Utils.list_delimiter;

      if(parameters[1].IsEmpty)
        return "Error: Severity is missing";

      if(parameters[1].IsRange)
      {
        Utils.makeStringReference(out s_param, parameters[1]);
        s_res += s_param;
      }
      else
      {
        if(!parameters[1].IsText)
          return "Error: Severity Distribution is not valid";

        s_param = parameters[1].TextValue;
        Utils.ConvertDistribToObject(ref s_param);
        s_res += s_param;
      }

      s_res += Utils.list_delimiter;

      // Density stays empty when the argument is missing or blank, leaving the slot empty.
      s_param = "";
      // density is optional
      if (parameters.Count > 2)
      {
        if(!Utils.param_is_missing(parameters[2]))
        {
          double fDensity = 0;
          if (!Utils.coerce_to_double(parameters[2], ref fDensity))
            return "Error: Density must be a value";

          // The density is converted as a double and formatted with 15 as the precision argument.
          Utils.dbl_to_str_no_lastzeros(ref s_param, fDensity, 15);
          s_param.Trim();
        }
      }

      s_res += s_param;

      if(parameters.Count > BaseParametersCount)
      {
        // true selects the formula-building mode of the parser, and MakeString supplies the text
        // appended for the extended arguments.
        tr_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
        if (!tr_params.ReflectDistribBounds())
          return tr_params.Error;

        s_res += tr_params.MakeString();
      }

      s_res += ")";

      return s_res;
   }

    string IFunction.GetName(CultureInfo culture)
    {
      return functionName;
    }
  }
}
