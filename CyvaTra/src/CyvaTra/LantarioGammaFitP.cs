/*
 * Fits a distribution to a single row or column of data through a native core library and places
 * the two fitted values in the calling cells. Evaluate checks that the output range is
 * one-dimensional, converts the first argument to doubles, reads the truncation bounds and the
 * optional uncertainty flag, and calls the native fit. A status of 1 leads to the results being
 * spread row by row over an array shaped like the output; other statuses return an error value.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra;
public class LantarioGammaFitP : ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioGammaFitP";

    public LantarioGammaFitP()
    {
        // Takes one required cell range and three optional variants, with blanks kept as empty
        // rather than turned into zeros. Evaluate reads only the range and the second argument.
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
        // Returning true makes the spreadsheet evaluate the fit again on every recalculation.
        get { return true; }
    }
    /// <summary>
    /// Native fit that fills rc with rc_len values and returns a status byte, which Evaluate
    /// compares with 1. The trailing shift, start-value and caching arguments keep their default
    /// values.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte
                        LantarioGammaFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                                double cMin = 1e+100, double cMax = 1e+100,
                                double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null,
                                byte bCahingFunction = 0);
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioGammaFitP_Core(out double rc, double[] x, int x_count,
                                             double mu, double sigma,
                                             int[]? pCumulative = null, int[]? pBoundsMode = null,
                                             double[]? pMin = null, double[]? pMax = null,
                                             double[]? pShiftValue = null,
                                             byte[]? error_bufer = null);
    /// <summary>
    /// Two fitted values. The static field is shared by all instances, so Evaluate sets it again
    /// before sizing rc.
    /// </summary>
    public static int rc_len = 2;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        int rows = 0, cols = 0;
        string strRef;
        var caller = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
        // Returns the message only if both dimensions differ from 1. For example, 2x2 is rejected,
        // while 1x2 or 6x1 is accepted.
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
        // uncertainty_b stays false unless a second argument reads as true. A second argument that
        // cannot be read as a boolean gives an error string.
        if (parameters.Count > 1)
        {
            if (Utils.GetDefaultArgBool(parameters[1], ref uncertainty_b) == false)
                return "Error: Uncertainty must boolean";
        }
        double[] rc = new double[rc_len];
        // The core receives the flag as a one-element int array holding 1 or 0, together with the
        // truncation bounds.
        if (LantarioGammaFitP_Core(rc, rc_len, data_dpr, data_dpr_len,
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
                // Stops after the second value. On a 4x1 column, rows 2 and 3 stay unassigned. On
                // a single cell only rc[0] is shown, because the loops end before index reaches 2.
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
