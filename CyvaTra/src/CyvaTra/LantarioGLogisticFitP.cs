/*
 * Fits a distribution to a one-dimensional range of numbers through a native core library and
 * writes its three fitted values into the formula's output cells. Evaluate requires a single row
 * or column as output, builds a double array from the first argument, reads the truncation bounds
 * and an optional uncertainty flag, and then calls the native fit. When the fit returns 1, the
 * results fill the output range row by row; otherwise an error value comes back.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra;
public class LantarioGLogisticFitP : ICustomFunction
{
    private readonly ParameterInfo[] functionParameters;
    private string functionName = "LantarioGLogisticFitP";

    public LantarioGLogisticFitP()
    {
        // The data must be a cell range, and the next three arguments are optional variants.
        // ConvertEmptyValueToZero is false, so blank cells do not become zeros. Evaluate reads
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
        // A volatile function is recalculated by the spreadsheet on every recalculation pass.
        get { return true; }
    }
    /// <summary>
    /// Native fit that writes rc_len doubles into rc and returns a status byte, which Evaluate
    /// accepts only when it is 1. The shift, start-value and caching arguments stay at their
    /// defaults.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte
                        LantarioGLogisticFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                                double cMin = 1e+100, double cMax = 1e+100,
                                double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null,
                                byte bCahingFunction = 0);
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioGLogisticFitP_Core(out double rc, double[] x, int x_count,
                                             double mu, double sigma,
                                             int[]? pCumulative = null, int[]? pBoundsMode = null,
                                             double[]? pMin = null, double[]? pMax = null,
                                             double[]? pShiftValue = null,
                                             byte[]? error_bufer = null);
    /// <summary>
    /// Three results. Because the field is static and shared across instances, Evaluate resets it
    /// before rc is created.
    /// </summary>
    public static int rc_len = 3;
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        int rows = 0, cols = 0;
        string strRef;
        var caller = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
        // Only a range that is neither one row nor one column is refused. For example, 4x2 is
        // refused, while 5x1 is accepted.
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
        // The flag defaults to false when only the data range is given. An argument that cannot be
        // read as a boolean yields an error string.
        if (parameters.Count > 1)
        {
            if (Utils.GetDefaultArgBool(parameters[1], ref uncertainty_b) == false)
                return "Error: Uncertainty must boolean";
        }
        double[] rc = new double[rc_len];
        if (LantarioGLogisticFitP_Core(rc, rc_len, data_dpr, data_dpr_len,
                        new int[1] { uncertainty_b ? 1 : 0 },
                        cMin, cMax) != 1)
            return Utils.GetFitCoreError();

        // Sized to the output range, not to rc, so extra cells are allowed and missing cells cut
        // the result short.
        CellValue[,] values = new CellValue[rows, cols];
        int index = 0;
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                values[i, j] = rc[index++];
                // Ends after the third value. On a 5x1 column, rows 0 to 2 are filled and rows 3
                // and 4 stay unassigned. On a 1x1 cell only rc[0] appears.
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
