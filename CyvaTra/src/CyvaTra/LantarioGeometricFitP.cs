/*
 * Fits a distribution to a one-dimensional range of numbers through a native core library and
 * returns its single fitted value to the calling cells. Evaluate checks that the output range is a
 * single row or column, turns the first argument into a double array, reads truncation bounds and
 * an optional uncertainty flag, and then calls the native fit. On a status of 1 the value goes
 * into the first output cell; any other outcome returns an error value.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra;
public class LantarioGeometricFitP : ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioGeometricFitP";

    public LantarioGeometricFitP()
    {
        // One required data range is followed by three optional variant arguments, and
        // ConvertEmptyValueToZero is false so blanks are not read as zeros. Evaluate reads only
        // the range and the second argument.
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
        // Returning true makes the spreadsheet re-run the fit on every recalculation.
        get { return true; }
    }
    /// <summary>
    /// Native fit that writes rc_len results into rc and returns a status byte, where only 1 counts
    /// as success. The shift, start-value and caching arguments keep their defaults in the call
    /// below.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte
                        LantarioGeometricFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                                double cMin = 1e+100, double cMax = 1e+100,
                                double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null,
                                byte bCahingFunction = 0);
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioGeometricFitP_Core(out double rc, double[] x, int x_count,
                                             double mu, double sigma,
                                             int[]? pCumulative = null, int[]? pBoundsMode = null,
                                             double[]? pMin = null, double[]? pMax = null,
                                             double[]? pShiftValue = null,
                                             byte[]? error_bufer = null);
    /// <summary>
    /// A single fitted value. The field is static and shared across instances, and Evaluate resets
    /// it before allocating rc.
    /// </summary>
    public static int rc_len = 1;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        int rows = 0, cols = 0;
        string strRef;
        var caller = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
        // Rejects ranges where neither side is 1. For example, 2x2 fails, while 1x4 or 3x1 passes.
        if ((cols != 1) && (rows != 1))
            return "Output CellRange must be one-dimensional";
        double[] data_dpr;
        int data_dpr_len;
        if (CDigitsArray.InitSingleDimArray(parameters[0], out data_dpr, out data_dpr_len) == false)
            return Utils.ReturnErrorStr("Error: data must be a valid array!");
        rc_len = 1;
        double cMin, cMax;
        Utils.CheckTruncData(out cMin, out cMax);
        bool uncertainty_b = false;
        // The flag defaults to false when only the data range is supplied. A second argument that
        // cannot be read as a boolean returns an error string.
        if (parameters.Count > 1)
        {
            if (Utils.GetDefaultArgBool(parameters[1], ref uncertainty_b) == false)
                return "Error: Uncertainty must boolean";
        }
        double[] rc = new double[rc_len];
        // The uncertainty choice is passed as a one-element int array holding 1 or 0.
        if (LantarioGeometricFitP_Core(rc, rc_len, data_dpr, data_dpr_len,
                        new int[1] { uncertainty_b ? 1 : 0 },
                        cMin, cMax) != 1)
            return Utils.GetFitCoreError();

        // Shaped like the output range, but with only one result it receives at most one value.
        CellValue[,] values = new CellValue[rows, cols];
        int index = 0;
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                values[i, j] = rc[index++];
                // Because rc_len is 1, the method returns right after values[0,0] is set. On a 1x4
                // range, the cells [0,1] to [0,3] stay unassigned.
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
