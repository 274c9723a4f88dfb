/*
 * Supplies a spreadsheet function that turns an x range, the numbers alpha and beta, an optional
 * Cumulative flag and bound settings into arguments for the native LantarioLogisticProb_Core
 * routine. It returns the double that routine computes. The first invalid argument ends evaluation
 * with an error text. Native failures are reported through a static byte buffer that every call of
 * this class reuses.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Collections;
namespace CyvaTra;

public class LantarioLogisticProb : ICustomFunction
{
    /// <summary>
    /// Count of required arguments (x, alpha, beta). It is also the index of Cumulative and the
    /// start index passed to CDistrExtendedParams.
    /// </summary>
    public static int BaseParametersCount = 3;
    private readonly ParameterInfo[] functionParameters;

    /// <summary>
    /// Returns 0 on failure and writes its result to rc. Unused bound arrays may be null.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    static public extern Byte LantarioLogisticProb_Core(
          out double rc
        , double[] x, int x_count
        , double alpha
        , double beta
        , int[] pCumulative = null
        , int[] pBoundsMode = null
        , double[] pMin = null, double[] pMax = null
        , double[] pShiftValue = null, Byte[] error_bufer = null
        );

   private string functionName = "LantarioLogisticProb";

    public LantarioLogisticProb()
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
    /// <summary>
    /// Non-volatile, so it is recalculated only when its inputs change.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams pDistParams=null;

        // x is converted to a double array with its element count, which the native call takes as
        // a pair.
        if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x_array, out int x_count))
            return "Error: x is not valid";

        double alpha = 0;
        if (!Utils.coerce_to_double(parameters[1], ref alpha))
            return "Error: alpha is not valid";

        double beta = 0;
        if (!Utils.coerce_to_double(parameters[2], ref beta))
            return "Error: beta is not valid";

        bool Cumulative = false;
        // Example: 4 arguments read only Cumulative, from index 3. Because 5 > 4, 5 or 6 arguments
        // also build bound settings.
        if (parameters.Count > LantarioLogisticProb.BaseParametersCount)
        {
            if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
            if (parameters.Count > BaseParametersCount + 1)
            {
                pDistParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                if (!pDistParams.ReflectDistribBounds()) return pDistParams.Error;
            }
        }

        // The flag is sent as a one-element int array, 1 or 0, and stays 0 when omitted.
        int[] pCumulative = new int[] { Cumulative ? 1 : 0 };

        Byte bSuccess=0;
        double rc = 0;
        if(pDistParams == null)
        {
            bSuccess = LantarioLogisticProb_Core(out rc, x_array, x_count, alpha, beta, pCumulative
                                                , null, null, null, null
                                                , error_buffer);
        }
        else
        {
              // pShift is passed only if UseShiftValue is set, otherwise null.
              bSuccess = LantarioLogisticProb_Core(out rc, x_array, x_count, alpha, beta, pCumulative
                                                          , pDistParams.pBoundsMode
                                                          , pDistParams.pMin
                                                          , pDistParams.pMax
                                                          , pDistParams.UseShiftValue ? pDistParams.pShift : null
                                                          , error_buffer);
              pDistParams = null;
        }
        
        // A zero byte signals failure, and ReturnErrorStr builds the text result from the shared
        // buffer.
        if(bSuccess == 0)
        {
            return Utils.ReturnErrorStr(ref error_buffer);
        }

        return rc;
    }

    /// <summary>
    /// The culture argument is ignored, so the name is the same in every locale.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)=> functionName;

}
