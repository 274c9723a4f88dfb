/*
 * Evaluates a spreadsheet function. It converts an x range, the numbers a and b, and an optional
 * Cumulative flag and bound settings, then passes them to the native LantarioLifetimeExpProb_Core
 * routine and returns its double result. Evaluate checks the arguments in order and returns an
 * error text at the first invalid one. When the native routine fails, the message is read from a
 * byte buffer that every call of this class shares.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Collections;
namespace CyvaTra;

public class LantarioLifetimeExpProb : ICustomFunction
{
    /// <summary>
    /// Count of required arguments (x, a, b). It is also the index of Cumulative and the start
    /// index given to CDistrExtendedParams.
    /// </summary>
    public static int BaseParametersCount = 3;
    private readonly ParameterInfo[] functionParameters;

    /// <summary>
    /// Returns 0 on failure. The bound and shift arrays may be null when no bound settings apply.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    static public extern Byte LantarioLifetimeExpProb_Core(
          out double rc
        , double[] x, int x_count
        , double a, double b
        , int[] pCumulative = null
        , int[] pBoundsMode = null
        , double[] pMin = null, double[] pMax = null
        , double[] pShiftValue = null, Byte[] error_bufer = null
        );

   private string functionName = "LantarioLifetimeExpProb";

    public LantarioLifetimeExpProb()
    {
        functionParameters = new ParameterInfo[]
        {
               new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
    bool IFunction.Volatile { get { return false; } }

    /// <summary>
    /// A single static buffer is reused by every evaluation: the failed native call's message is
    /// taken from it by ReturnErrorStr.
    /// </summary>
    private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams pDistParams=null;

        if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x_array, out int x_count))
            return "Error: x is not valid";

        double a = 0;
        if (!Utils.coerce_to_double(parameters[1], ref a))
            return "Error: a is not valid";

        double b = 0;
        if (!Utils.coerce_to_double(parameters[2], ref b))
            return "Error: b is not valid";

        bool Cumulative = false;
        // With 4 arguments, only Cumulative at index 3 is read and the bound arrays stay null.
        // With 5 or more, 5 > 4 holds, so bound settings are also built from the argument list
        // starting at index 3.
        if (parameters.Count > LantarioLifetimeExpProb.BaseParametersCount)
        {
            if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
            if (parameters.Count > BaseParametersCount + 1)
            {
                pDistParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                if (!pDistParams.ReflectDistribBounds()) return pDistParams.Error;
            }
        }

        // Cumulative goes to native code as a one-element int array: 1 if set, else 0, including
        // when it is omitted.
        int[] pCumulative = new int[] { Cumulative ? 1 : 0 };

        Byte bSuccess=0;
        double rc = 0;
        if(pDistParams == null)
        {
            bSuccess = LantarioLifetimeExpProb_Core(out rc, x_array, x_count, a, b, pCumulative
                                                , null, null, null, null
                                                , error_buffer);
        }
        else
        {
              // The shift array is sent only when UseShiftValue is set. Otherwise it is null even
              // though bounds are given.
              bSuccess = LantarioLifetimeExpProb_Core(out rc, x_array, x_count, a, b, pCumulative
                                                          , pDistParams.pBoundsMode
                                                          , pDistParams.pMin
                                                          , pDistParams.pMax
                                                          , pDistParams.UseShiftValue ? pDistParams.pShift : null
                                                          , error_buffer);
              pDistParams = null;
        }
        
        // A zero byte means the native routine failed, so its buffered message becomes the text
        // result.
        if(bSuccess == 0)
        {
            return Utils.ReturnErrorStr(ref error_buffer);
        }

        return rc;
    }

    string IFunction.GetName(System.Globalization.CultureInfo culture)=> functionName;

}
