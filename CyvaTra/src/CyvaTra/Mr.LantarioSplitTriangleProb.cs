/*
 * Defines a spreadsheet function that parses seven required arguments, x plus low, medium, high,
 * lowP, mediumP and highP, and forwards them to the native routine LantarioSplitTriangleProb_Core.
 * Up to three optional arguments follow: a Cumulative flag and then the inputs gathered by
 * CDistrExtendedParams. Evaluate checks the arguments strictly in slot order and returns a message
 * at the first bad one, so the core only sees fully coerced doubles. The core's status byte
 * decides whether its result or the text in the shared static error buffer becomes the cell value.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet.Functions;
using NLog.Targets;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra;

public class LantarioSplitTriangleProb : ICustomFunction
{
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Seven required slots, so index 7 holds Cumulative, and the same offset is handed to
    /// CDistrExtendedParams; changing the required list means changing this value too.
    /// </summary>
    public static int BaseParametersCount = 7;

    [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSplitTriangleProb_Core", CharSet = CharSet.Unicode)]
    public static extern byte LantarioSplitTriangleProb_Core(out double rc,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] x,
        int x_count, double low, double medium, double high, double lowP, double mediumP, double highP,
        [In][Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[]? pCumulative = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[]? pBoundsMode = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pMin = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pMax = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pShiftValue = null,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[]? error_bufer = null);
    /// <summary>
    /// Class-wide buffer passed to every core call; its contents are only read back, through
    /// Utils.ReturnErrorStr, when the core returns 0.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    string functionName = "LantarioSplitTriangleProb";
    public string Name => functionName;

    public LantarioSplitTriangleProb()
    {
        // Ten slots, seven required and three optional; ConvertEmptyValueToZero = false stops
        // blank cells from being taken as zeros for any numeric input.
        functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }, 
            new ParameterInfo(ParameterType.Number) { ConvertEmptyValueToZero = false }, 
            new ParameterInfo(ParameterType.Number) { ConvertEmptyValueToZero = false }, 
            new ParameterInfo(ParameterType.Number) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Number) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Number) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Number) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Number , ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, 
            new ParameterInfo(ParameterType.Number , ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Number , ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
        };
    }

    ParameterInfo[] IFunction.Parameters => functionParameters;

    ParameterType IFunction.ReturnType => ParameterType.Number;

    bool IFunction.Volatile => false;

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams? dpars = null;
        if (!CDigitsArray.InitSingleDimArray(parameters[0],  out double[] params_x, out int params_x_count))
            return "Error: x is not valid";

        // The six scalars are coerced one after another; if medium fails, for example, high and
        // the later values are never read and the message names medium.
        double low = 0.0;
        if (!Utils.coerce_to_double(parameters[1], ref low))  return "Error: low is not valid"; 
        double medium = 0.0;
        if (!Utils.coerce_to_double(parameters[2], ref medium))  return "Error: medium is not valid"; 
        double high = 0.0;
        if (!Utils.coerce_to_double(parameters[3], ref high))  return "Error: high is not valid"; 
        double lowP = 0.0;
        if (!Utils.coerce_to_double(parameters[4], ref lowP))  return "Error: lowP is not valid"; 
        double mediumP = 0.0;
        if (!Utils.coerce_to_double(parameters[5], ref mediumP))  return "Error: mediumP is not valid"; 
        double highP = 0.0;
        if (!Utils.coerce_to_double(parameters[6], ref highP))  return "Error: highP is not valid"; 

        bool Cumulative = false;
        // Nine arguments give 9 > 7, so parameters[7] is read as Cumulative, and 9 > 8, so
        // extended parameters are built; eight arguments stop after Cumulative.
        if (parameters.Count > BaseParametersCount)
        {
            if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
   
            if (parameters.Count > BaseParametersCount + 1)
            {
                dpars = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                // A false ReflectDistribBounds ends the evaluation with the object's own Error
                // text before any native call.
                if (!dpars.ReflectDistribBounds()) return dpars.Error;
            }
        }
       
        // go core calculation
        int[] pCumul = new int[] { Cumulative ? 1 : 0 };
        // The core's status: 0 means failure, and any other value means rc holds the result.
        byte cflag;
        double rc = 0.0;
        if (dpars == null)
        {
            cflag = LantarioSplitTriangleProb_Core(out rc, params_x, params_x_count, low, medium, high, lowP, mediumP, highP, pCumul,
            null, null, null ,  null , error_buffer);
        }
        else
        {
            // The shift array is passed only when UseShiftValue is set, otherwise null; Cumulative
            // travels as a one-element int array holding 1 or 0.
            cflag = LantarioSplitTriangleProb_Core(out rc, params_x, params_x_count, low, medium, high, lowP, mediumP, highP, pCumul,
            dpars.pBoundsMode, dpars.pMin, dpars.pMax , dpars.UseShiftValue ? dpars.pShift : null , error_buffer);
            dpars = null;
        }
        if (cflag == 0) return Utils.ReturnErrorStr(ref error_buffer);
        return rc;
    }

    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
}
