/*
 * Backs a spreadsheet function that reads an x range, the three numbers alpha, beta and lambda, an
 * optional Cumulative flag and optional bound settings. It returns the double computed by the
 * native LantarioLogGammaProb_Core routine. Each argument is checked in order, and the first
 * invalid one ends the call with an error text. Which of two native calls runs depends on whether
 * bound settings were built.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Collections;
namespace CyvaTra;

public class LantarioLogGammaProb : ICustomFunction
{
    /// <summary>
    /// Four required arguments (x, alpha, beta, lambda), so index 4 is Cumulative and the start
    /// index for CDistrExtendedParams.
    /// </summary>
    public static int BaseParametersCount = 4;

    private readonly ParameterInfo[] functionParameters;

    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    static public extern Byte LantarioLogGammaProb_Core(
          out double rc
        , double[] x, int x_count
        , double alpha
        , double beta 
        , double lambda 
        , int[] pCumulative = null
        , int[] pBoundsMode = null
        , double[] pMin = null, double[] pMax = null
        , double[] pShiftValue = null, Byte[] error_bufer = null
        );

   private string functionName = "LantarioLogGammaProb";

    public LantarioLogGammaProb()
    {
        // Seven slots: x as a reference, three required doubles and three optional ones. Empty
        // cells are not converted to zero.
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
    bool IFunction.Volatile { get { return false; } }

    private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams pDistParams=null;

        // Turns the first argument into a double array and its element count, and both are passed
        // on to native code.
        if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x_array, out int x_count))
            return "Error: x is not valid";

        double alpha = 0;
        if (!Utils.coerce_to_double(parameters[1], ref alpha))
            return "Error: alpha is not valid";

        double beta = 0;
        if (!Utils.coerce_to_double(parameters[2], ref beta))
            return "Error: beta is not valid";

        double lambda = 0;
        if (!Utils.coerce_to_double(parameters[3], ref lambda))
            return "Error: lambda is not valid";

        bool Cumulative = false;
        // For example, with 5 arguments, 5 > 4 reads Cumulative from index 4, but 5 > 5 fails, so
        // no bound settings are built. With 6 or 7 arguments they are built as well.
        if (parameters.Count > LantarioLogGammaProb.BaseParametersCount)
        {
            if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";

            if (parameters.Count > BaseParametersCount + 1)
            {
                pDistParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                // If the bound settings do not hold, their error text is returned and native code
                // is never called.
                if (!pDistParams.ReflectDistribBounds()) return pDistParams.Error;
            }
        }

        int[] pCumulative = new int[] { Cumulative ? 1 : 0 };

        Byte bSuccess=0;
        double rc = 0;
        if(pDistParams == null)
        {
            // Without bound settings, the bound mode, min, max and shift arrays all go as null.
            bSuccess = LantarioLogGammaProb_Core(out rc, x_array, x_count, alpha, beta, lambda, pCumulative
                                                , null, null, null, null
                                                , error_buffer);
        }
        else
        {
              bSuccess = LantarioLogGammaProb_Core(out rc, x_array, x_count, alpha, beta, lambda, pCumulative
                                                          , pDistParams.pBoundsMode
                                                          , pDistParams.pMin
                                                          , pDistParams.pMax
                                                          , pDistParams.UseShiftValue ? pDistParams.pShift : null
                                                          , error_buffer);
              pDistParams = null;
        }
        
        // A zero byte from native code means failure. The message is then taken from the static
        // buffer this class shares across all calls.
        if(bSuccess == 0)
        {
            return Utils.ReturnErrorStr(ref error_buffer);
        }

        return rc;
    }

    /// <summary>
    /// Culture is ignored, so the name is the same in every locale.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)=> functionName;

}
