/*
 * Exposes LantarioTimeMA2_Core as a spreadsheet function that returns a one-row or one-column
 * array. Evaluate sizes the output from the calling range, letting argument 8 override it. It
 * validates six required numbers in order (mu, sigma, b1, b2, z0, z1) and returns the first
 * failing one's message as the result. An optional log-return flag decides whether an initial
 * value must also be given. The native routine writes one value per step along the longer side,
 * and a zero return yields the text in the static error_buffer, which all calls of this class
 * share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
 

namespace CyvaTra
{
    public class LantarioTimeMA2 : ICustomFunction
    {
        /// <summary>
        /// Slots 0 to 5 are required numbers, 6 is the log-return flag, 7 the initial value and 8
        /// the forecast periods.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMA2";




        /// <summary>
        /// Evaluate expects rc to be filled for rc_len entries on a nonzero return, and expects a
        /// message in error_bufer on 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMA2_Core(double[] rc, int rc_len, double mu, double Sigma, double b1, double b2, double z0, double z1, int LogReturn, double LastValue, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Static and therefore shared across instances.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        public LantarioTimeMA2()
        {
            this.functionParameters = new ParameterInfo[] {
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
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

            // The index 8 here must match the forecast-period slot, since the preceding slots are
            // model arguments.
            if (Utils.ApplyForecastPeriods(parameters, 8, ref nrows, ref ncols, ref retError) == false)
                return retError;


            int step_x = 0;
            int step_y = 0;
            int long_side;
            // For a 1x10 range nrows < ncols, so long_side is 10 and the column index advances,
            // while a 10x1 or square range advances the row index instead.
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




            // Each required argument is checked for absence before conversion, so a blank gives
            // the "missing" message and text gives the "must be a value" one.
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




  
            double b1 = 0;
            if (Utils.param_is_missing(parameters[2]))
                return "Error: b1 is missing";
            else if (!Utils.coerce_to_double(parameters[2], ref b1))
                return "Error: b1 must be a value";



   
            double b2 = 0;
            if (Utils.param_is_missing(parameters[3]))
                return "Error: b2 is missing";
            else if (!Utils.coerce_to_double(parameters[3], ref b2))
                return "Error: b2 must be a value";

 
            double z0 = 0;
            if (Utils.param_is_missing(parameters[4]))
                return "Error: z0 is missing";
            else if (!Utils.coerce_to_double(parameters[4], ref z0))
                return "Error: z0 must be a value";



            double z1 = 0;
            if (Utils.param_is_missing(parameters[5]))
                return "Error: z1 is missing";
            else if (!Utils.coerce_to_double(parameters[5], ref z1))
                return "Error: z1 must be a value";


            bool LogReturns = false;
            // Omitting the flag leaves it false, which then makes the initial value mandatory.
            if (parameters.Count > 6)
                if (Utils.GetDefaultArgBool(parameters[6], ref LogReturns) == false)
                {
                    return "Error: Log Return must be TRUE or FALSE(1 or 0)";
                }



            double LastValue = 0;
            // Only the arithmetic form needs a starting level, and with log returns LastValue
            // stays 0.
            if (LogReturns == false)
            {
                if (parameters.Count < 8)
                    return "Error: Init Value is missing";
                else if (Utils.param_is_missing(parameters[7]))
                    return "Error: Init Value is missing";
                else if (!Utils.coerce_to_double(parameters[7], ref LastValue))
                    return "Error: Init Value must be a value";
            }

            int retVal;





            double[] rc = new double[long_side];

            // The argument order must match the native signature exactly, since the marshaller
            // binds by position.
            retVal = LantarioTimeMA2_Core(rc, long_side, mu, sigma, b1, b2, z0, z1, (LogReturns == true) ? 1 : 0, LastValue, -1, error_buffer);


            if (retVal == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);

            }
            else
            {
                // The result keeps the range's full shape, but only long_side cells along row 0 or
                // column 0 are set.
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
