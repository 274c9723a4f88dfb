/*
 * Exposes a spreadsheet function that reads its cell arguments and passes them to a native
 * library, which produces either one value or a whole range of values. Evaluate converts p and pi
 * to numbers and reads an optional U. When more arguments follow U, it builds a
 * CDistrExtendedParams object that supplies bounds and a shift. The number of cells in the
 * caller's output range then decides whether the scalar or the array native entry point is used.
 * Both entry points signal failure with a zero status and write their message into the static
 * error_buffer, which Evaluate turns into a string result.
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

  public class LantarioZIGeometricU : ICustomFunction
  {
    private readonly ParameterInfo[] functionParameters;

    #region DFQ_Core defines
    /// <summary>
    /// Scalar native entry point: it writes one result to rc and takes U by reference. Evaluate
    /// passes null for the bound and shift arrays when the call has no extended arguments.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioZIGeometric_Core( out double rc, double p, double pi, ref double U, Int32[] pBoundsMode = null,  Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1,  byte[] error_bufer = null);

    /// <summary>
    /// Array variant that fills rc_len entries of a buffer the caller allocates; Evaluate sizes
    /// that buffer to the output cell count.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioZIGeometricArray_Core( Double[] rc, Int32 rc_len, double p, double pi, ref double U, Int32[] pBoundsMode = null,  Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
    #endregion
  
    /// <summary>
    /// Shared by all calls of this class: the native calls write failure text here, and
    /// Utils.ReturnErrorStr reads it back.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Number of arguments before U. With p at index 0 and pi at index 1, U sits at index 2 and any
    /// extended arguments start at index 3.
    /// </summary>
    public static int BaseParametersCount = 2;

    public LantarioZIGeometricU()
    {
      // Seven value slots: p, pi, U, then four optional extended arguments.
      // ConvertEmptyValueToZero is false so that an empty cell is not read as 0.
      functionParameters = new ParameterInfo[] 
        {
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

      #region reflect basic input parameters
      double p = 0;
      if (!Utils.coerce_to_double(parameters[0], ref p)) return "Error: p is not valid";
      double pi = 0;
      if (!Utils.coerce_to_double(parameters[1], ref pi)) return "Error: pi is not valid";
      // -1 is sent to the native call whenever U is absent or left empty.
      double U = -1;
      if (parameters.Count >= (BaseParametersCount + 1))
      {
        if(!Utils.param_is_missing(parameters[BaseParametersCount]))
        {
          if(!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))  return "Error: U is not valid";
        }

        // Extended arguments exist only after U. With two base arguments, a call with four or more
        // arguments builds pExtParams, while a call with three leaves it null.
        if(parameters.Count > BaseParametersCount + 1)  /// has parameters
        { 
          pExtParams = new CDistrExtendedParams(parameters,BaseParametersCount, false);
          if (!pExtParams.ReflectDistribBounds()) return pExtParams.Error;
          // When both checks pass, the precomputed static value is returned and no native call is
          // made.
          if (pExtParams.IsAllowedFixedTwister() && pExtParams.IsStaticValue()) return pExtParams.GetStaticValue();
        }
      }
      #endregion reflect basic input parameters 
      int rows; int cols;
      // The shape of the output range picks the path: a single cell uses the scalar call, while a
      // 2x3 range gives nNumElements 6 and uses the array call.
      int nNumElements = Utils.GetOutputCellsCount(out rows, out cols, ref context);

      byte ret_code = 0;
      if (nNumElements == 1) /// output is not array
      {
        double rc;
        if (pExtParams == null) 
          ret_code = LantarioZIGeometric_Core( out rc,  p,  pi, ref  U, null,null,null,null,-1,error_buffer);
        else
        { 
          // The shift array is passed only when UseShiftValue is set. Otherwise null goes in that
          // slot, as it does for every slot in the plain call.
          ret_code = LantarioZIGeometric_Core( out rc,  p,  pi, ref  U, pExtParams.pBoundsMode,  pExtParams.pMin, pExtParams.pMax, pExtParams.UseShiftValue?pExtParams.pShift:null,-1,error_buffer);
          pExtParams = null;
        }
        // A zero status means the call failed, so rc is ignored and the text from error_buffer is
        // returned instead.
        if (ret_code == 0) return Utils.ReturnErrorStr(ref error_buffer);
        // Double.MaxValue and Double.MinValue are tested before is_infinity, so these finite
        // extremes map to their own infinity markers.
        if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
        if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
        else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
        return rc;
      }
      else /// output is array
      {
        double[] values = new double[nNumElements];
        if (pExtParams == null)
          ret_code = LantarioZIGeometricArray_Core( values,  nNumElements, p,  pi, ref  U, null,null,null,null,-1,error_buffer);
        else
        {
          ret_code = LantarioZIGeometricArray_Core( values, nNumElements, p,  pi, ref  U, pExtParams.pBoundsMode,  pExtParams.pMin, pExtParams.pMax,pExtParams.UseShiftValue?pExtParams.pShift:null,-1,error_buffer);
          pExtParams = null;
        }
        if (ret_code == 0) return Utils.ReturnErrorStr(ref error_buffer);

        CellValue[,] finalvalues = new CellValue[rows, cols];
        int ind = 0;
        // Values fill the range row by row: in a 2x3 range, values[4] lands at row 1, column 1.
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
    /// Returns the same name as Name for every culture.
    /// </summary>
    string IFunction.GetName(CultureInfo culture)
    {
      return functionName;
    }
    #endregion GetName


    /// <summary>
    /// Field initializers run before the constructor body, so Name already has this value even
    /// though the field is declared last.
    /// </summary>
    private string functionName = "LantarioZIGeometricU";

  }

}
