/*
 * Wraps the native LantarioTimeGARCH_Core routine as a volatile spreadsheet array function.
 * Evaluate sizes the output from the evaluation context and requires six numeric inputs: a, b,
 * omega, mu, sigma0 and r0. It then reads an optional log-return flag, and when that flag is false
 * it also requires an initial value. The native routine fills a flat buffer of n doubles, which is
 * laid along the longer side of the output range. Validation and native failures come back as
 * error strings rather than an array.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System;
using System.Linq;

namespace CyvaTra
{
    public class LantarioTimeGARCH : ICustomFunction
    {
        /// <summary>
        /// The native routine takes LogReturn before LastValue, and the call in Evaluate follows
        /// that positional order. A zero return is treated as failure, with details left in the
        /// passed buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeGARCH_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeGARCH_Core(double[] rc, Int32 rc_len, double a, double b, double omega,
                                                        double mu, double sigma0, double r0, Int32 LogReturn, double LastValue, 
                                                        Int32 idTwister = -1, byte[] error_bufer  = null);

        /// <summary>
        /// The buffer is shared by every instance and every evaluation of this class. It is read
        /// only after a failed native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeGARCH";

        public LantarioTimeGARCH()
        {
            // Entries 0 to 5 are the required model inputs, and the optional ones hold the
            // log-return flag and the initial value. With ConvertEmptyValueToZero false, blank
            // cells reach Evaluate as empty, so they are reported as missing instead of being read
            // as 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },

                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return this.functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Array;
            }
        }

        bool IFunction.Volatile
        {
            // Because it is volatile, the function is re-evaluated on every sheet recalculation.
            get
            {
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // default array size
            int xDim = 1;
            int yDim = 1;

            // get # of output cells
            int number_cells = Utils.GetOutputCellsCount(out xDim, out yDim, ref context);

            // ensure that param size matches output size(future/past/both). For this case, we only extend past values, and DontApply future values
            string param_msg = "";

            // This call may change xDim and yDim, which is why n is chosen only afterwards. When
            // it fails, its message is returned as the cell value.
            if (!Utils.ApplyForecastPeriods(parameters, 8, ref xDim, ref yDim, ref param_msg) )
                return param_msg;

            // set DLL xDim and yDim array size
            int last_count = 0;
            int misc_count = 0;
            int n;
            // n takes the larger dimension and fixes which index advances. For 8 rows by 1 column,
            // n = 8 and i moves down; for 1 by 3, n = 3 and j moves across. On a tie, rows win.
            if (xDim >= yDim)
            {
                n = xDim;
                last_count = 1;
            }
            else
            {
                n = yDim;
                misc_count = 1;
            }

            // Required Params
            // utils has many "param_is_missing" routines to identify optional parameters

            double a = 0.0;
            // The six model inputs are checked in argument order, and the first that is missing or
            // not numeric returns its message at once.
            if (Utils.param_is_missing(parameters[0]))
                return "Error: a is missing";
            else if (!Utils.coerce_to_double(parameters[0], ref a))
                return "Error: a must be a value";

            double b = 0.0;
            if (Utils.param_is_missing(parameters[1]))
                return "Error: b is missing";
            else
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: b must be a value";

            double omega = 0.0;
            if (Utils.param_is_missing(parameters[2]))
                return "Error: omega is missing";
            else
                if (!Utils.coerce_to_double(parameters[2], ref omega))
                    return "Error: omega must be a value";

            double mu = 0.0;
            if (Utils.param_is_missing(parameters[3]))
                return "Error: mu is missing";
            else
                if (!Utils.coerce_to_double(parameters[3], ref mu))
                    return "Error: mu must be a value";

            double sigma0 = 0.0;
            if (Utils.param_is_missing(parameters[4]))
                return "Error: sigma[0] is missing";
            else
                if (!Utils.coerce_to_double(parameters[4], ref sigma0))
                    return "Error: sigma[0] must be a value";

            double r0 = 0.0;
            if (Utils.param_is_missing(parameters[5]))
                return "Error: r[0] is missing";
            else
                if (!Utils.coerce_to_double(parameters[5], ref r0))
                    return "Error: r[0] must be a value";

            // Common Optional Inputs
            bool LogReturn = false;
            // With six or fewer arguments, LogReturn keeps its false default. An argument 6 that
            // cannot be read as a boolean returns an error.
            if (parameters.Count > 6)
                if (!Utils.GetDefaultArgBool(parameters[6], ref LogReturn))
                {
                    return "Error: Log Return must be TRUE or FALSE(1 or 0)";
                }

            double LastValue = 0.0;
            // The initial value is required only when LogReturn is false. A count below 8 means
            // argument 7 was never supplied. When LogReturn is true, LastValue goes to the native
            // call as 0.0.
            if (!LogReturn)
            {
                if (parameters.Count < 8)
                    return "Error: Init Value is missing";
                else if (Utils.param_is_missing(parameters[7]))
                {
                    return "Error: Init Value is missing";
                }
                else if (!Utils.coerce_to_double(parameters[7], ref LastValue))
                    return "Error: Init Value must be a value";
            }

            int ret;

            double[] rc = new double[n];
            // idTwister is given as -1 explicitly so that error_buffer can follow positionally. n
            // doubles as both the buffer size and rc_len.
            ret = LantarioTimeGARCH_Core(rc, n, a, b, omega, mu, sigma0, r0,(LogReturn? 1 :0), LastValue, -1, error_buffer);
            // get data back from dll as one dim array of double

            if (ret == 0)
            {
                // A zero return discards rc and returns the message read from the shared buffer.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            CellValue[,] y = new CellValue[xDim, yDim];

            int i = 0;
            int j = 0;
            // Exactly n cells get values, in one row or column from [0,0]. For a 2 by 2 range, n =
            // 2 and only y[0,0] and y[1,0] are set.
            for (int index = 0; index < n; index++)
            {
                y[i, j] = rc[index];
                i += last_count; // 0 or no change on first pass depending on Row or Column Test
                j += misc_count; // 0 or no change on first pass depending on Row or Column Test
            }
            return y;

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
