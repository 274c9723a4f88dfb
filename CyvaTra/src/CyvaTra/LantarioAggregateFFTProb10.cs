/*
 * Evaluates the LantarioAggregateFFTProb10 function. Argument handling matches
 * LantarioAggregateFFTProb exactly: an x array, frequency and severity expressions, optional
 * density, optional cumulative flag and optional extended bound/shift arguments. Both native call
 * paths pass 1 as UseLog10. A result equal to Utils.EVALUATE_RET_ZERO_PROB is replaced by
 * Utils.szero before returning, and failures are read from a static error buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
  /// <summary>
  /// Same as LantarioAggregateFFTProb, but the engine returns the result as log10.
  /// </summary>
  public class LantarioAggregateFFTProb10 : ICustomFunction
  {
    /// <summary>
    /// Separate from the buffer in LantarioAggregateFFTProb but used the same way: written by the
    /// native call, read only when it returns 0.
    /// </summary>
    static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioAggregateFFTProb10";

    /// <summary>
    /// Index of the cumulative argument; extended arguments require more than BaseParametersCount +
    /// 1 parameters.
    /// </summary>
    public static int BaseParametersCount = 4;

    /// <summary>
    /// Binds to the same native entry point as LantarioAggregateFFTProb, and only the UseLog10
    /// value passed differs.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateFFTProb_LIBCore", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false, PreserveSig = true)]
    public static extern byte LantarioAggregateFFTProb_LIBCore(out double rc, double[] x, int x_count, string lpstrFrequency, string lpstrSeverity, int[] Density = null, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null, int UseLog10=0);

    public LantarioAggregateFFTProb10()
    {
      // Same parameter layout as LantarioAggregateFFTProb: an array of x values first, then single
      // values.
      functionParameters = new ParameterInfo[]
      {
        new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
      };
    }

    public string Name { get { return functionName; } }

		ParameterInfo[] IFunction.Parameters
		{ get{return functionParameters; } }

		ParameterType IFunction.ReturnType
		{ get{ return ParameterType.Value; } }

		bool IFunction.Volatile { get { return false; } }

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      CDistrExtendedParams tr_params = null;
      double[] fX;
      int x_count;

      // fX and x_count are passed together so the native side knows how many x values to read.
      if (!CDigitsArray.InitSingleDimArray(parameters[0], out fX, out x_count))
      {
        return "Error: x is not valid";
      }

      // get expression strings of the distributions
      string s_freq = "";
      if ( !Utils.GetDistributionExpressionOnly(parameters[1], out s_freq) )
        return "Error: Frequency Distribution is not valid";

      string s_sev = "";
      if ( !Utils.GetDistributionExpressionOnly(parameters[2], out s_sev) )
        return "Error: Severity Distribution is not valid";

      // get integer that indicates the density count
      int[] density = {-1};
      // Density defaults to -1 when omitted or blank.
      if (parameters.Count > 3)
      {
        if(!Utils.param_is_missing(parameters[3]))
          if(!Utils.coerce_to_int(parameters[3], ref density[0]))
            return "Error: Density is not valid";
      }

      // Cumulative defaults to false unless the argument resolves otherwise.
      bool cumulative = false;
      if (parameters.Count > BaseParametersCount)
      {
        if (! Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
          return "Error: Cumulative is not valid";

        if (parameters.Count > BaseParametersCount+1)
        {
          tr_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
          if (!tr_params.ReflectDistribBounds())
            return tr_params.Error;
        }
      }

      // The flag is sent as a one-element int array, 1 for cumulative and 0 otherwise.
      int[] fcumulative = {cumulative ? 1:0};
      byte ModelRisk_RetCode = 0;
      double fres = 0;

      if (tr_params == null)
      {
        // The trailing 1 sets UseLog10 on this call path.
        ModelRisk_RetCode = LantarioAggregateFFTProb_LIBCore(out fres, fX, x_count, s_freq, s_sev,
                density, fcumulative,
                null, null, null, null,
                error_buffer, 1);
      }
      else
      {
        // The trailing 1 also sets UseLog10 here; the shift array is sent only when UseShiftValue
        // is set.
        ModelRisk_RetCode = LantarioAggregateFFTProb_LIBCore(out fres, fX, x_count, s_freq, s_sev,
                density, fcumulative,
                tr_params.pBoundsMode, tr_params.pMin, tr_params.pMax,
                tr_params.UseShiftValue ? tr_params.pShift : null,
                error_buffer, 1);
        tr_params = null;
      }

      // When the return code is 0, the error text left in error_buffer is returned instead of
      // fres.
      if(ModelRisk_RetCode == 0)
        return Utils.ReturnErrorStr(ref error_buffer);

      // The native side signals a zero probability with the EVALUATE_RET_ZERO_PROB value, and the
      // cell receives Utils.szero instead of that raw number.
      if (fres==Utils.EVALUATE_RET_ZERO_PROB)
        return Utils.szero;

      // process return value
      return fres;
    }

    string IFunction.GetName(CultureInfo culture)
    {
      return functionName;
    }
  }
}
