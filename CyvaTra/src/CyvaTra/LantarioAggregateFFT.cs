/*
 * Evaluates the LantarioAggregateFFT spreadsheet function by validating frequency and severity
 * distribution expressions, an optional density count, an optional U value and optional extended
 * bound/shift arguments, then calling the native ModelRisk core library. When the formula occupies
 * one cell, the scalar entry point is called and special extreme results are mapped to the
 * infinity markers in Utils. When it spans several cells, the array entry point fills one buffer
 * that is then laid out row by row into a CellValue grid. Errors reported by the native call are
 * read back from a shared static error buffer.
 */
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
  public class LantarioAggregateFFT : ICustomFunction
  {
    /// <summary>
    /// Shared by every instance and every call: each native call writes its error text here, and
    /// Utils.ReturnErrorStr reads it back only when the return code is 0.
    /// </summary>
    static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioAggregateFFT";

    /// <summary>
    /// Index of the U argument. Extended bound/shift arguments are only considered when more than
    /// BaseParametersCount + 1 parameters are supplied.
    /// </summary>
    public static int BaseParametersCount = 3;

    /// <summary>
    /// Scalar entry point; returns 0 on failure. Density, pU and the bound/shift arrays are passed
    /// as arrays so the native side receives pointers, and null means the option is absent.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateFFT_LIBCore", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false, PreserveSig = true)]
    public static extern byte LantarioAggregateFFT_LIBCore(out double rc, string lpstrFrequency, string lpstrSeverity, int[] Density = null, double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

    /// <summary>
    /// Array entry point: fills rc with rc_len values in one call; same failure convention as the
    /// scalar entry point.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateFFT_Array_LIBCore", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = false, PreserveSig = true)]
    public static extern byte LantarioAggregateFFT_Array_LIBCore(double[] rc, int rc_len, string lpstrFrequency, string lpstrSeverity, int[] Density = null, double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

    public LantarioAggregateFFT()
    {
      // Argument order: frequency, severity (both required), then density, U and the extended
      // bound/shift arguments.
      functionParameters = new ParameterInfo[]
      {
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
      };
    }

    public string Name { get { return functionName; } }

    ParameterInfo[] IFunction.Parameters
    { get{return functionParameters; } }

    ParameterType IFunction.ReturnType
    { get{ return ParameterType.Value; } }

    /// <summary>
    /// Volatile, so the spreadsheet recalculates the function on every recalculation even when no
    /// input changes.
    /// </summary>
    bool IFunction.Volatile { get { return true; } }

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      CDistrExtendedParams tr_params = null;

      // get expression strings of the distributions
      string s_freq = "";
      // Only the distribution expression text is extracted here; it is passed to the native engine
      // as a string.
      if ( ! Utils.GetDistributionExpressionOnly(parameters[0], out s_freq) )
        return "Error: Frequency Distribution is not valid";

      string s_sev = "";
      if ( ! Utils.GetDistributionExpressionOnly(parameters[1], out s_sev) )
        return "Error: Severity Distribution is not valid";

      // get integer that indicates the density count
      int[] density = {-1};
      // Density stays -1 when omitted or left blank, which the native side receives as "not
      // specified".
      if (parameters.Count >= 3)
      {
        if(!Utils.param_is_missing(parameters[2]))
          if(!Utils.coerce_to_int(parameters[2], ref density[0]))
            return "Error: Density is not valid";
      }

      // -1 is the placeholder for an absent U and reaches the native call unchanged through rand.
      double u_base = -1;
      if (parameters.Count > BaseParametersCount)
      {
        if(!Utils.param_is_missing(parameters[BaseParametersCount]))
        {
          if(!Utils.coerce_to_double(parameters[BaseParametersCount], ref u_base))
            return "Error: U is not valid";
        }

        if (parameters.Count > BaseParametersCount+1)
        {
          // The extended-argument parser receives the whole parameter list with
          // BaseParametersCount, and false distinguishes this evaluating use from the
          // formula-building use in LantarioAggregateFFTObject.
          tr_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
          if (!tr_params.ReflectDistribBounds())
            return tr_params.Error;

          // When the extended arguments allow a fixed twister and resolve to a static value, that
          // value is returned at once and the native library is never called.
          if (tr_params.IsAllowedFixedTwister())
            if(tr_params.IsStaticValue())
              return tr_params.GetStaticValue();
        }
      }

      int rowCount = 1, colCount = 1, rc_total_cnt;
      // Gives the number of cells covered by the calling formula and its row and column
      // dimensions, which decide between the scalar and array paths below.
      rc_total_cnt = Utils.GetOutputCellsCount(out rowCount, out colCount, ref context);

      // A one-element array lets the native side read U through a pointer.
      double[] rand = {u_base};
      byte ModelRisk_RetCode;

      if(rc_total_cnt == 1)
      {
        // return value is a scalar
        double trial_res=0;

        if (tr_params == null)
        {
          // Without extended arguments, all bound and shift pointers are null, and idTwister is -1
          // on every path.
          ModelRisk_RetCode = LantarioAggregateFFT_LIBCore(out trial_res, s_freq, s_sev,
                density,
                rand, // single element array that should be already initialised with the first RND
                null, null, null, null, -1,
                error_buffer);
        }
        else
        {
          // The shift array is passed only when UseShiftValue is set; otherwise that pointer is
          // null while bounds still apply.
          ModelRisk_RetCode = LantarioAggregateFFT_LIBCore(out trial_res, s_freq, s_sev,
                density,
                rand, // single element array that should be already initialised with the first RND
                tr_params.pBoundsMode, tr_params.pMin, tr_params.pMax, tr_params.UseShiftValue ? tr_params.pShift : null,
                -1,
                error_buffer);
          tr_params = null;
        }

        rand = null;

        if(ModelRisk_RetCode == 0)
          return Utils.ReturnErrorStr(ref error_buffer);

        // process return value
        if(trial_res == double.MaxValue)
          return Utils.INFINITE_POSITIVE;

        if(trial_res == double.MinValue)
          return Utils.INFINITE_NEGATIVE;

        if(Utils.is_infinity(trial_res))
          return Utils.INFINITE_ALL;

        return trial_res;
      }

      // return value is an array
      double[] res_array = new double[rc_total_cnt];

      if (tr_params == null)
      {
        ModelRisk_RetCode = LantarioAggregateFFT_Array_LIBCore(res_array, rc_total_cnt, s_freq, s_sev,
                density,
                rand, // single element array that should be already initialised with the first RND
                null, null, null, null, -1,
                error_buffer);
      }
      else
      {
        ModelRisk_RetCode = LantarioAggregateFFT_Array_LIBCore(res_array, rc_total_cnt, s_freq, s_sev,
                density,
                rand, // single element array that should be already initialised with the first RND
                tr_params.pBoundsMode, tr_params.pMin, tr_params.pMax, tr_params.UseShiftValue ? tr_params.pShift : null,
                -1,
                error_buffer);
        tr_params = null;
      }

      rand = null;

      if(ModelRisk_RetCode == 0)
        return Utils.ReturnErrorStr(ref error_buffer);

      CellValue[,] dst_arr = new CellValue[rowCount, colCount];

      // kkk walks res_array in row-major order, matching the nested loops over rows then columns.
      int kkk = 0;
      for (int i = 0; i < rowCount; i++)
        for (int j = 0; j < colCount; j++)
          dst_arr[i, j] = Utils.return_distrib_value(res_array[kkk++]);

      // Each element passes through Utils.return_distrib_value rather than being stored raw,
      // unlike the scalar path's explicit infinity checks.
      return dst_arr;
   }

    string IFunction.GetName(CultureInfo culture)
    {
      return functionName;
    }
  }
}
