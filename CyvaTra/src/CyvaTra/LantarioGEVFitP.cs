/*
 * Fits a distribution to a single row or column of numbers through a native core library and
 * places the three fitted values in the calling cells. Evaluate validates the output shape,
 * converts the first argument to a double array, gets truncation bounds and the optional
 * uncertainty flag, and then calls the native fit. If the fit returns 1, the values are laid out
 * in row-major order across the output range; otherwise an error value is returned.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra;
public class LantarioGEVFitP : ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioGEVFitP";

    public LantarioGEVFitP()
    {
        // One required data range is followed by three optional variants, and empty cells are not
        // converted to zero. Evaluate reads only the range and the second argument.
        functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.CellRange, ParameterAttributes.None){ConvertEmptyValueToZero = false},
            new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
            new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
            new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}
        };
    }
    public string Name
    {
        get { return this.functionName; }
    }
    ParameterInfo[] IFunction.Parameters
    {
        get { return functionParameters; }
    }
    ParameterType IFunction.ReturnType
    {
        get { return ParameterType.Variant; }
    }
    // Return "true" if your function is volatile; otherwise, return "false". 
    bool IFunction.Volatile
    {
        // Returning true makes the spreadsheet recompute this fit on every recalculation.
        get { return true; }
    }
    /// <summary>
    /// Native fit that fills rc with rc_len values and returns a status byte, where 1 means
    /// success. Arguments after cMax are left at their defaults by the call below.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte
                        LantarioGEVFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                                double cMin = 1e+100, double cMax = 1e+100,
                                double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null,
                                byte bCahingFunction = 0);
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioGEVFitP_Core(out double rc, double[] x, int x_count,
                                             double mu, double sigma,
                                             int[]? pCumulative = null, int[]? pBoundsMode = null,
                                             double[]? pMin = null, double[]? pMax = null,
                                             double[]? pShiftValue = null,
                                             byte[]? error_bufer = null);
    /// <summary>
    /// Three fitted values. This static field is shared by all instances, and Evaluate assigns it
    /// again before allocating rc.
    /// </summary>
    public static int rc_len = 3;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        int rows = 0, cols = 0;
        string strRef;
        var caller = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
        // Fails only when both rows and columns differ from 1. For example, 3x2 is rejected, while
        // 1x3 or 3x1 is accepted.
        if ((cols != 1) && (rows != 1))
            return "Output CellRange must be one-dimensional";
        double[] data_dpr;
        int data_dpr_len;
        if (CDigitsArray.InitSingleDimArray(parameters[0], out data_dpr, out data_dpr_len) == false)
            return Utils.ReturnErrorStr("Error: data must be a valid array!");
        rc_len = 3;
        double cMin, cMax;
        Utils.CheckTruncData(out cMin, out cMax);
        bool uncertainty_b = false;
        // With no second argument, uncertainty_b stays false. A second argument that cannot be
        // read as a boolean returns an error string.
        if (parameters.Count > 1)
        {
            if (Utils.GetDefaultArgBool(parameters[1], ref uncertainty_b) == false)
                return "Error: Uncertainty must boolean";
        }
        double[] rc = new double[rc_len];
        // The uncertainty flag is passed as a one-element int array holding 1 or 0.
        if (LantarioGEVFitP_Core(rc, rc_len, data_dpr, data_dpr_len,
                        new int[1] { uncertainty_b ? 1 : 0 },
                        cMin, cMax) != 1)
            return Utils.GetFitCoreError();

        CellValue[,] values = new CellValue[rows, cols];
        int index = 0;
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                values[i, j] = rc[index++];
                // Returns as soon as all three values are written. On a 1x5 range, cells [0,3] and
                // [0,4] stay unassigned. On a 2x1 range the loops end first, so only rc[0] and
                // rc[1] appear.
                if (index == rc_len)
                    return values;
            }
        }
        return values;
    }
    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
    
    
}
