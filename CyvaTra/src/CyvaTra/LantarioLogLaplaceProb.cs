/*
 * Provides a spreadsheet function that converts an x range and the numbers alpha, beta and delta,
 * with an optional Cumulative flag and bound settings. It hands them to the native
 * LantarioLogLaplaceProb_Core routine and returns that routine's double result. Validation stops
 * at the first bad argument with an error text. Failures inside native code are reported through a
 * static byte buffer, so every call of this class reuses it.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Collections;
namespace CyvaTra;

public class LantarioLogLaplaceProb : ICustomFunction
{
    /// <summary>
    /// Number of required arguments (x, alpha, beta, delta). Optional arguments begin at this
    /// index.
    /// </summary>
    public static int BaseParametersCount = 4;

    private readonly ParameterInfo[] functionParameters;

    /// <summary>
    /// Writes its result to rc and returns 0 on failure. The trailing arrays default to null.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    static public extern Byte LantarioLogLaplaceProb_Core(
          out double rc
        , double[] x, int x_count
        , double alpha
        , double beta
        , double delta 
        , int[] pCumulative = null
        , int[] pBoundsMode = null
        , double[] pMin = null, double[] pMax = null
        , double[] pShiftValue = null, Byte[] error_bufer = null
        );

   private string functionName = "LantarioLogLaplaceProb";

    public LantarioLogLaplaceProb()
    {
        functionParameters = new ParameterInfo[]
        {
               new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
               new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
               new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
               new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
               new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
    }

    public string Name => functionName;

    ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
    ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }
    /// <summary>
    /// Non-volatile: the spreadsheet recalculates it only when its inputs change.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    /// <summary>
    /// Static, so one buffer is reused by every evaluation of this class.
    /// </summary>
    private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams pDistParams=null;

        // If the first argument cannot be turned into a double array and count, the call ends
        // here.
        if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x_array, out int x_count))
            return "Error: x is not valid";

        double alpha = 0;
        if (!Utils.coerce_to_double(parameters[1], ref alpha))
            return "Error: alpha is not valid";

        double beta = 0;
        if (!Utils.coerce_to_double(parameters[2], ref beta))
            return "Error: beta is not valid";

        double delta = 0;
        if (!Utils.coerce_to_double(parameters[3], ref delta))
            return "Error: delta is not valid";

        bool Cumulative = false;
        // Cumulative is read only with 5 or more arguments. Bound settings are built only with 6
        // or 7, from the whole list and start index 4.
        if (parameters.Count > LantarioLogLaplaceProb.BaseParametersCount)
        {
            if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
            if (parameters.Count > BaseParametersCount + 1)
            {
                pDistParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                if (!pDistParams.ReflectDistribBounds()) return pDistParams.Error;
            }
        }

        // Encoded as a one-element int array: 1 for cumulative, and 0 otherwise or when omitted.
        int[] pCumulative = new int[] { Cumulative ? 1 : 0 };

        Byte bSuccess=0;
        double rc = 0;
        if(pDistParams == null)
        {
            bSuccess = LantarioLogLaplaceProb_Core(out rc, x_array, x_count, alpha, beta, delta, pCumulative
                                                , null, null, null, null
                                                , error_buffer);
        }
        else
        {
              // Shift is passed only when UseShiftValue is set, else null.
              bSuccess = LantarioLogLaplaceProb_Core(out rc, x_array, x_count, alpha, beta, delta, pCumulative
                                                          , pDistParams.pBoundsMode
                                                          , pDistParams.pMin
                                                          , pDistParams.pMax
                                                          , pDistParams.UseShiftValue ? pDistParams.pShift : null
                                                          , error_buffer);
              pDistParams = null;
        }
        
        // Zero means the native routine failed, and ReturnErrorStr turns the shared buffer into
        // the text result.
        if(bSuccess == 0)
        {
            return Utils.ReturnErrorStr(ref error_buffer);
        }

        return rc;
    }

    /// <summary>
    /// Returns the same name whatever the culture.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)=> functionName;

}
