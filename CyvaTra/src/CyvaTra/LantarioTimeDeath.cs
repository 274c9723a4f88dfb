/*
 * Wraps LantarioTimeDeath_Core as a volatile spreadsheet array function that takes n, lambda, T
 * and an optional log10 flag. Evaluate sizes the output from the formula range and
 * Utils.ApplyForecastPeriods, then validates the inputs in slot order. The native routine fills
 * one value per step, and those values are laid down the first column or across the first row. A
 * failed check or a zero native return becomes an error string; in the latter case the text comes
 * from a static buffer.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Linq.Expressions;

namespace CyvaTra;
public class LantarioTimeDeath : ICustomFunction
{
    ParameterInfo[] functionParameters;

    /// <summary>
    /// Takes no init value, unlike the return-series routines. Evaluate sends bLog10 as 1 or 0 and
    /// -1 for idTwister, and treats a 0 return as failure.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeDeath_Core")]
    public static extern byte LantarioTimeDeath_Core(double[] rc, int rc_len, double n, double lambda, double t, int bLog10, int idTwister = -1, byte[] error_bufer = null); // unsigned char __stdcall
    private string functionName = "LantarioTimeDeath";

    public LantarioTimeDeath()
    {
        // Five slots: n and lambda are required, followed by T, the log10 flag and the index-4
        // slot for Utils.ApplyForecastPeriods. T is listed as optional, but Evaluate still rejects
        // it when missing.
        this.functionParameters = [
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            ];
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
        get { return ParameterType.Array; }

    }
    bool IFunction.Volatile
    {
        get { return true; }
    }

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        int cRows = 1, cCols = 1;
        int noElements = Utils.GetOutputCellsCount(out cRows, out cCols, ref context);
        string strErr = "";
        if (!Utils.ApplyForecastPeriods(parameters, 4, ref cRows, ref cCols, ref strErr))
            return strErr;

        int increase_i = 0;
        int increase_j = 0;
        int no_iterations;
        // The longer side sets the step count and a tie counts as a column, so a 1x1 range yields
        // one value.
        if (cRows >= cCols)
        {
            no_iterations = cRows;
            increase_i = 1;
        }
        else
        {
            no_iterations = cCols;
            increase_j = 1;
        }

        double n = 0.0;
        if (Utils.param_is_missing(parameters[0]))
            return "Error: n is missing";
        if (!Utils.coerce_to_double(parameters[0], ref n))
            return "Error: n must be a value";

        double lambda = 0.0;
        if (Utils.param_is_missing(parameters[1]))
            return "Error: lambda is missing";
        if (!Utils.coerce_to_double(parameters[1], ref lambda))
            return "Error: lambda must be a value";
        double T = 0.0;
        if (Utils.param_is_missing(parameters[2])) return "Error: T is missing";
        // T must be strictly positive; 0 or a negative value returns an error before the native
        // call.
        if (!Utils.coerce_to_double(parameters[2], ref T))
            return "Error: T must be a value";
        else if(T <= 0) return "Error: T must be be >0";

        bool bLog10 = false;
        // The flag stays false when slot 3 is not passed.
        if (parameters.Count > 3)
            if (!Utils.GetDefaultArgBool(parameters[3], ref bLog10))
            {
                return "Error: Log10 must be TRUE or FALSE(1 or 0)";
            }

        int rc;
        double[] resArray = new double[no_iterations];
        rc = LantarioTimeDeath_Core(resArray, no_iterations, n, lambda, T, bLog10? 1 : 0, -1, error_buffer);
        if (rc == 0)
        {
            return Utils.ReturnErrorStr(ref error_buffer);
        }

        CellValue[,] parameterValueArray = new CellValue[cRows, cCols];
        int i = 0;
        int j = 0;
        for (int k = 0; k < no_iterations; k++)
        {
            parameterValueArray[i, j] = resArray[k];
            i += increase_i;
            j += increase_j;
        }
        return parameterValueArray;
    }

    string IFunction.GetName(System.Globalization.CultureInfo culture)
    {
        return functionName;
    }
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
}
