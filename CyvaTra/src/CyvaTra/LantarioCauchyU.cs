/*
 * Exposes a spreadsheet function that draws values through the native LantarioCauchy_Core routine,
 * taking a and b, an optional U and optional extended arguments. Evaluate coerces each input and
 * builds a CDistrExtendedParams only when arguments follow U. It then asks Utils how many cells
 * the formula spans and picks the scalar or the array native entry point. A zero status is turned
 * into the text held in the shared error buffer, and array results are written row by row into a
 * cell grid.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

public class LantarioCauchyU : ICustomFunction
{
    /// <summary>
    /// This buffer is static, so every instance and every call of this class shares it. The native
    /// routine writes its error text here, and ReturnErrorStr reads it back right after a zero
    /// status, so those two steps must stay next to each other.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// This is the count of distribution arguments ahead of U. U sits at this index and the
    /// extended arguments follow it, so with 2 the U slot is parameters[2].
    /// </summary>
    public const int BaseParametersCount = 2;
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Both entry points return a byte status where zero means failure. Optional arrays left null
    /// are marshalled as null pointers.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioCauchy_Core(out double rc, double a, double b, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
    /// <summary>
    /// The array form fills rc with rc_len draws in one native call rather than one call per cell.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioCauchyArray_Core(double[] rc, int rc_len, double a, double b, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

    string functionName = "LantarioCauchyU";
    public LantarioCauchyU()
    {
        // There are seven slots, and the last four are optional. ConvertEmptyValueToZero is off so
        // that an empty cell reaches Evaluate as empty instead of zero, which lets
        // param_is_missing tell an omitted U apart from U = 0.
        functionParameters = new ParameterInfo[BaseParametersCount + 5]
        {
            new( ParameterType.Double) { ConvertEmptyValueToZero = false} ,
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
    /// The function is not volatile, so the spreadsheet recalculates it only when one of its inputs
    /// changes.
    /// </summary>
    bool IFunction.Volatile
    {
        get { return false; }
    }
    /// <summary>
    /// Each early return hands back an error string or a static value before any native call is
    /// made. The output shape then decides between a single double and a CellValue grid.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams ds = null;
        double a = 0;
        if (!Utils.coerce_to_double(parameters[0], ref a))
            return "Error: a is not valid";
        double b = 0;
        if (!Utils.coerce_to_double(parameters[1], ref b))
            return "Error: b is not valid";
        // The core receives -1 when U is absent or empty. U is passed by ref, so the core may
        // write to it.
        double U = -1;
        // This holds once the argument list reaches the U slot, which here means Count >= 3. With
        // exactly three arguments only U is read and ds stays null.
        if (!(parameters.Count < BaseParametersCount + 1))
        {
            if (!Utils.param_is_missing(parameters[BaseParametersCount]))
            {
                if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                    return "Error: U is not valid";
            }
            if (parameters.Count > BaseParametersCount + 1)
            {
                // This is built only when a fourth or later argument exists. It reads the extended
                // arguments starting from BaseParametersCount.
                ds = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                // A false result aborts the call with the message carried by ds.
                if (!ds.ReflectDistribBounds())
                    return ds.Error;
                // When both checks pass, the static value is returned directly, and neither the
                // native core nor the output-size lookup is reached.
                if (ds.IsAllowedFixedTwister())
                    if (ds.IsStaticValue())
                        return ds.GetStaticValue();
            }
        }
        int rportCols = 1, rportRows = 1;
        // rportRows and rportCols receive the shape of the calling range. retCount chooses between
        // the scalar path and the array path.
        int retCount = Utils.GetOutputCellsCount(out rportRows, out rportCols, ref context);
        byte ret = 0;
        if (retCount == 1)
        {
            double rc_core = 0;
            if (ds == null)
                ret = LantarioCauchy_Core(out rc_core, a, b, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                // UseShiftValue decides whether the shift array is sent at all. idTwister is
                // always -1 here.
                ret = LantarioCauchy_Core(out rc_core, a, b, ref U, ds.pBoundsMode, ds.pMin, ds.pMax, ds.UseShiftValue ? ds.pShift : null, -1, error_buffer);
                ds = null;
            }
            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // The order matters here. Exact MaxValue and MinValue are tested before the general
            // infinity check, so they keep their own signed markers instead of falling into
            // INFINITE_ALL.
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
            double[] m_VarsCore = new double[retCount];

            if (ds == null)
                ret = LantarioCauchyArray_Core(m_VarsCore, retCount, a, b, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                ret = LantarioCauchyArray_Core(m_VarsCore, retCount, a, b, ref U, ds.pBoundsMode, ds.pMin, ds.pMax, ds.UseShiftValue ? ds.pShift : null, -1, error_buffer);
                ds = null;
            }

            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // The grid is filled row by row from the flat buffer: with 2 rows and 3 columns,
            // m_Vars[1,0] takes m_VarsCore[3]. The loop reads rportRows*rportCols entries, so
            // retCount has to cover that many.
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
    /// The same name is returned for every culture.
    /// </summary>
    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
