/*
 * Exposes a spreadsheet function that draws values through the native LantarioChiSq_Core routine
 * from one argument, nu, plus an optional U and optional extended arguments. Evaluate validates nu
 * and U, then builds a CDistrExtendedParams only when arguments follow U. A CDistrExtendedParams
 * reporting a static value short-circuits the native call. Otherwise the output range size picks
 * the single-value or the array entry point, a zero status returns the text in the class-wide
 * error buffer, and array draws are laid out row by row.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

public class LantarioChiSqU : ICustomFunction
{
    /// <summary>
    /// This static buffer is shared by all calls. The native routine fills it on failure, and
    /// ReturnErrorStr must read it immediately after that zero status.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// Only nu precedes U, so U is parameters[1] and the extended arguments start at index 2.
    /// </summary>
    public const int BaseParametersCount = 1;
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Both entry points return a byte status where zero means failure. Optional arrays that stay
    /// null are marshalled as null pointers.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioChiSq_Core(out double rc, double nu, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
    /// <summary>
    /// The array form writes rc_len draws into rc during a single native call.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioChiSqArray_Core(double[] rc, int rc_len, double nu, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

    string functionName = "LantarioChiSqU";
    public LantarioChiSqU()
    {
        // There are six slots, with the last four optional. Empty cells are not converted to zero,
        // so param_is_missing can detect an omitted U.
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
    /// The function is non-volatile, so it is recalculated only when its inputs change.
    /// </summary>
    bool IFunction.Volatile
    {
        get { return false; }
    }
    /// <summary>
    /// nu is required. U and the extended arguments are read only when present, and every failure
    /// returns a message string instead of throwing.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams ds = null;
        double nu = 0;
        if (!Utils.coerce_to_double(parameters[0], ref nu))
            return "Error: nu is not valid";
        // The core receives -1 when U is absent or empty. U is passed by ref, so the native side
        // may update it.
        double U = -1;
        // This is true for Count >= 2. With exactly two arguments only U is parsed, and ds stays
        // null so the plain native call is used.
        if (!(parameters.Count < BaseParametersCount + 1))
        {
            if (!Utils.param_is_missing(parameters[BaseParametersCount]))
            {
                if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                    return "Error: U is not valid";
            }
            if (parameters.Count > BaseParametersCount + 1)
            {
                // This is created only from a third argument onward, and it reads the extended
                // arguments after the U slot.
                ds = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                if (!ds.ReflectDistribBounds())
                    return ds.Error;
                // When a fixed twister is allowed and ds reports a static value, that value is
                // returned without touching the native core.
                if (ds.IsAllowedFixedTwister())
                    if (ds.IsStaticValue())
                        return ds.GetStaticValue();
            }
        }
        int rportCols = 1, rportRows = 1;
        // This call gives the number of cells the formula occupies plus its row and column counts.
        // A single cell takes the scalar path.
        int retCount = Utils.GetOutputCellsCount(out rportRows, out rportCols, ref context);
        byte ret = 0;
        if (retCount == 1)
        {
            double rc_core = 0;
            if (ds == null)
                ret = LantarioChiSq_Core(out rc_core, nu, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                // The shift array is sent only when UseShiftValue is set, and idTwister is always
                // -1.
                ret = LantarioChiSq_Core(out rc_core, nu, ref U, ds.pBoundsMode, ds.pMin, ds.pMax, ds.UseShiftValue ? ds.pShift : null, -1, error_buffer);
                ds = null;
            }
            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // Exact MaxValue and MinValue are checked before the general infinity test, so each
            // keeps its signed marker rather than INFINITE_ALL.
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
            // The buffer holds one slot per output cell, and the array entry point fills all of
            // them.
            double[] m_VarsCore = new double[retCount];

            if (ds == null)
                ret = LantarioChiSqArray_Core(m_VarsCore, retCount, nu, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                ret = LantarioChiSqArray_Core(m_VarsCore, retCount, nu, ref U, ds.pBoundsMode, ds.pMin, ds.pMax, ds.UseShiftValue ? ds.pShift : null, -1, error_buffer);
                ds = null;
            }

            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // The flat buffer is copied in row-major order: for 3 rows by 2 columns, m_Vars[2,1]
            // takes m_VarsCore[5]. Each value passes through return_distrib_value on the way.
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
    /// The name does not depend on the culture argument.
    /// </summary>
    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
