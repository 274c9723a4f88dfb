/*
 * Implements a spreadsheet function that passes an x range, a single number theta, an optional
 * Cumulative flag and optional bound settings to the native LantarioLogarithmicProb_Core routine.
 * It returns that routine's double result. Arguments are validated in order before any native
 * call, with an error text for the first failure. A zero result byte from native code is turned
 * into an error text read from a static buffer.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Collections;
namespace CyvaTra;

public class LantarioLogarithmicProb : ICustomFunction
{
    /// <summary>
    /// Two required arguments (x, theta), so Cumulative sits at index 2.
    /// </summary>
    public static int BaseParametersCount = 2;
    private readonly ParameterInfo[] functionParameters;

    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    static public extern Byte LantarioLogarithmicProb_Core(
          out double rc
        , double[] x, int x_count
        , double theta 
        , int[] pCumulative = null
        , int[] pBoundsMode = null
        , double[] pMin = null, double[] pMax = null
        , double[] pShiftValue = null, Byte[] error_bufer = null
        );

   private string functionName = "LantarioLogarithmicProb";

    public LantarioLogarithmicProb()
    {
        // Five slots: x as a reference, theta required and three optional doubles. Empty cells are
        // kept empty rather than made zero.
        functionParameters = new ParameterInfo[]
        {
               new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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

    private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams pDistParams=null;

        if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x_array, out int x_count))
            return "Error: x is not valid";

        double theta = 0;
        if (!Utils.coerce_to_double(parameters[1], ref theta))
            return "Error: theta is not valid";

        bool Cumulative = false;
        // With 3 arguments, only Cumulative is read. With 4 or 5, 4 > 3 holds, so bound settings
        // are also built from the argument list starting at index 2.
        if (parameters.Count > LantarioLogarithmicProb.BaseParametersCount)
        {
            if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
            if (parameters.Count > BaseParametersCount + 1)
            {
                pDistParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                // Bound settings that fail their check return their own error text before native
                // code runs.
                if (!pDistParams.ReflectDistribBounds()) return pDistParams.Error;
            }
        }

        // One-element int array: 1 when Cumulative is set, 0 when it is clear or omitted.
        int[] pCumulative = new int[] { Cumulative ? 1 : 0 };

        Byte bSuccess=0;
        double rc = 0;
        // No bound settings: bound mode, min, max and shift all go as null.
        if(pDistParams == null)
        {
            bSuccess = LantarioLogarithmicProb_Core(out rc, x_array, x_count, theta, pCumulative
                                                , null, null, null, null
                                                , error_buffer);
        }
        else
        {
              // Shift is sent only when UseShiftValue is set, and null otherwise.
              bSuccess = LantarioLogarithmicProb_Core(out rc, x_array, x_count, theta, pCumulative
                                                          , pDistParams.pBoundsMode
                                                          , pDistParams.pMin
                                                          , pDistParams.pMax
                                                          , pDistParams.UseShiftValue ? pDistParams.pShift : null
                                                          , error_buffer);
              pDistParams = null;
        }
        
        // Zero from native code means failure, and the message comes from the buffer shared by all
        // calls of this class.
        if(bSuccess == 0)
        {
            return Utils.ReturnErrorStr(ref error_buffer);
        }

        return rc;
    }

    string IFunction.GetName(System.Globalization.CultureInfo culture)=> functionName;

}
