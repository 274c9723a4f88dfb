/*
 * Exposes a spreadsheet function with a single scalar parameter, nu, which the native routine
 * LantarioStudentProb_Core evaluates over x. Evaluate parses x into an array and nu into a double.
 * It then reads the optional Cumulative flag at index 2 and, if more arguments follow, builds
 * CDistrExtendedParams for bounds and shift data. Every check returns an error string on failure
 * before the core is called. The core's status byte selects between its result and the text in the
 * static error buffer.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra;

public class LantarioStudentProb : ICustomFunction
{
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Only x and nu are required, so Cumulative sits at index 2, and extended parameters are built
    /// only from a call with four or five arguments.
    /// </summary>
    public static int BaseParametersCount = 2;

    [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioStudentProb_Core", CharSet = CharSet.Unicode)]
    public static extern byte LantarioStudentProb_Core(out double rc,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] x,
        int x_count, double nu,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[]? pCumulative = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[]? pBoundsMode = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pMin = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pMax = null,
        [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[]? pShiftValue = null,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[]? error_bufer = null);
    /// <summary>
    /// One buffer for all instances, passed to each core call and read only when the status byte is
    /// 0.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    string functionName = "LantarioStudentProb";
    public string Name => functionName;

    public LantarioStudentProb()
    {
        // Five slots, two of them required; blank cells are not converted to 0 in any of them.
        functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }, 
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

        double nu = 0.0;

        if (!Utils.coerce_to_double(parameters[1], ref nu))  return "Error: nu is not valid";

        bool Cumulative = false;
        // Three arguments read only Cumulative from parameters[2]; four arguments, since 4 > 3,
        // also build extended parameters from offset 2.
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
            cflag = LantarioStudentProb_Core(out rc, params_x, params_x_count, nu, pCumul,
            null, null, null ,  null , error_buffer);
        }
        else
        {
            // pCumul carries the flag as 1 or 0 in a one-element array; the shift array is sent
            // only when UseShiftValue is true.
            cflag = LantarioStudentProb_Core(out rc, params_x, params_x_count, nu, pCumul,
            dpars.pBoundsMode, dpars.pMin, dpars.pMax , dpars.UseShiftValue ? dpars.pShift : null , error_buffer);
            dpars = null;
        }
        if (cflag == 0) return Utils.ReturnErrorStr(ref error_buffer);
        return rc;
    }

    /// <summary>
    /// Ignores the culture and returns the same name as Name.
    /// </summary>
    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
}
