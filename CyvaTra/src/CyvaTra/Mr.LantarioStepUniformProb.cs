/*
 * Implements a spreadsheet function backed by the native routine LantarioStepUniformProb_Core. The
 * required arguments are x, min, max and step; up to three optional ones follow, a Cumulative flag
 * and then the values CDistrExtendedParams gathers. Evaluate parses x into an array, coerces the
 * three scalars in order and returns an error string at the first failure. Only then does it call
 * the core, choosing between a plain call and one carrying bounds and shift data. The core's
 * status byte decides between its numeric result and the text it left in the static error buffer.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra;

public class LantarioStepUniformProb : ICustomFunction
{
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Number of required arguments and index of Cumulative; with exactly four arguments, Evaluate
    /// passes Cumulative as 0 and null bounds to the core.
    /// </summary>
    public static int BaseParametersCount = 4;

    [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioStepUniformProb_Core", CharSet = CharSet.Unicode)]
    public static extern byte LantarioStepUniformProb_Core(out double rc,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] x,
        int x_count, double min, double max, double step,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[]? pCumulative = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[]? pBoundsMode = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pMin = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pMax = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pShiftValue = null,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[]? error_bufer = null);
    /// <summary>
    /// Shared by all instances; handed to the core on each call and decoded by Utils.ReturnErrorStr
    /// after a zero status.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    string functionName = "LantarioStepUniformProb";
    public string Name => functionName;

    public LantarioStepUniformProb()
    {
        functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }, 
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

    /// <summary>
    /// False lets the spreadsheet reuse the last result until an argument changes.
    /// </summary>
    bool IFunction.Volatile => false;

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams? dpars = null;
        if (!CDigitsArray.InitSingleDimArray(parameters[0],  out double[] params_x, out int params_x_count))
            return "Error: x is not valid";

        double min = 0.0;
        if (!Utils.coerce_to_double(parameters[1], ref min))  return "Error: min is not valid"; 
    
        double max = 0.0;
        if (!Utils.coerce_to_double(parameters[2], ref max))  return "Error: max is not valid";
        double step = 0.0;
        if (!Utils.coerce_to_double(parameters[3], ref step))  return "Error: step is not valid";
        
        bool Cumulative = false;
        if (parameters.Count > BaseParametersCount)
        {
            // Six arguments: 6 > 4 reads parameters[4] as Cumulative, and 6 > 5 builds extended
            // parameters from offset 4; five arguments read only the flag.
            if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
   
            if (parameters.Count > BaseParametersCount + 1)
            {
                dpars = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                if (!dpars.ReflectDistribBounds()) return dpars.Error;
            }
        }
       
        // go core calculation
        int[] pCumul = new int[] { Cumulative ? 1 : 0 };
        byte cflag;
        double rc = 0.0;
        if (dpars == null)
        {
            cflag = LantarioStepUniformProb_Core(out rc, params_x, params_x_count, min, max, step, pCumul,
            null, null, null ,  null , error_buffer);
        }
        else
        {
            // Bounds mode, min and max come from dpars; its shift array is passed only when
            // UseShiftValue is true, otherwise null.
            cflag = LantarioStepUniformProb_Core(out rc, params_x, params_x_count, min, max, step, pCumul,
            dpars.pBoundsMode, dpars.pMin, dpars.pMax , dpars.UseShiftValue ? dpars.pShift : null , error_buffer);
            dpars = null;
        }
        if (cflag == 0) return Utils.ReturnErrorStr(ref error_buffer);
        return rc;
    }

    /// <summary>
    /// Culture is ignored, so the name matches Name in every locale.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
}
