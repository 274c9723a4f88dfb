/*
 * Provides a spreadsheet function that hands x, mu, sigma and nu to the native routine
 * LantarioStudent3Prob_Core and returns its number. Argument handling runs in slot order: x
 * becomes a one-dimensional array and the three scalars are coerced to doubles. After them come an
 * optional Cumulative flag and, past it, the values CDistrExtendedParams collects. Any failure
 * returns a message string at once, so the core never runs on partly parsed input. When the core's
 * status byte is zero, the text in the class-wide error buffer is returned in place of the result.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra;

public class LantarioStudent3Prob : ICustomFunction
{
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Count of required arguments; it doubles as the index of Cumulative and the offset given to
    /// CDistrExtendedParams.
    /// </summary>
    public static int BaseParametersCount = 4;

    [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioStudent3Prob_Core", CharSet = CharSet.Unicode)]
    public static extern byte LantarioStudent3Prob_Core(out double rc,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] x,
        int x_count, double mu, double sigma, double nu,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[]? pCumulative = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[]? pBoundsMode = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pMin = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pMax = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pShiftValue = null,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[]? error_bufer = null);
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    string functionName = "LantarioStudent3Prob";
    public string Name => functionName;

    public LantarioStudent3Prob()
    {
        // Seven slots; the first is typed Value rather than Number so x can be handed to
        // CDigitsArray, and no slot turns a blank cell into 0.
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

    bool IFunction.Volatile => false;

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams? dpars = null;
        if (!CDigitsArray.InitSingleDimArray(parameters[0],  out double[] params_x, out int params_x_count))
            return "Error: x is not valid";

        double mu = 0.0;
        if (!Utils.coerce_to_double(parameters[1], ref mu))  return "Error: mu is not valid"; 
    
        double sigma = 0.0;
        if (!Utils.coerce_to_double(parameters[2], ref sigma))  return "Error: sigma is not valid";
        // nu is coerced last; a bad sigma returns before nu is read, so the message always names
        // the first invalid argument.
        double nu = 0.0;
        if (!Utils.coerce_to_double(parameters[3], ref nu))  return "Error: nu is not valid";
        
        bool Cumulative = false;
        if (parameters.Count > BaseParametersCount)
        {
            if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
   
            // Seven arguments: 7 > 4 reads the flag at parameters[4], and 7 > 5 builds extended
            // parameters; the core then gets the dpars arrays instead of nulls.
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
            // Without extended arguments, the bounds mode, min, max and shift arrays all go to the
            // core as null.
            cflag = LantarioStudent3Prob_Core(out rc, params_x, params_x_count, mu, sigma, nu, pCumul,
            null, null, null ,  null , error_buffer);
        }
        else
        {
            cflag = LantarioStudent3Prob_Core(out rc, params_x, params_x_count, mu, sigma, nu, pCumul,
            dpars.pBoundsMode, dpars.pMin, dpars.pMax , dpars.UseShiftValue ? dpars.pShift : null , error_buffer);
            dpars = null;
        }
        // Zero status: the buffer text becomes the cell value; otherwise rc is returned as a
        // number.
        if (cflag == 0) return Utils.ReturnErrorStr(ref error_buffer);
        return rc;
    }

    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
}
