/*
 * Wraps LantarioTimeMA1_Core as a volatile spreadsheet function that returns an array. Evaluate
 * sizes the output from the calling range, possibly resized by a forecast-period argument, and
 * reads mu, sigma, b and z0. It also reads an optional log-return flag and an initial value that
 * is needed only when the flag is false. The native routine fills a buffer as long as the range's
 * longer side, and the buffer is laid out as a single row or column. A zero return from the native
 * call means failure, and the text left in the class-wide static error_buffer becomes the cell
 * result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    public class LantarioTimeMA1 : ICustomFunction
    {
        /// <summary>
        /// Slots: mu, sigma, b, z0 (all required), then log-return flag, initial value and forecast
        /// periods at index 6.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMA1";





        /// <summary>
        /// Evaluate passes LogReturn as 1 or 0 and idTwister as -1, and treats a returned 0 as
        /// failure with a message in error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMA1_Core(double[] rc, int rc_len, double mu, double Sigma, double b, double z0, int LogReturn, double LastValue, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Shared by all calls of this class because it is static.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        public LantarioTimeMA1()
        {
            this.functionParameters = new ParameterInfo[] {
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
                                };

        }

        #region ICustomFunction implementation 

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //get the forecast horizon
            int nrows = 1;
            int ncols = 1;


            int n = Utils.GetOutputCellsCount(out nrows, out ncols, ref context);

            string retError = "";

            // Argument 6 may reshape nrows and ncols before the fill direction is chosen, and on
            // failure its message is returned as is.
            if (Utils.ApplyForecastPeriods(parameters, 6, ref nrows, ref ncols, ref retError) == false)
                return retError;


            int step_x = 0;
            int step_y = 0;
            int long_side;
            // Ties go to the column: a 4x4 range gives long_side 4 with step_x 1, filling column 0
            // down, whereas 2x6 fills row 0 across six cells.
            if (nrows < ncols)
            {
                long_side = ncols;
                step_y = 1;
            }
            else
            {
                long_side = nrows;
                step_x = 1;
            }


            double mu = 0;
            if (Utils.param_is_missing(parameters[0]))
                return "Error: Mu is missing";
            else if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: Mu must be a value";



            double sigma = 0;
            if (Utils.param_is_missing(parameters[1]))
                return "Error: Sigma is missing";
            else if (!Utils.coerce_to_double(parameters[1], ref sigma))
                return "Error: sigma must be a value";



            double b = 0;
            if (Utils.param_is_missing(parameters[2]))
                return "Error: b is missing";
            else if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: b must be a value";


            double z0 = 0;
            if (Utils.param_is_missing(parameters[3]))
                return "Error: z0 is missing";
            else if (!Utils.coerce_to_double(parameters[3], ref z0))
                return "Error: z0 must be a value";




            bool LogReturns = false;
            // The flag keeps its default of false when fewer than five arguments are passed, and a
            // value that GetDefaultArgBool cannot read as a boolean ends the call with an error.
            if (parameters.Count > 4)
                if (Utils.GetDefaultArgBool(parameters[4], ref LogReturns) == false)
                {
                    return "Error: Log Return must be TRUE or FALSE(1 or 0)";
                }



            double LastValue = 0;
            // With log returns the initial value is neither read nor required, and LastValue
            // reaches the native routine as 0.
            if (LogReturns == false)
            {
                if (parameters.Count < 6)
                    return "Error: Init Value is missing";
                else if (Utils.param_is_missing(parameters[5]))
                    return "Error: Init Value is missing";
                else if (!Utils.coerce_to_double(parameters[5], ref LastValue))
                    return "Error: Init Value must be a value";
            }

            int retVal;



            double[] rc = new double[long_side];

            // The boolean is narrowed to 1 or 0 because the native signature takes an int.
            retVal = LantarioTimeMA1_Core(rc, long_side, mu, sigma, b, z0, (LogReturns==true)?1:0, LastValue, -1, error_buffer);


            if (retVal == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);

            }
            else
            {
                // Cells off the first row or column of the range stay unassigned.
                CellValue[,] ret_this = new CellValue[nrows, ncols];

                int dr = 0;
                int dk = 0;

                for (int dj = 0; dj < long_side; dj++)
                {

                    ret_this[dr, dk] = rc[dj];

                    dr += step_x;
                    dk += step_y;

                }

                return ret_this;
            }

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
