/*
 * Provides a spreadsheet function that reads s, d, m and pi as numbers and has a native library
 * produce the result, either as one value or as an array that fills the output range. An optional
 * fifth argument U is passed to the native code by reference. Arguments after U go to
 * CDistrExtendedParams, which checks bounds and can return a static value before any native call.
 * A zero native status is reported through the shared static error buffer, and in the scalar case
 * special extreme results are mapped to infinity markers.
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

  public class LantarioZIInvHypergeoU : ICustomFunction
  {
    private readonly ParameterInfo[] functionParameters;

    #region DFQ_Core defines

    /// <summary>
    /// Scalar native entry point: rc receives the value and U is passed by reference. The bound and
    /// shift arrays are null unless extended arguments were given.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioZIInvHypergeo_Core(out double rc,  double s, double d, double m,double pi, ref double U, Int32[] pBoundsMode = null,  Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

    /// <summary>
    /// Fills rc_len entries of the rc buffer supplied by the caller; Evaluate passes the output
    /// cell count as rc_len.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioZIInvHypergeoArray_Core(Double[] rc, Int32 rc_len, double s, double d, double m,double pi, ref double U, Int32[] pBoundsMode = null,  Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
    #endregion
    private string functionName = "LantarioZIInvHypergeoU";
    /// <summary>
    /// s, d, m and pi take indexes 0 to 3, which puts U at index 4 and any extended arguments from
    /// index 5 on.
    /// </summary>
    public static int BaseParametersCount = 4;

    /// <summary>
    /// One buffer shared by every call of this class: the native code writes failure text into it,
    /// and ReturnErrorStr turns that text into the result.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    public LantarioZIInvHypergeoU()
    {
      // Five non-optional slots (s, d, m, pi, U) followed by four optional extended ones. Empty
      // cells are not converted to zero.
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

    #region ParameterValue Evaluate
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
      CDistrExtendedParams pExtParams = null;

      // The base arguments are converted in order, and the first failure returns a message that
      // names that argument.
      double s = 0;
      if (!Utils.coerce_to_double(parameters[0], ref s)) return "Error: s is not valid";
      double d = 0;
      if (!Utils.coerce_to_double(parameters[1], ref d)) return "Error: d is not valid";
      double m = 0;
      if (!Utils.coerce_to_double(parameters[2], ref m)) return "Error: m is not valid";
      double pi = 0;
      if (!Utils.coerce_to_double(parameters[3], ref pi)) return "Error: pi is not valid";
      // When U is missing or empty it keeps the value -1, and that value goes to the native call.
      double U = -1;
      // Fewer than five arguments skip both the U lookup and the extended parsing, so pExtParams
      // stays null.
      if (parameters.Count >= (BaseParametersCount + 1))
      {
        if(!Utils.param_is_missing(parameters[BaseParametersCount]))
        {
          if(!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
        }

        // Only a sixth argument or more triggers extended parsing. With exactly five arguments, U
        // is read but pExtParams remains null.
        if(parameters.Count > BaseParametersCount + 1)  /// has parameters
        { 
          pExtParams = new CDistrExtendedParams(parameters,BaseParametersCount, false);
          // A bounds failure returns the parser's own error text.
          if (!pExtParams.ReflectDistribBounds()) return pExtParams.Error;
          // Both checks must hold before the static value replaces the native call.
          if (pExtParams.IsAllowedFixedTwister() && pExtParams.IsStaticValue()) return pExtParams.GetStaticValue();
        }
      }

      int rows; int cols;
      // Gives the number of cells in the output range and its rows and columns; a value of 1
      // selects the scalar branch.
      int nNumElements = Utils.GetOutputCellsCount(out rows, out cols, ref context);

      byte ret_code = 0;
      if (nNumElements == 1) /// output is not array
      {
        double rc;
        if (pExtParams == null) 
          ret_code = LantarioZIInvHypergeo_Core( out rc,  s,  d, m, pi, ref  U, null,null,null,null,-1,error_buffer);
        else
        { 
          // The shift array is included only when UseShiftValue is set; otherwise null is passed
          // in its place.
          ret_code = LantarioZIInvHypergeo_Core( out rc,  s,  d, m, pi, ref  U, pExtParams.pBoundsMode,  pExtParams.pMin, pExtParams.pMax, pExtParams.UseShiftValue?pExtParams.pShift:null,-1,error_buffer);
          pExtParams = null;
        }
        // On a zero status the result is the text from error_buffer, and rc is not used.
        if (ret_code == 0) return Utils.ReturnErrorStr(ref error_buffer);
        // Double.MaxValue and Double.MinValue are mapped to their markers before the general
        // infinity test.
        if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
        if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
        if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
        return rc;
      }
      else /// output is array
      {
        // Sized to the output cell count, which is also passed as rc_len, so the native call and
        // the copy loop agree on the length.
        double[] values = new double[nNumElements];
        if (pExtParams == null)
          ret_code = LantarioZIInvHypergeoArray_Core( values,  nNumElements, s,  d, m, pi, ref  U, null,null,null,null,-1,error_buffer);
        else
        {
          ret_code = LantarioZIInvHypergeoArray_Core( values, nNumElements, s,  d,m, pi, ref  U, pExtParams.pBoundsMode,  pExtParams.pMin, pExtParams.pMax,pExtParams.UseShiftValue?pExtParams.pShift:null,-1,error_buffer);
          pExtParams = null;
        }
        if (ret_code == 0) return Utils.ReturnErrorStr(ref error_buffer);

        CellValue[,] finalvalues = new CellValue[rows, cols];
        int ind = 0;
        // Row-major copy: in a 2x2 range, values[2] goes to row 1, column 0.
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
    /// Every culture gets the same name as the Name property.
    /// </summary>
    string IFunction.GetName(CultureInfo culture)
    {
      return functionName;
    }
    #endregion GetName


  }

}
