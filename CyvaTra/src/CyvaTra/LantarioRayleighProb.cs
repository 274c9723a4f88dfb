/*
 * Exposes the Rayleigh distribution as a spreadsheet function, and the work itself is done by a
 * native routine. Evaluate reads the x array and the b parameter, then an optional cumulative
 * flag. When more arguments follow the flag, it gives them to CDistrExtendedParams, which supplies
 * bound and shift settings. The native call writes its result through an out parameter and returns
 * a status byte. On status zero, the message it left in the class-wide error buffer becomes the
 * returned text.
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
// File:        File_03_021_LantarioRayleighProb.cs
//
// Description: Calculate the probability density for the Rayleigh Distribution function
//
// *******************************************************************************************
public class LantarioRayleighProb : ICustomFunction
{
    /// <summary>
    /// Returns a status byte, where zero means failure and the message is in error_bufer. The
    /// optional bound and shift arrays stay null when no extended settings were given.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioRayleighProb_Core(
     out double rc,
     double []x, int x_count,
     double b,
     int[]? pCumulative = null,
     int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
     byte[]? error_bufer = null);

    /// <summary>
    /// Count of leading arguments (x and b). The argument at this index is the cumulative flag, and
    /// any arguments after it are extended settings.
    /// </summary>
    public static int BaseParametersCount = 2;

    /// <summary>
    /// One buffer shared by every call of this class. The native routine fills it, and it is read
    /// back only when that routine reports failure.
    /// </summary>
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private string functionName = "LantarioRayleighProb";

    public LantarioRayleighProb()
    {
        // Two required and three optional arguments. The optional slots after the cumulative flag
        // are passed on to CDistrExtendedParams rather than read here by position.
        functionParameters = [
               new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // x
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
        // If x cannot be read, evaluation stops with a text error before any native call.
        if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_values, out x_values_count))
            return "Error: x is not valid";

        double x = 0;
        // The b argument is held in a local named x, and that local is what goes to the native
        // routine as b.
        if (!coerce_to_double(parameters[1], ref x))
            return "Error: b is not valid";

        bool fCumulative = false;

        // With exactly two arguments, the flag stays false and no extended settings are built, so
        // (x, b) gives a plain non-cumulative call.
        if (parameters.Count > BaseParametersCount)
        {
            if (!GetDefaultArgBool(parameters[LantarioRayleighProb.BaseParametersCount], ref fCumulative))
                return "Error: Cumulative is not valid";

            if (parameters.Count > LantarioRayleighProb.BaseParametersCount + 1)
            {
                // Reached only with four or more arguments, for example x, b, the flag and one
                // more. The constructor gets the whole list together with the base count.
                pExtendendParams = new CDistrExtendedParams(parameters, LantarioRayleighProb.BaseParametersCount, false);
                // If the bound settings cannot be applied, that object's error text is returned
                // and native code is never called.
                if (!pExtendendParams.ReflectDistribBounds())
                    return pExtendendParams.Error;
            }
        }

        // The flag goes in as a one-element int array, 1 for cumulative and 0 otherwise, in the
        // same array form as the other optional native arguments.
        int[] pCumulative = new int[1] { fCumulative ? 1 : 0 };

        byte status = 0;
        double ret = 0;

        // Without extended settings, the bound and shift arguments keep their null defaults.
        if (pExtendendParams == null)
        {
            status = LantarioRayleighProb_Core(out ret,
                    x_values, x_values_count,
                    x,
                    pCumulative: pCumulative,
                    error_bufer: error_buffer);
        }
        else
        {
            // The shift array is passed only when UseShiftValue is set; otherwise null takes its
            // place.
            status = LantarioRayleighProb_Core(out ret,
                 x_values, x_values_count,
                 x,
                 pCumulative: pCumulative,
                 pBoundsMode: pExtendendParams.pBoundsMode, pMin: pExtendendParams.pMin, pMax: pExtendendParams.pMax, pShiftValue: pExtendendParams.UseShiftValue ? pExtendendParams.pShift : null,
                 error_bufer: error_buffer);

            pExtendendParams = null;
        }

        // A zero status means the native side failed and wrote its message into error_buffer.
        if (status == 0)
            return ReturnErrorStr(ref error_buffer);

        return ret;
    }

    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
}
