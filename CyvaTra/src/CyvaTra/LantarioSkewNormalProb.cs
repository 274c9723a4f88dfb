/*
 * Exposes the skew-normal distribution as a spreadsheet function whose calculation runs in a
 * native routine. Evaluate reads the x array and three numbers (mu, sigma, alpha), then an
 * optional cumulative flag. If more arguments follow the flag, it reads bound and shift settings
 * through CDistrExtendedParams. The native routine signals success or failure with a status byte
 * and writes its result to an out parameter. On failure, the message from the class-wide error
 * buffer is returned as text.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using static CyvaTra.Utils;

namespace CyvaTra
{
// *******************************************************************************************
//
// File:        File_03_044_LantarioSkewNormalProb.cs
//
// Description: Calculate the probability density for the SkewNormal Distribution function.
//
// *******************************************************************************************
public class LantarioSkewNormalProb : ICustomFunction
{
    /// <summary>
    /// mu, sigma and alpha go in one after another as plain doubles. The status byte is zero on
    /// failure, and error_bufer then holds the reason.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioSkewNormalProb_Core(
     out double rc,
     double[] x, int x_count,
     double mu, double sigma, double alpha,
     int[]? pCumulative = null,
     int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
     byte[]? error_bufer = null);

    /// <summary>
    /// Four leading arguments (x, mu, sigma, alpha), so the cumulative flag is read from index 4.
    /// </summary>
    public static int BaseParametersCount = 4;

    /// <summary>
    /// One buffer reused by all calls of this class. It is written by the native routine and read
    /// only when that routine fails.
    /// </summary>
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private string functionName = "LantarioSkewNormalProb";

    public LantarioSkewNormalProb()
    {
        // Four required arguments, then the optional flag and two more optional slots used for
        // extended settings.
        functionParameters = [
               new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // x
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // mu
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // sigma
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // alpha
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Cumulative
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
       ];
    }

    // The name of the function as it will be displayed in Formula AutoComplete if your 
    // function is registered using the FunctionRepository.Register method.
    public string Name
    {
        get { return functionName; }
    }

    ParameterInfo[] IFunction.Parameters
    {
        get { return functionParameters; }
    }

    ParameterType IFunction.ReturnType
    {
        get { return ParameterType.Number; }
    }

    /// <summary>
    /// Not volatile, so the spreadsheet recalculates it only when its inputs change.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    private readonly ParameterInfo[] functionParameters;

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams? pExtendendParams = null;

        /// PDF(x) for x 
        double[]? x_values;
        int x_values_count;
        // If x cannot be read, the call stops with a text error before any parameter is converted.
        if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_values, out x_values_count))
            return "Error: x is not valid";

        double dblVal_mu = 0;
        // mu, sigma and alpha are converted in order, and the first one that fails returns its own
        // message.
        if (!coerce_to_double(parameters[1], ref dblVal_mu))
            return "Error: mu is not valid";

        double dblVal_sigma = 0;
        if (!coerce_to_double(parameters[2], ref dblVal_sigma))
            return "Error:  sigma is not valid";

        double dblVal_alpha = 0;
        if (!coerce_to_double(parameters[3], ref dblVal_alpha))
            return "Error:  alpha is not valid";

        bool fCumulative = false;

        // With exactly four arguments, the flag stays false and no bounds are set up.
        if (parameters.Count > BaseParametersCount)
        {
            if (!GetDefaultArgBool(parameters[LantarioSkewNormalProb.BaseParametersCount], ref fCumulative))
                return "Error: Cumulative is not valid";

            if (parameters.Count > LantarioSkewNormalProb.BaseParametersCount + 1)
            {
                // Built only with six or more arguments, for example x, mu, sigma, alpha, the flag
                // and one setting. The constructor is given the full list and the base count of 4.
                pExtendendParams = new CDistrExtendedParams(parameters, LantarioSkewNormalProb.BaseParametersCount, false);
                // If the bound settings cannot be applied, the settings object's error text is
                // returned without calling native code.
                if (!pExtendendParams.ReflectDistribBounds())
                    return pExtendendParams.Error;
            }
        }

        // The flag is packed into a one-element int array, 1 for cumulative and 0 otherwise.
        int[] pCumulative = new int[1] { fCumulative ? 1 : 0 };

        byte status = 0;
        double ret = 0;

        // With no extended settings, the call omits the bound and shift arrays, so they stay null.
        if (pExtendendParams == null)
        {
            status = LantarioSkewNormalProb_Core(out ret,
                    x_values, x_values_count,
                    dblVal_mu, dblVal_sigma, dblVal_alpha,
                    pCumulative: pCumulative,
                    error_bufer: error_buffer);
        }
        else
        {
            // Passes the bound arrays. The shift array is included only when UseShiftValue is
            // true.
            status = LantarioSkewNormalProb_Core(out ret,
                 x_values, x_values_count,
                 dblVal_mu, dblVal_sigma, dblVal_alpha,
                 pCumulative: pCumulative,
                 pBoundsMode: pExtendendParams.pBoundsMode, pMin: pExtendendParams.pMin, pMax: pExtendendParams.pMax, pShiftValue: pExtendendParams.UseShiftValue ? pExtendendParams.pShift : null,
                 error_bufer: error_buffer);

            pExtendendParams = null;
        }

        // A zero status means the native routine failed and left its message in error_buffer.
        if (status == 0)
            return ReturnErrorStr(ref error_buffer);

        // On success, the single double from ret is returned.
        return ret;
    }

    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
}
