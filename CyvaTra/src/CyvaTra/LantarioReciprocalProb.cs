/*
 * Exposes the Reciprocal distribution as a spreadsheet function that forwards its arguments to a
 * native routine. Evaluate reads the x array and the a and b parameters, then an optional
 * cumulative flag. With still more arguments, it also reads extended bound and shift settings. The
 * native routine returns a status byte and writes its result through an out parameter. On failure,
 * the text the routine put in the class-wide error buffer becomes the function's result.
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
// File:        File_03_023_LantarioReciprocalProb.cs
//
// Description: Calculate the probability density for the Reciprocal Distribution function.
//
// *******************************************************************************************
public class LantarioReciprocalProb : ICustomFunction
{
    /// <summary>
    /// Zero from this call means failure, with the message written to error_bufer. The bound and
    /// shift arrays default to null when the caller has no extended settings.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioReciprocalProb_Core(
        out double rc,
        double[] x, int x_count,
        double a,
        double b,
        int[]? pCumulative = null,
        int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
        byte[]? error_bufer = null);

    /// <summary>
    /// Three leading arguments (x, a, b). The cumulative flag sits at index 3, and extended
    /// settings start after it.
    /// </summary>
    public static int BaseParametersCount = 3;

    /// <summary>
    /// Shared by all calls of this class. The native routine writes into it, and it is read only
    /// after a zero status.
    /// </summary>
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private string functionName = "LantarioReciprocalProb";

    public LantarioReciprocalProb()
    {
        // Three required arguments, then three optional ones: the cumulative flag and two slots
        // that end up with CDistrExtendedParams.
        functionParameters = [
               new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // x
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // a
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // b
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
    /// Not volatile, so recalculation happens only when an input changes.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    private readonly ParameterInfo[] functionParameters;

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams? pExtendendParams = null;

        /// PDF(x) for x 
        double[]? x_values;
        int x_values_count;
        // If x cannot be read, the call ends here with a text error.
        if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_values, out x_values_count))
            return "Error: x is not valid";

        double dblVal_a = 0;
        // a and b are each checked on their own, so the message names whichever one failed first.
        if (!Utils.coerce_to_double(parameters[1], ref dblVal_a))
            return "Error: a is not valid";

        double dblVal_b = 0;
        if (!Utils.coerce_to_double(parameters[2], ref dblVal_b))
            return "Error: b is not valid";

        bool fCumulative = false;

        // With exactly three arguments, nothing optional is read: the flag stays false and no
        // bounds are built.
        if (parameters.Count > BaseParametersCount)
        {
            if (!GetDefaultArgBool(parameters[LantarioReciprocalProb.BaseParametersCount], ref fCumulative))
                return "Error: Cumulative is not valid";

            if (parameters.Count > LantarioReciprocalProb.BaseParametersCount + 1)
            {
                // Built only when there are at least five arguments, for example x, a, b, the flag
                // and one more setting. It receives the full list and the base count.
                pExtendendParams = new CDistrExtendedParams(parameters, LantarioReciprocalProb.BaseParametersCount, false);
                // If the bounds cannot be applied, the error text held by the extended-settings
                // object is returned instead of a number.
                if (!pExtendendParams.ReflectDistribBounds())
                    return pExtendendParams.Error;
            }
        }

        // The native side takes the flag as a one-element int array holding 1 or 0.
        int[] pCumulative = new int[1] { fCumulative ? 1 : 0 };

        byte status = 0;
        double ret = 0;

        // This call leaves pBoundsMode, pMin, pMax and pShiftValue at their null defaults.
        if (pExtendendParams == null)
        {
            status = LantarioReciprocalProb_Core(out ret,
                    x_values, x_values_count,
                    dblVal_a,
                    dblVal_b,
                    pCumulative: pCumulative,
                    error_bufer: error_buffer);
        }
        else
        {
            // The shift array goes in only when UseShiftValue is true; otherwise it is replaced by
            // null.
            status = LantarioReciprocalProb_Core(out ret,
                 x_values, x_values_count,
                 dblVal_a,
                 dblVal_b,
                 pCumulative: pCumulative,
                 pBoundsMode: pExtendendParams.pBoundsMode, pMin: pExtendendParams.pMin, pMax: pExtendendParams.pMax, pShiftValue: pExtendendParams.UseShiftValue ? pExtendendParams.pShift : null,
                 error_bufer: error_buffer);

            pExtendendParams = null;
        }

        // Status zero: the message is read from the shared buffer and returned as text.
        if (status == 0)
            return ReturnErrorStr(ref error_buffer);

        // On success, the single double from ret is returned as the cell value.
        return ret;
    }

    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
}
