/*
 * Exposes a spreadsheet function that draws values through the native LantarioChi_Core routine,
 * reading only nu, an optional U and optional extended arguments from the sheet. Evaluate always
 * passes the fixed values 0 and 1 as alpha and beta ahead of nu. Extended arguments go through
 * CDistrExtendedParams, which can reject the call or supply a static value first. The output cell
 * count then selects a scalar or array native call. Failures surface as the text left in the
 * shared static error buffer, and array results fill a grid row by row.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

public class LantarioChiU : ICustomFunction
{
    /// <summary>
    /// This static buffer is shared across every call of this class. It is written by the native
    /// routine on failure and read by ReturnErrorStr right after the zero status.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// nu is the only argument before U, so U lives at parameters[1].
    /// </summary>
    public const int BaseParametersCount = 1;
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// The signature takes alpha, beta and nu, but the sheet supplies only nu, and the other two
    /// are fixed in Evaluate.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioChi_Core(out double rc, double alpha, double beta, double nu, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
    /// <summary>
    /// This is the array variant that fills rc_len values in one call.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioChiArray_Core(double[] rc, int rc_len, double alpha, double beta, double nu, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

    string functionName = "LantarioChiU";
    public LantarioChiU()
    {
        // There are six slots, with the last four optional. Empty cells are kept as empty instead
        // of zero, so an omitted U is detectable.
        functionParameters = new ParameterInfo[BaseParametersCount + 5]
        {
            new( ParameterType.Double) { ConvertEmptyValueToZero = false} ,
            new( ParameterType.Double) { ConvertEmptyValueToZero = false} ,
            new( ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false} ,
            new( ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false} ,
            new( ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false} ,
            new( ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
        };
    }
    public string Name
    {
        get { return functionName; }
    }
    ParameterInfo[] IFunction.Parameters
    {
        get { return functionParameters; }
    }
    ParameterType IFunction.ReturnType
    {
        get { return ParameterType.Double; }
    }
    /// <summary>
    /// The function is not volatile, so it is recalculated only on input changes.
    /// </summary>
    bool IFunction.Volatile
    {
        get { return false; }
    }
    /// <summary>
    /// Validation failures return message strings. A static value from ds returns early, and
    /// otherwise the native core produces either one double or a grid.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams ds = null;
        double nu = 0;
        if (!Utils.coerce_to_double(parameters[0], ref nu))
            return "Error: nu is not valid";
        // The core receives -1 for U unless a non-empty U is given. U goes by ref, so the core may
        // write to it.
        double U = -1;
        // This holds for Count >= 2. With exactly two arguments only U is read and ds stays null.
        if (!(parameters.Count < BaseParametersCount + 1))
        {
            if (!Utils.param_is_missing(parameters[BaseParametersCount]))
            {
                if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                    return "Error: U is not valid";
            }
            if (parameters.Count > BaseParametersCount + 1)
            {
                // This is created only when arguments exist beyond U, and it reads them from after
                // the BaseParametersCount slot.
                ds = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                if (!ds.ReflectDistribBounds())
                    return ds.Error;
                // A static value short-circuits the call, so neither the output size nor the
                // native core is consulted.
                if (ds.IsAllowedFixedTwister())
                    if (ds.IsStaticValue())
                        return ds.GetStaticValue();
            }
        }
        int rportCols = 1, rportRows = 1;
        // This call supplies the output range shape. retCount of 1 takes the scalar branch.
        int retCount = Utils.GetOutputCellsCount(out rportRows, out rportCols, ref context);
        byte ret = 0;
        if (retCount == 1)
        {
            double rc_core = 0;
            if (ds == null)
                ret = LantarioChi_Core(out rc_core, 0, 1, nu, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                ret = LantarioChi_Core(out rc_core, 0, 1, nu, ref U, ds.pBoundsMode, ds.pMin, ds.pMax, ds.UseShiftValue ? ds.pShift : null, -1, error_buffer);
                ds = null;
            }
            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // The exact MaxValue and MinValue checks come before the general infinity test, so
            // each maps to its signed marker first.
            if (rc_core == double.MaxValue)
                return Utils.INFINITE_POSITIVE;
            else if (rc_core == double.MinValue)
                return Utils.INFINITE_NEGATIVE;
            else if (Utils.is_infinity(rc_core))
                return Utils.INFINITE_ALL;
            return rc_core;
        }
        else
        {
            // The buffer has one slot per output cell, and all of them are filled by the array
            // call below.
            double[] m_VarsCore = new double[retCount];

            if (ds == null)
                ret = LantarioChiArray_Core(m_VarsCore, retCount, 0, 1, nu, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                // The same fixed 0 and 1 are used here. The shift array is passed only when
                // UseShiftValue is set.
                ret = LantarioChiArray_Core(m_VarsCore, retCount, 0, 1, nu, ref U, ds.pBoundsMode, ds.pMin, ds.pMax, ds.UseShiftValue ? ds.pShift : null, -1, error_buffer);
                ds = null;
            }

            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // The grid is filled row-major from the flat buffer: 2 rows by 2 columns reads indices
            // 0 to 3, with m_Vars[1,1] taking m_VarsCore[3].
            CellValue[,] m_Vars = new CellValue[rportRows, rportCols];
            int vars_counter = 0;
            for (int i = 0; i < rportRows; i++)
            {
                for (int j = 0; j < rportCols; j++)
                    m_Vars[i, j] = Utils.return_distrib_value(m_VarsCore[vars_counter++]);
            }
            return m_Vars;
        }
    }
    /// <summary>
    /// The culture is ignored and the fixed name is returned.
    /// </summary>
    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
