/*
 * Exposes a spreadsheet function that draws values through the native LantarioCumulA_Core routine.
 * Its inputs are min and max, two spreadsheet arrays of values and probabilities, an optional U
 * and optional extended arguments. Evaluate turns both ranges into double arrays with CDigitsArray
 * and rejects them when their lengths differ. It then handles U and CDistrExtendedParams,
 * including a possible static-value return. The output cell count selects the scalar or array
 * native call, each receiving both arrays with their lengths. Error text comes from a shared
 * static buffer, and array results are spread over a grid row by row.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra;

public class LantarioCumulAU : ICustomFunction
{
    /// <summary>
    /// This static buffer is shared by every call of this class. The native routine writes into it
    /// on failure, and ReturnErrorStr reads it right after the zero status.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    /// <summary>
    /// min, max, values and probabilities come first, so U is parameters[4] and the extended
    /// arguments begin at index 5.
    /// </summary>
    public const int BaseParametersCount = 4;
    readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Each array is passed together with its element count, because the native side receives only
    /// a pointer.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioCumulA_Core(out double rc, double min, double max, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
    /// <summary>
    /// This is the array variant, which fills rc_len draws in one call.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioCumulAArray_Core(double[] rc, int rc_len, double min, double max, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
    string functionName = "LantarioCumulAU";

    public LantarioCumulAU()
    {
        // There are nine slots. Slots 2 and 3 accept ranges and are read through CDigitsArray, and
        // the last four are optional. Empty cells stay empty rather than becoming zero.
        functionParameters = new ParameterInfo[BaseParametersCount + 5]
        {
            new( ParameterType.Double) { ConvertEmptyValueToZero = false} ,
            new( ParameterType.Double) { ConvertEmptyValueToZero = false} ,
            new( ParameterType.Array) { ConvertEmptyValueToZero = false} ,
            new( ParameterType.Array) { ConvertEmptyValueToZero = false} ,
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
    /// Inputs are checked in argument order and the first failure returns its message. The two
    /// arrays must be the same length before U or the extended arguments are looked at.
    /// </summary>
    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams ds = null;
        double min = 0;
        if (!Utils.coerce_to_double(parameters[0], ref min))
            return "Error: min is not valid";
        double max = 0;
        if (!Utils.coerce_to_double(parameters[1], ref max))
            return "Error: max is not valid";
        // InitArray produces both the double array and its length, and a false result rejects the
        // argument.
        if (!CDigitsArray.InitArray(parameters[2], out double[] values, out int values_len, false))
        {
            return "Error: values is not valid";
        }
        if (!CDigitsArray.InitArray(parameters[3], out double[] probabilities, out int probabilities_len, false))
        {
            return "Error: values is not valid";
        }
        // The lengths must match because the native core receives the two counts separately. For
        // example, three values with four probabilities stop the call here, before any native call
        // is made.
        if(values_len != probabilities_len)
            return "Error: Values and Probabilities arrays must be same size";
        // The core receives -1 for U unless a non-empty U is supplied. U is passed by ref, so the
        // core may write to it.
        double U = -1;
        // This is true for Count >= 5. With exactly five arguments only U is read, and ds stays
        // null.
        if (!(parameters.Count < BaseParametersCount + 1))
        {
            if (!Utils.param_is_missing(parameters[BaseParametersCount]))
            {
                if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                    return "Error: U is not valid";
            }
            if (parameters.Count > BaseParametersCount + 1)
            {
                // This is built only from a sixth argument onward, and it parses the arguments
                // after the U slot.
                ds = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                if (!ds.ReflectDistribBounds())
                    return ds.Error;
                // A static value from ds is returned at once, skipping the output lookup and the
                // native call.
                if (ds.IsAllowedFixedTwister())
                    if (ds.IsStaticValue())
                        return ds.GetStaticValue();
            }
        }

        int rportCols = 1, rportRows = 1;
        // This call gives the shape of the calling range. A single cell uses the scalar entry
        // point.
        int retCount = Utils.GetOutputCellsCount(out rportRows, out rportCols, ref context);
        byte ret = 0;
        if (retCount == 1)
        {
            double rc_core = 0;
            if (ds == null)
                ret = LantarioCumulA_Core(out rc_core, min, max, values, values_len, probabilities, probabilities_len, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                // The shift array is sent only when UseShiftValue is set, and idTwister is always
                // -1.
                ret = LantarioCumulA_Core(out rc_core, min, max, values, values_len, probabilities, probabilities_len, ref U, ds.pBoundsMode, ds.pMin, ds.pMax, ds.UseShiftValue ? ds.pShift : null, -1, error_buffer);
                ds = null;
            }
            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // MaxValue and MinValue are tested before the general infinity check, so they keep
            // distinct signed markers.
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
            // The buffer has one entry per output cell, and the array call fills it in a single
            // pass.
            double[] m_VarsCore = new double[retCount];

            if (ds == null)
                ret = LantarioCumulAArray_Core(m_VarsCore, retCount, min, max, values, values_len, probabilities, probabilities_len, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                ret = LantarioCumulAArray_Core(m_VarsCore, retCount, min, max, values, values_len, probabilities, probabilities_len, ref U, ds.pBoundsMode, ds.pMin, ds.pMax, ds.UseShiftValue ? ds.pShift : null, -1, error_buffer);
                ds = null;
            }

            if (ret == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // The grid is filled row-major: with 1 row and 4 columns, m_Vars[0,3] takes
            // m_VarsCore[3]. The loop consumes rportRows*rportCols entries of the buffer.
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
    /// The same name is returned regardless of culture.
    /// </summary>
    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
