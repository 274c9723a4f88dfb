/*
 * Fits a distribution to a single row or column of numbers through a native core library and
 * places the two fitted values in the calling cells. Evaluate checks that the output range is
 * one-dimensional, turns the first argument into a double array, reads truncation bounds and the
 * optional uncertainty flag, and then calls the native fit. On success the results are copied row
 * by row into an array shaped like the output range; any failure returns an error value instead.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra;
public class LantarioFFitP : ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioFFitP";

    public LantarioFFitP()
    {
        // Declares one required cell range for the data and three optional variants, with
        // ConvertEmptyValueToZero off so blank cells are not passed in as zeros. Evaluate reads
        // only the range and the second argument.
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
        // Returning true makes the spreadsheet run the fit again on every recalculation.
        get { return true; }
    }
    /// <summary>
    /// Native fit that writes rc_len results into rc and returns a status byte. Evaluate treats the
    /// call as successful only when that byte is 1. The shift, start-value and caching arguments
    /// keep their defaults in the call below.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte
                        LantarioFFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                                double cMin = 1e+100, double cMax = 1e+100,
                                double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null,
                                byte bCahingFunction = 0);
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioFFitP_Core(out double rc, double[] x, int x_count,
                                             double mu, double sigma,
                                             int[]? pCumulative = null, int[]? pBoundsMode = null,
                                             double[]? pMin = null, double[]? pMax = null,
                                             double[]? pShiftValue = null,
                                             byte[]? error_bufer = null);
    /// <summary>
    /// Number of fitted values, two here. The field is static and shared by every instance, and
    /// Evaluate sets it again before sizing rc.
    /// </summary>
    public static int rc_len = 2;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        int rows = 0, cols = 0;
        string strRef;
        var caller = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
        // Rejects the output only when neither dimension is 1. A 2x3 range fails, while a 1x5 or
        // 4x1 range passes.
        if ((cols != 1) && (rows != 1))
            return "Output CellRange must be one-dimensional";
        double[] data_dpr;
        int data_dpr_len;
        if (CDigitsArray.InitSingleDimArray(parameters[0], out data_dpr, out data_dpr_len) == false)
            return Utils.ReturnErrorStr("Error: data must be a valid array!");
        rc_len = 2;
        double cMin, cMax;
        Utils.CheckTruncData(out cMin, out cMax);
        bool uncertainty_b = false;
        // uncertainty_b starts as false, so a call with only the data range fits without
        // uncertainty. A second argument that cannot be read as a boolean returns an error string.
        if (parameters.Count > 1)
        {
            if (Utils.GetDefaultArgBool(parameters[1], ref uncertainty_b) == false)
                return "Error: Uncertainty must boolean";
        }
        double[] rc = new double[rc_len];
        if (LantarioFFitP_Core(rc, rc_len, data_dpr, data_dpr_len,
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
                // Stops once both results are placed. On a 1x5 range, cells [0,0] and [0,1] are
                // filled and the rest stay unassigned. On a 1x1 range the loop ends after one
                // cell, so only the first value is shown.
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
