/*
 * Wraps the native LantarioTimeGBMAJVR_Core routine as a volatile spreadsheet array function.
 * Evaluate sizes the output from the evaluation context and requires seven numeric inputs: mu,
 * sigma, alpha, muj, sigmaj, pump and pumpj. It also always requires an initial value. Unlike the
 * other variants, there is no log-return flag, so the initial value is checked whatever the other
 * inputs are. The native routine fills a flat buffer of n doubles, which is copied into the longer
 * side of the output range. Each failed check or native failure returns an error string.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System;
using System.Linq;

namespace CyvaTra
{
    public class LantarioTimeGBMAJVR : ICustomFunction
    {
        /// <summary>
        /// This import has no LogReturn argument, and LastValue comes directly after PumpJ. The
        /// call in Evaluate depends on that positional order. A zero return means failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeGBMAJVR_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeGBMAJVR_Core(double[] rc, Int32 rc_len, double mu, double Sigma, double alpha, double muJ, double SigmaJ, double Pump, double PumpJ,
                                                        double LastValue, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// One buffer is shared by every instance and every call of this class. Evaluate reads it
        /// only after a zero return from the native routine.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeGBMAJVR";

        public LantarioTimeGBMAJVR()
        {
            // Arguments 0 to 6 are declared required and argument 7 is the initial value. Keeping
            // ConvertEmptyValueToZero false lets a blank cell be told apart from an entered 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },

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
            // Volatile means the sheet re-evaluates this function on every recalculation.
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

            // xDim and yDim may come back changed from this call, and n is derived only
            // afterwards. On false, the returned message is the result.
            if (!Utils.ApplyForecastPeriods(parameters, 8, ref xDim, ref yDim, ref param_msg) )
                return param_msg;

            // set DLL xDim and yDim array size
            int last_count = 0;
            int misc_count = 0;
            int n;
            // The output is a single row or column along the longer side. For 6 rows by 2 columns,
            // n = 6, so rows 0 to 5 of column 0 are filled. Ties pick rows.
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

            double mu = 0.0;
            // The seven numeric inputs are checked one after another, and the first one that is
            // missing or not a number ends evaluation with its message.
            if (Utils.param_is_missing(parameters[0]))
                return "Error: Mu is missing";
            else
                if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: Mu must be a value";

            double sigma = 0.0;
            if (Utils.param_is_missing(parameters[1]))
                return "Error: Sigma is missing";
            else
                if (!Utils.coerce_to_double(parameters[1], ref sigma))
                    return "Error: sigma must be a value";

            double alpha = 0.0;
            if (Utils.param_is_missing(parameters[2]))
                return "Error: alpha is missing";
            else
                if (!Utils.coerce_to_double(parameters[2], ref alpha))
                    return "Error: alpha must be a value";

            double muj = 0.0;
            if (Utils.param_is_missing(parameters[3]))
                return "Error: muj is missing";
            else
                if (!Utils.coerce_to_double(parameters[3], ref muj))
                    return "Error: muj must be a value";

            double sigmaj = 0.0;
            if (Utils.param_is_missing(parameters[4]))
                return "Error: sigmaj is missing";
            else
                if (!Utils.coerce_to_double(parameters[4], ref sigmaj))
                    return "Error: sigmaj must be a value";

            double pump = 0.0;
            if (Utils.param_is_missing(parameters[5]))
                return "Error: Pump is missing";
            else
                if (!Utils.coerce_to_double(parameters[5], ref pump))
                    return "Error: Pump must be a value";

            double pumpj = 0.0;
            if (Utils.param_is_missing(parameters[6]))
                return "Error: PumpJ is missing";
            else
                if (!Utils.coerce_to_double(parameters[6], ref pumpj))
                    return "Error: PumpJ must be a value";

            double LastValue = 0.0;
            // The initial value is always required here. A count below 8 means argument 7 was left
            // out entirely, and a blank cell gives the same message.
            if (parameters.Count < 8)
                return "Error: Init Value is missing";
            else if (Utils.param_is_missing(parameters[7]))
            {
                return "Error: Init Value is missing";
            }
            else if (!Utils.coerce_to_double(parameters[7], ref LastValue))
                return "Error: Init Value must be a value";

            int ret;

            double[] rc = new double[n];
            // idTwister is written as -1 so that error_buffer can be passed positionally. The
            // order of the alpha and jump arguments must match the import above.
            ret = LantarioTimeGBMAJVR_Core(rc, n, mu, sigma, alpha, muj, sigmaj, pump, pumpj, LastValue, -1, error_buffer);
            // get data back from dll as one dim array of double

            if (ret == 0)
            {
                // On a zero return, the message read from the shared buffer replaces the whole
                // array result.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            CellValue[,] y = new CellValue[xDim, yDim];

            int i = 0;
            int j = 0;
            // Only n cells are written, in one line starting at [0,0]. In a 4 by 5 range, n = 5
            // and only row 0 is filled; the other cells keep their default.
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
