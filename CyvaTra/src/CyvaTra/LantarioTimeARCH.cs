/*
 * Exposes a native ARCH-style routine as a volatile spreadsheet array function. Evaluate takes the
 * output shape from the formula's range and lets Utils.ApplyForecastPeriods adjust it. It then
 * checks mu, omega, a and r0, followed by the log-return flag and the init value, and the first
 * failure returns an error string. The native call fills one value per step, and those values are
 * laid down the first column or along the first row.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Linq.Expressions;

namespace CyvaTra;
public class LantarioTimeARCH : ICustomFunction
{
    /// <summary>
    /// Seven slots, read in this order by Evaluate: four required numbers at indices 0–3, then the
    /// log-return flag (4), the init value (5) and the slot at index 6 read by
    /// Utils.ApplyForecastPeriods.
    /// </summary>
    ParameterInfo[] functionParameters;

    /// <summary>
    /// Evaluate passes the validated values straight through and always sends -1 for idTwister. It
    /// treats a return of 0 as failure, in which case it reads the message from error_bufer.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeARCH_Core")]
    public static extern byte LantarioTimeARCH_Core(double[] rc, int rc_len, double mu, double omega, double b, double z0, int LogReturn, double LastValue, int idTwister = -1, byte[] error_bufer = null); // unsigned char __stdcall
    private string functionName = "LantarioTimeARCH";

    public LantarioTimeARCH()
    {
        // ConvertEmptyValueToZero = false stops blank cells from arriving as 0, so
        // Utils.param_is_missing can report them.
        this.functionParameters = [
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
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
        // Index 6 marks the last optional slot; when this returns false, the text Utils placed in
        // strErr becomes the cell result.
        if (!Utils.ApplyForecastPeriods(parameters, 6, ref cRows, ref cCols, ref strErr))
            return strErr;

        int increase_i = 0;
        int increase_j = 0;
        int no_iterations;
        // The longer side sets the series length and direction, and a square range counts as a
        // column. For example, 5 rows by 1 column gives 5 steps down, while 1 by 4 gives 4 steps
        // across.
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

        double mu = 0.0;
        if (Utils.param_is_missing(parameters[0]))
            return "Error: Mu is missing";
        if (!Utils.coerce_to_double(parameters[0], ref mu))
            return "Error: Mu must be a value";

        double omega = 0.0;
        if (Utils.param_is_missing(parameters[1]))
            return "Error: Omega is missing";
        if (!Utils.coerce_to_double(parameters[1], ref omega))
            return "Error: omega must be a value";
        double a = 0.0;
        if (Utils.param_is_missing(parameters[2])) return "Error: A is missing";
        if (!Utils.coerce_to_double(parameters[2], ref a))
            return "Error: a must be a value";
        double r0 = 0.0;
        if (Utils.param_is_missing(parameters[3]))
            return "Error: R[0] is missing";
        if (!Utils.coerce_to_double(parameters[3], ref r0))
            return "Error: r0 must be a value";
        bool bLogReturn = false;
        if (parameters.Count > 4)
            if (!Utils.GetDefaultArgBool(parameters[4], ref bLogReturn))
            {                                
                return "Error: Log Return must be TRUE or FALSE(1 or 0)";
            }

        double LastValue = 0.0;
        // Level output needs a starting level, so with the flag false (its default) slot 5 must be
        // present, non-blank and numeric. With the flag true, LastValue goes out as 0.0.
        if (!bLogReturn)
        {
            if (parameters.Count < 6)
                return "Error: Init Value is missing";
            if (Utils.param_is_missing(parameters[5]))
                return "Error: Init Value is missing";
            if (!Utils.coerce_to_double(parameters[5], ref LastValue))
                return "Error: Init Value must be a value";
        }
        int rc;
        double[] resArray = new double[no_iterations];
        rc = LantarioTimeARCH_Core(resArray, no_iterations, mu, omega, a, r0, bLogReturn ? 1 : 0, LastValue, -1, error_buffer);
        if (rc == 0)
        {                        
            return Utils.ReturnErrorStr(ref error_buffer);
        }

        CellValue[,] parameterValueArray = new CellValue[cRows, cCols];
        int i = 0;
        int j = 0;
        // Only one index advances, so in a 3x2 range column 0 gets three values and column 1 stays
        // unset.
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
    /// <summary>
    /// Static, so one buffer serves every instance and call of this class.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
}
