/*
 * Exposes the Skellam distribution as a spreadsheet function backed by a native routine. Evaluate
 * reads the x array and the Lambda1 and Lambda2 parameters, then an optional cumulative flag. Any
 * arguments after the flag are turned into bound and shift settings by CDistrExtendedParams. The
 * native call returns a status byte and writes its result to an out parameter. When the status is
 * zero, the message in the class-wide error buffer is returned instead.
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
// File:        File_03_040_LantarioSkellamProb.cs
//
// Description: Calculate the probability density for the Skellam Distribution function.
//
// *******************************************************************************************
public class LantarioSkellamProb : ICustomFunction
{
    /// <summary>
    /// Returns zero on failure, with the reason left in error_bufer. Optional arrays not supplied
    /// by the caller stay null.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioSkellamProb_Core(
        out double rc,
        double[] x, int x_count,
        double Lambda1,
        double Lambda2,
        int[]? pCumulative = null,
        int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
        byte[]? error_bufer = null);

    /// <summary>
    /// x, Lambda1 and Lambda2 come first, so index 3 holds the cumulative flag.
    /// </summary>
    public static int BaseParametersCount = 3;

    /// <summary>
    /// Shared across every call of this class. The native routine writes its error text here, and
    /// it is read only when the status is zero.
    /// </summary>
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private string functionName = "LantarioSkellamProb";

    public LantarioSkellamProb()
    {
        // Three required arguments, followed by three optional ones: the flag and two settings
        // handed to CDistrExtendedParams.
        functionParameters = [
               new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // x
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // Lambda1
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // Lambda2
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
    /// Not volatile, so the function is re-run only when one of its arguments changes.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    private readonly ParameterInfo[] functionParameters;

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams? pExtendendParams = null;

        /// PDF(x) for x 
        double[]? x_values;
        int x_values_count;
        // If x cannot be read, the call returns a text error and stops.
        if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_values, out x_values_count))
            return "Error: x is not valid";

        double Lambda1 = 0;
        // Lambda1 and Lambda2 are converted one at a time, and the first one that fails decides
        // the message.
        if (!Utils.coerce_to_double(parameters[1], ref Lambda1))
            return "Error: Lambda1 is not valid";

        double Lambda2 = 0;
        if (!Utils.coerce_to_double(parameters[2], ref Lambda2))
            return "Error:  Lambda2 is not valid";

        bool fCumulative = false;

        // A three-argument call skips this block, so it is non-cumulative and has no bounds.
        if (parameters.Count > BaseParametersCount)
        {
            if (!GetDefaultArgBool(parameters[LantarioSkellamProb.BaseParametersCount], ref fCumulative))
                return "Error: Cumulative is not valid";

            if (parameters.Count > LantarioSkellamProb.BaseParametersCount + 1)
            {
                // Needs at least five arguments, for example x, Lambda1, Lambda2, the flag and one
                // setting. The whole list and the base count are passed in.
                pExtendendParams = new CDistrExtendedParams(parameters, LantarioSkellamProb.BaseParametersCount, false);
                // If the bound settings cannot be applied, the error text from the settings object
                // is returned without calling native code.
                if (!pExtendendParams.ReflectDistribBounds())
                    return pExtendendParams.Error;
            }
        }

        // Cumulative is sent as a one-element int array, 1 or 0.
        int[] pCumulative = new int[1] { fCumulative ? 1 : 0 };

        byte status = 0;
        double ret = 0;

        // Without extended settings, the native call gets only the base arguments and the flag, so
        // the bound and shift arrays stay null.
        if (pExtendendParams == null)
        {
            status = LantarioSkellamProb_Core(out ret,
                    x_values, x_values_count,
                    Lambda1,
                    Lambda2,
                    pCumulative: pCumulative,
                    error_bufer: error_buffer);
        }
        else
        {
            // Adds the bound arrays. The shift array is passed only if UseShiftValue is set, and
            // null is passed otherwise.
            status = LantarioSkellamProb_Core(out ret,
                 x_values, x_values_count,
                 Lambda1,
                 Lambda2,
                 pCumulative: pCumulative,
                 pBoundsMode: pExtendendParams.pBoundsMode, pMin: pExtendendParams.pMin, pMax: pExtendendParams.pMax, pShiftValue: pExtendendParams.UseShiftValue ? pExtendendParams.pShift : null,
                 error_bufer: error_buffer);

            pExtendendParams = null;
        }

        // On a zero status, the text the native side left in the buffer becomes the result.
        if (status == 0)
            return ReturnErrorStr(ref error_buffer);

        // Success returns the single double written to ret.
        return ret;
    }

    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
}
