/*
 * Publishes a native ARMA-style routine as a volatile array function. Evaluate sizes its output
 * from the formula's range and Utils.ApplyForecastPeriods. It then validates six required numbers
 * (mu, sigma, b1, b2, z0, z1), followed by the optional log-return flag and init value, and stops
 * at the first bad one with an error string. The series the native call fills is copied down the
 * first column or across the first row, and native failures are read back from a static buffer
 * that every call shares.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Linq.Expressions;

namespace CyvaTra;
public class LantarioTimeARMA : ICustomFunction
{
    /// <summary>
    /// Nine slots: six required numbers at indices 0–5, then the log-return flag (6), the init
    /// value (7) and the slot at index 8 used by Utils.ApplyForecastPeriods.
    /// </summary>
    ParameterInfo[] functionParameters;

    /// <summary>
    /// Arguments line up one to one with the values Evaluate validates, in the same order. A return
    /// of 0 makes Evaluate read the message the routine left in error_bufer.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeARMA_Core")]
    public static extern byte LantarioTimeARMA_Core(double[] rc, int rc_len, double mu, double Sigma, double b1, double b2, double z0, double z1,  int LogReturn, double LastValue, int idTwister = -1, byte[] error_bufer = null); // unsigned char __stdcall
    private string functionName = "LantarioTimeARMA";

    public LantarioTimeARMA()
    {
        this.functionParameters = [
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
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
    /// <summary>
    /// Volatile, so the spreadsheet recalculates this on every recalculation, not only when its
    /// arguments change.
    /// </summary>
    bool IFunction.Volatile
    {
        get { return true; }
    }

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        int cRows = 1, cCols = 1;
        int noElements = Utils.GetOutputCellsCount(out cRows, out cCols, ref context);
        string strErr = "";
        // Slot 8 is handed over as the forecast argument; if this returns false, strErr is
        // returned as the result.
        if (!Utils.ApplyForecastPeriods(parameters, 8, ref cRows, ref cCols, ref strErr))
            return strErr;

        int increase_i = 0;
        int increase_j = 0;
        int no_iterations;
        // Ties go to rows. For a 2x6 range, cCols wins: no_iterations becomes 6 and increase_j
        // steps the values across row 0.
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

        double sigma = 0.0;
        if (Utils.param_is_missing(parameters[1]))
            return "Error: Sigma is missing";
        if (!Utils.coerce_to_double(parameters[1], ref sigma))
            return "Error: sigma must be a value";
        double b1 = 0.0;
        if (Utils.param_is_missing(parameters[2])) return "Error: A is missing";
        if (!Utils.coerce_to_double(parameters[2], ref b1))
            return "Error: b1 must be a value";
        double b2 = 0.0;
        if (Utils.param_is_missing(parameters[3])) return "Error: B is missing";
        if (!Utils.coerce_to_double(parameters[3], ref b2))
            return "Error: b2 must be a value";
        double z0 = 0.0;
        if (Utils.param_is_missing(parameters[4]))
            return "Error: E[0] is missing";
        if (!Utils.coerce_to_double(parameters[4], ref z0))
            return "Error: z0 must be a value";
        double z1 = 0.0;
        if (Utils.param_is_missing(parameters[5]))
            return "Error: R[0] is missing";
        if (!Utils.coerce_to_double(parameters[5], ref z1))
            return "Error: z1 must be a value";

        bool bLogReturn = false;
        // Slot 6 is read only when it was supplied, so a call with just the six required values
        // defaults to level output.
        if (parameters.Count > 6)
            if (!Utils.GetDefaultArgBool(parameters[6], ref bLogReturn))
            {
                return "Error: Log Return must be TRUE or FALSE(1 or 0)";
            }

        double LastValue = 0.0;
        // Without the log-return flag the series needs a starting level, so slot 7 must exist and
        // hold a number. When the flag is true, LastValue is sent as 0.0.
        if (!bLogReturn)
        {
            if (parameters.Count < 8)
                return "Error: Init Value is missing";
            if (Utils.param_is_missing(parameters[7]))
                return "Error: Init Value is missing";
            if (!Utils.coerce_to_double(parameters[7], ref LastValue))
                return "Error: Init Value must be a value";
        }
        int rc;
        double[] resArray = new double[no_iterations];
        rc = LantarioTimeARMA_Core(resArray, no_iterations, mu, sigma, b1, b2, z0, z1, bLogReturn? 1: 0, LastValue, -1, error_buffer);
        if (rc == 0)
        {            
            return Utils.ReturnErrorStr(ref error_buffer);
        }

        CellValue[,] parameterValueArray = new CellValue[cRows, cCols];
        int i = 0;
        int j = 0;
        // Single-axis fill: in a 4x3 range the four values go into column 0, and columns 1 and 2
        // stay unset.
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
    /// Sized by Utils.ERROR_BUFFERS_SIZE and shared across all instances and calls of this class.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
}
