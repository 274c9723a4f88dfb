/*
 * Wraps the native LantarioTimeGBM_Core routine as a volatile spreadsheet array function. Evaluate
 * gets the output range size from the evaluation context and checks mu, sigma, an optional
 * time-stamp array and the log-return flag. When that flag is false it also checks the initial
 * value. It then has the native routine fill a flat buffer of n doubles and copies that buffer
 * along the longer side of the output range. Any failed check or native failure is returned as an
 * error string instead of an array.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System;
using System.Linq;

namespace CyvaTra
{
    public class LantarioTimeGBM : ICustomFunction
    {
        /// <summary>
        /// Arguments are passed by position, so this order must match the native export. A zero
        /// return means failure, and Evaluate then builds its message from the buffer it passed in.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeGBM_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeGBM_Core(double[] rc, Int32 rc_len, double mu, double Sigma, double LastValue,
                                                    double[] TimeStamp, Int32 LogReturn, double t0 = 0, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// A single buffer is shared by every instance and every call of this class. Evaluate reads
        /// it only right after a failed native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeGBM";

        public LantarioTimeGBM()
        {
            // ConvertEmptyValueToZero is false on each entry, so a blank cell reaches Evaluate as
            // empty rather than 0. That lets Utils.param_is_missing tell a blank argument from a
            // real zero.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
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

        /// <summary>
        /// Because the function is volatile, the spreadsheet re-evaluates it on every
        /// recalculation, not only when its arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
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

            // This call may change xDim and yDim before n is derived from them. If it returns
            // false, its message becomes the cell result.
            if (!Utils.ApplyForecastPeriods(parameters, 5, ref xDim, ref yDim, ref param_msg) )
                return param_msg;

            // set DLL xDim and yDim array size
            int last_count = 0;
            int misc_count = 0;
            int n;
            // The series runs along the longer side of the output. For 5 rows by 1 column, n = 5
            // and i steps down the rows; for 1 by 4, n = 4 and j steps across. A tie goes to rows.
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


            // If argument 3 is absent or blank, time_stamps stays null and null goes to the native
            // routine. If it is given, its count must equal n, so a 5-cell output needs exactly 5
            // stamps.
            double[] time_stamps = null;
            if (parameters.Count > 3)
                if (!Utils.param_is_missing(parameters[3]))
                {
                    int tn;
                    if (!CDigitsArray.InitSingleDimArray(parameters[3], out time_stamps,out tn) )
                    {
                        return Utils.Ts_error(xDim, yDim, "Error: {Time Stamps} array is invalid" );
                    }

                    if ( tn != n)
                    {
                        return Utils.Ts_error(xDim, yDim, "Error: {Time Stamps} array size must be equal to output array size");
                    }
                }


            // Common Optional Inputs
            bool LogReturn = false;
            if (parameters.Count > 4)
                if (!Utils.GetDefaultArgBool(parameters[4], ref LogReturn))
                {
                    return "Error: Log Return must be TRUE or FALSE(1 or 0)";
                }

            double LastValue = 0.0;
            // The flag is read first because it decides whether argument 2 is needed. With
            // LogReturn true, argument 2 is never read and LastValue goes to the native routine as
            // 0.0.
            if (!LogReturn)
            {
                if (parameters.Count < 3)
                    return "Error: Init Value is missing";
                else if (Utils.param_is_missing(parameters[2]))
                {
                    return "Error: Init Value is missing";
                }
                else if (!Utils.coerce_to_double(parameters[2], ref LastValue))
                    return "Error: Init Value must be a value";
            }

            int ret;

            double[] rc = new double[n];
            // t0 and idTwister are written out so that error_buffer can be given positionally.
            ret = LantarioTimeGBM_Core(rc, n, mu, sigma, LastValue, time_stamps,(LogReturn? 1 :0), 0, -1, error_buffer);

            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            CellValue[,] y = new CellValue[xDim, yDim];

            int i = 0;
            int j = 0;
            // Only n cells are written, in one row or column starting at [0,0]. For a 3 by 4
            // range, n = 4, only y[0,0] to y[0,3] are set and the other cells keep their default.
            for (int index = 0; index < n; index++)
            {
                y[i, j] = rc[index];
                i += last_count; 
                j += misc_count;
            }
            return y;

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
