/*
 * Exposes a spreadsheet function that validates its cell arguments and passes them to the native
 * routine LantarioSlashProb_Core, returning that routine's number or an error string. Six argument
 * slots are declared: x, mode and scale are required, followed by three optional ones. Evaluate
 * turns x into a one-dimensional array and coerces mode and scale to doubles. It then reads an
 * optional Cumulative flag and, when more arguments follow, builds a CDistrExtendedParams from
 * them. Each failed check returns early, so the native call runs only on fully parsed input, and a
 * static byte buffer carries the native error text back.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra;

public class LantarioSlashProb : ICustomFunction
{
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Index of the Cumulative slot, equal to the number of required arguments; a call with exactly
    /// three arguments skips both optional branches in Evaluate.
    /// </summary>
    public static int BaseParametersCount = 3;

    [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSlashProb_Core", CharSet = CharSet.Unicode)]
    public static extern byte LantarioSlashProb_Core(out double rc,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] x,
        int x_count, double mode, double scale,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[]? pCumulative = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[]? pBoundsMode = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pMin = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pMax = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pShiftValue = null,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[]? error_bufer = null);
    /// <summary>
    /// Static, so one buffer serves every instance; each core call receives it, and
    /// Utils.ReturnErrorStr reads it when the core reports failure.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    string functionName = "LantarioSlashProb";
    public string Name => functionName;

    public LantarioSlashProb()
    {
        // Slot order here must match the indexes Evaluate reads; ConvertEmptyValueToZero = false
        // keeps a blank cell from reaching the parsers as a valid 0.
        functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }, 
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

        double mode = 0.0;
        if (!Utils.coerce_to_double(parameters[1], ref mode))  return "Error: mode is not valid"; 
    
        double scale = 0.0;
        if (!Utils.coerce_to_double(parameters[2], ref scale))  return "Error: scale is not valid";
        
        bool Cumulative = false;
        // With five arguments, 5 > 3 reads parameters[3] as Cumulative and 5 > 4 builds the
        // extended parameters; with four, only Cumulative is read.
        if (parameters.Count > BaseParametersCount)
        {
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
            cflag = LantarioSlashProb_Core(out rc, params_x, params_x_count, mode, scale, pCumul,
            null, null, null ,  null , error_buffer);
        }
        else
        {
            // Shift values go to the core only when UseShiftValue is set; the branch above passes
            // null for the bounds arrays and the shift alike.
            cflag = LantarioSlashProb_Core(out rc, params_x, params_x_count, mode, scale, pCumul,
            dpars.pBoundsMode, dpars.pMin, dpars.pMax , dpars.UseShiftValue ? dpars.pShift : null , error_buffer);
            dpars = null;
        }
        // A zero flag means failure, so the buffer's text replaces rc as the cell result.
        if (cflag == 0) return Utils.ReturnErrorStr(ref error_buffer);
        return rc;
    }

    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
}
