/*
 * Registers a four-parameter spreadsheet function that converts n, d, m and pi to numbers and has
 * a native library compute the result. An optional fifth argument U is passed by reference, and
 * any arguments after it are parsed by CDistrExtendedParams into bound and shift arrays. The size
 * of the caller's output range selects either the scalar native call or the array native call. The
 * array results are then laid into a rows-by-cols grid. A zero native status turns the shared
 * static error buffer into the returned error string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Linq.Expressions;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

  public class LantarioZIHypergeoU : ICustomFunction
  {
    private readonly ParameterInfo[] functionParameters;

    #region DFQ_Core defines

    /// <summary>
    /// Scalar native entry point: it writes one value to rc, takes U by reference, and receives the
    /// bound and shift arrays, which Evaluate sets to null when there are no extended arguments.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioZIHypergeo_Core(out double rc,  double n, double d, double m,double pi, ref double U, Int32[] pBoundsMode = null,  Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

    /// <summary>
    /// Array form that fills rc_len entries of the rc buffer supplied by the caller. Evaluate
    /// allocates that buffer with exactly the number of output cells.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioZIHypergeoArray_Core(Double[] rc, Int32 rc_len, double n, double d, double m,double pi, ref double U, Int32[] pBoundsMode = null,  Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

    #endregion
    private string functionName = "LantarioZIHypergeoU";

    /// <summary>
    /// Four base arguments (n, d, m, pi) occupy indexes 0 to 3, so U is read from index 4 and
    /// extended arguments begin at index 5.
    /// </summary>
    public static int BaseParametersCount = 4;

    public LantarioZIHypergeoU()
    {
      // Nine slots: five marked None (the four base arguments and U), then four optional extended
      // arguments. Empty cells are kept apart from zero.
      functionParameters = new ParameterInfo[] 
        {
          new ParameterInfo(ParameterType.Value,ParameterAttributes.None) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Value,ParameterAttributes.None) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Value,ParameterAttributes.None) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Value,ParameterAttributes.None) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Value,ParameterAttributes.None) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        };
    }

    public string Name { get { return functionName; } }
    ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
    ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
    bool IFunction.Volatile { get { return false; } }
    /// <summary>
    /// Static, so every evaluation of this class shares one buffer. Native calls fill it on
    /// failure, and ReturnErrorStr reads from it.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    #region ParameterValue Evaluate
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      CDistrExtendedParams pExtParams = null;

      // Each base argument is checked in order, and the first one that fails conversion ends the
      // call with its own message.
      double n = 0;
      if (!Utils.coerce_to_double(parameters[0], ref n)) return "Error: n is not valid";
      double d = 0;
      if (!Utils.coerce_to_double(parameters[1], ref d)) return "Error: d is not valid";
      double m = 0;
      if (!Utils.coerce_to_double(parameters[2], ref m)) return "Error: m is not valid";
      double pi = 0;
      if (!Utils.coerce_to_double(parameters[3], ref pi)) return "Error: pi is not valid";
      // U stays -1 when the fifth argument is absent or empty, and that -1 is what the native call
      // receives.
      double U = -1;
      if (parameters.Count >= (BaseParametersCount + 1))
      {
        if(!Utils.param_is_missing(parameters[BaseParametersCount]))
        {
          if(!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
        }

        // The extended parser runs only when at least one argument follows U: six or more
        // arguments build pExtParams, while exactly five leave it null.
        if(parameters.Count > BaseParametersCount + 1)  /// has parameters
        { 
          pExtParams = new CDistrExtendedParams(parameters,BaseParametersCount, false);
          // Invalid bounds stop evaluation and return the parser's error text.
          if (!pExtParams.ReflectDistribBounds()) return pExtParams.Error;
          // If the twister may be fixed and the value is static, that value is returned without
          // calling the native code.
          if (pExtParams.IsAllowedFixedTwister() && pExtParams.IsStaticValue()) return pExtParams.GetStaticValue();
        }
      }

      int rows; int cols;
      // For a single output cell this returns 1. For a 3x2 range it returns 6, with rows set to 3
      // and cols to 2.
      int nNumElements = Utils.GetOutputCellsCount(out rows, out cols, ref context);

      byte ret_code = 0;
      if (nNumElements == 1) /// output is not array
      {
        double rc;
        if (pExtParams == null) 
          ret_code = LantarioZIHypergeo_Core( out rc,  n,  d, m, pi, ref  U, null,null,null,null,-1,error_buffer);
        else
        { 
          // pShift is forwarded only when UseShiftValue is true; otherwise that slot is null.
          ret_code = LantarioZIHypergeo_Core( out rc,  n,  d, m, pi, ref  U, pExtParams.pBoundsMode,  pExtParams.pMin, pExtParams.pMax, pExtParams.UseShiftValue?pExtParams.pShift:null,-1,error_buffer);
          pExtParams = null;
        }
        // A status of 0 means the native call failed, so the error text is returned instead of rc.
        if (ret_code == 0) return Utils.ReturnErrorStr(ref error_buffer);
        // The sentinel extremes Double.MaxValue and Double.MinValue are checked first, and only
        // then any true infinity.
        if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
        if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
        if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
        return rc;
      }
      else /// output is array
      {
        double[] values = new double[nNumElements];
        if (pExtParams == null)
          ret_code = LantarioZIHypergeoArray_Core( values,  nNumElements, n,  d, m,pi, ref  U, null,null,null,null,-1,error_buffer);
        else
        {
          ret_code = LantarioZIHypergeoArray_Core( values, nNumElements, n,  d,m, pi, ref  U, pExtParams.pBoundsMode,  pExtParams.pMin, pExtParams.pMax,pExtParams.UseShiftValue?pExtParams.pShift:null,-1,error_buffer);
          pExtParams = null;
        }
        if (ret_code == 0) return Utils.ReturnErrorStr(ref error_buffer);

        // The array is copied row by row: in a 3x2 range, values[3] becomes finalvalues[1, 1].
        CellValue[,] finalvalues = new CellValue[rows, cols];
        int ind = 0;
        for (int r = 0; r < rows; r++)
        {
          for (int c = 0; c < cols; c++)
            finalvalues[r, c] = Utils.return_distrib_value(values[ind++]);
        }
        return finalvalues;      
      }
    }

    #endregion ParameterValue Evaluate

    #region GetName
    /// <summary>
    /// The name returned does not depend on the culture.
    /// </summary>
    string IFunction.GetName(CultureInfo culture)
    {
      return functionName;
    }
    #endregion GetName

  }

}
