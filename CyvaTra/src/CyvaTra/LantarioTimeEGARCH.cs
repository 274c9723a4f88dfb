/*
 * Exposes an EGARCH-style native routine as a volatile spreadsheet function that returns an array.
 * Evaluate takes the output shape from the formula's range and lets Utils.ApplyForecastPeriods
 * adjust it using slot 9. It then validates seven required numbers (mu, omega, theta, a, b,
 * sigma0, z0), the optional log-return flag and, for level output, an init value. The native
 * routine fills one value per step, and the results are copied into the first column or first row.
 * A zero return becomes the text left in the class's static error buffer.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Linq.Expressions;

namespace CyvaTra;
public class LantarioTimeEGARCH : ICustomFunction
{
    /// <summary>
    /// Ten slots: seven required inputs at indices 0–6, then the log-return flag (7), the init
    /// value (8) and the slot Utils.ApplyForecastPeriods reads (9).
    /// </summary>
    ParameterInfo[] functionParameters;

    /// <summary>
    /// Arguments map one to one onto the values Evaluate checks, in the same order. A return of 0
    /// tells Evaluate to read the message from error_bufer.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioTimeEGARCH_Core")]
    public static extern byte LantarioTimeEGARCH_Core(double[] rc, int rc_len, double mu, double omega, double theta, double a, double b, double sigma0, double z0, int LogReturn, double LastValue, int idTwister = -1, byte[] error_bufer = null); // unsigned char __stdcall
    private string functionName = "LantarioTimeEGARCH";

    public LantarioTimeEGARCH()
    {
        // ConvertEmptyValueToZero = false lets a blank cell reach Utils.param_is_missing instead
        // of turning into 0.
        this.functionParameters = [
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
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
    bool IFunction.Volatile
    {
        get { return true; }
    }

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        int cRows = 1, cCols = 1;
        int noElements = Utils.GetOutputCellsCount(out cRows, out cCols, ref context);
        string strErr = "";
        // A false return ends Evaluate with the message Utils wrote to strErr.
        if (!Utils.ApplyForecastPeriods(parameters, 9, ref cRows, ref cCols, ref strErr))
            return strErr;

        int increase_i = 0;
        int increase_j = 0;
        int no_iterations;
        // For a 1x10 range cCols is larger, so no_iterations is 10 and only j advances. For a
        // 10x10 range the rows branch wins.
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
            return "Error: sigma must be a value";
        double theta = 0.0;
        if (Utils.param_is_missing(parameters[2])) return "Error: Theta is missing";
        if (!Utils.coerce_to_double(parameters[2], ref theta))
            return "Error: b1 must be a value";
        double a = 0.0;
        if (Utils.param_is_missing(parameters[3])) return "Error: A is missing";
        if (!Utils.coerce_to_double(parameters[3], ref a))
            return "Error: b2 must be a value";
        double b = 0.0;
        if (Utils.param_is_missing(parameters[4]))
            return "Error: B is missing";
        if (!Utils.coerce_to_double(parameters[4], ref b))
            return "Error: z0 must be a value";
        double sigma0 = 0.0;
        if (Utils.param_is_missing(parameters[5]))
            return "Error: Simga[0] is missing";
        if (!Utils.coerce_to_double(parameters[5], ref sigma0))
            return "Error: z1 must be a value";
        double z0 = 0.0;
        if (Utils.param_is_missing(parameters[6]))
            return "Error: Z[0] is missing";
        if (!Utils.coerce_to_double(parameters[6], ref z0))
            return "Error: z1 must be a value";

        bool bLogReturn = false;
        // Slot 7 is read only when Count exceeds 7, which avoids indexing past the supplied
        // arguments; if it is left out, the series is in levels.
        if (parameters.Count > 7)
            if (!Utils.GetDefaultArgBool(parameters[7], ref bLogReturn))
            {
                return "Error: Log Return must be TRUE or FALSE(1 or 0)";
            }

        double LastValue = 0.0;
        // Levels need a starting point, so with the flag false slot 8 must be passed, non-blank
        // and numeric. With the flag true, LastValue goes to the native code as 0.0.
        if (!bLogReturn)
        {
            if (parameters.Count < 9)
                return "Error: Init Value is missing";
            if (Utils.param_is_missing(parameters[8]))
                return "Error: Init Value is missing";
            if (!Utils.coerce_to_double(parameters[8], ref LastValue))
                return "Error: Init Value must be a value";
        }
        int rc;
        double[] resArray = new double[no_iterations];
        // The length of resArray equals no_iterations, which is the rc_len the native routine is
        // told to fill.
        rc = LantarioTimeEGARCH_Core(resArray, no_iterations, mu, omega, theta, a, b, sigma0, z0, bLogReturn? 1 : 0, LastValue, -1, error_buffer);
        if (rc == 0)
        {
            return Utils.ReturnErrorStr(ref error_buffer);
        }

        CellValue[,] parameterValueArray = new CellValue[cRows, cCols];
        int i = 0;
        int j = 0;
        // Copies the series along one axis only; in a 5x2 range, column 1 receives nothing and
        // keeps its default.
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
    /// Shared by every call of this class; after a 0 return, Utils.ReturnErrorStr receives it to
    /// build the error result.
    /// </summary>
    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
}
