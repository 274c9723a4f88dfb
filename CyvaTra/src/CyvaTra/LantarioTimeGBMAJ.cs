/*
 * Wraps the native LantarioTimeGBMAJ_Core routine as a volatile spreadsheet array function.
 * Evaluate sizes the output from the evaluation context and requires six numeric inputs: mu,
 * sigma, muJ, sigmaJ, Pump and PumpJ. It then reads an optional log-return flag, which decides
 * whether an initial value is also required. The native routine fills a flat buffer of n doubles,
 * which is copied into the longer side of the output range. Each failed check or native failure
 * returns an error string in place of the array.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System;
using System.Linq;

namespace CyvaTra
{
    public class LantarioTimeGBMAJ : ICustomFunction
    {
        /// <summary>
        /// The native signature takes LogReturn before LastValue, unlike the plain GBM import, so
        /// the call in Evaluate must keep this positional order. A zero return is treated as
        /// failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeGBMAJ_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeGBMAJ_Core(double[] rc, Int32 rc_len, double mu, double Sigma,  double muJ, double SigmaJ, double Pump, double PumpJ,
                                                      Int32 LogReturn, double LastValue, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// The buffer is shared across all instances and calls of this class. It is read only after
        /// the native routine returns zero.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeGBMAJ";

        public LantarioTimeGBMAJ()
        {
            // The six required entries match arguments 0 to 5, and the optional ones hold the
            // log-return flag and the initial value. Empty cells are not converted to zero, so a
            // blank input can be reported as missing.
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
            // As a volatile function it is re-evaluated on every recalculation of the sheet.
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

            // This call may adjust xDim and yDim before the series length is chosen. A false
            // result returns its message directly.
            if (!Utils.ApplyForecastPeriods(parameters, 8, ref xDim, ref yDim, ref param_msg) )
                return param_msg;

            // set DLL xDim and yDim array size
            int last_count = 0;
            int misc_count = 0;
            int n;
            // n is the larger dimension, and exactly one of last_count and misc_count becomes 1.
            // For 10 rows by 1 column, n = 10 and the row index advances; for 1 by 12, the column
            // index advances. Equal sizes pick rows.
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

            double Mu = 0.0;
            // Inputs are checked in order, and the first missing or non-numeric one ends
            // evaluation with its own message. A sheet with several bad inputs therefore only
            // shows the first.
            if (Utils.param_is_missing(parameters[0]))
                return "Error: Mu is missing";
            else
                if (!Utils.coerce_to_double(parameters[0], ref Mu))
                return "Error: Mu must be a value";

            double Sigma = 0.0;
            if (Utils.param_is_missing(parameters[1]))
                return "Error: Sigma is missing";
            else
                if (!Utils.coerce_to_double(parameters[1], ref Sigma))
                    return "Error: sigma must be a value";

            double MuJ = 0.0;
            if (Utils.param_is_missing(parameters[2]))
                return "Error: muj is missing";
            else
                if (!Utils.coerce_to_double(parameters[2], ref MuJ))
                    return "Error: muj must be a value";

            double SigmaJ = 0.0;
            if (Utils.param_is_missing(parameters[3]))
                return "Error: sigmaj is missing";
            else
                if (!Utils.coerce_to_double(parameters[3], ref SigmaJ))
                    return "Error: sigmaj must be a value";

            double Pump = 0.0;
            if (Utils.param_is_missing(parameters[4]))
                return "Error: Pump is missing";
            else
                if (!Utils.coerce_to_double(parameters[4], ref Pump))
                    return "Error: Pump must be a value";

            double PumpJ = 0.0;
            if (Utils.param_is_missing(parameters[5]))
                return "Error: PumpJ is missing";
            else
                if (!Utils.coerce_to_double(parameters[5], ref PumpJ))
                    return "Error: PumpJ must be a value";

            // Common Optional Inputs
            bool LogReturn = false;
            // LogReturn stays false when fewer than seven arguments are given. A value that
            // GetDefaultArgBool cannot read as a boolean returns an error.
            if (parameters.Count > 6)
                if (!Utils.GetDefaultArgBool(parameters[6], ref LogReturn))
                {
                    return "Error: Log Return must be TRUE or FALSE(1 or 0)";
                }

            double LastValue = 0.0;
            // The initial value is needed only when LogReturn is false. Then a count below 8 means
            // argument 7 was not given at all, which is reported the same way as a blank one. With
            // LogReturn true, 0.0 is passed.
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
            // idTwister is passed as -1 explicitly so that error_buffer can follow positionally.
            // rc must already hold n slots, because n is also given as rc_len.
            ret = LantarioTimeGBMAJ_Core(rc, n, Mu, Sigma, MuJ, SigmaJ, Pump, PumpJ, (LogReturn? 1 :0) , LastValue, -1, error_buffer);
            // get data back from dll as one dim array of double

            if (ret == 0)
            {
                // On failure the function returns the message built from the shared buffer, not a
                // partial array.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            CellValue[,] y = new CellValue[xDim, yDim];

            int i = 0;
            int j = 0;
            // Values go into a single row or column from [0,0]. In a 2 by 3 range, n = 3 and only
            // y[0,0], y[0,1] and y[0,2] are set.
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
