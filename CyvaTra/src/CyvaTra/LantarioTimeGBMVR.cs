/*
 * Turns a native simulation routine into an array-returning spreadsheet function. Evaluate takes
 * the size of the output range, which an optional forecast-period argument may change, and
 * validates mu, sigma, alpha and an initial value. It then asks LantarioTimeGBMVR_Core to fill one
 * value per cell along the range's longer side and copies those values into the result. When the
 * native call returns 0, the message it wrote into the static error_buffer is returned instead,
 * and that buffer is shared by every call of this class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    public class LantarioTimeGBMVR : ICustomFunction
    {
        /// <summary>
        /// Argument slots in order are mu, sigma, alpha, initial value and forecast periods, and
        /// index 4 is handed to Utils.ApplyForecastPeriods.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeGBMVR";



        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeGBMVR_Core(double[] rc, int rc_len, double mu, double Sigma, double alpha, double LastValue, int idTwister = -1, byte[] error_bufer = null);

 

        /// <summary>
        /// Static, so one buffer serves every instance and call, and its text is read only right
        /// after a failing native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        public LantarioTimeGBMVR()
        {
            // ConvertEmptyValueToZero = false keeps blank cells from arriving as 0, so a blank can
            // be reported as missing. The fourth slot is declared optional, yet Evaluate rejects a
            // call without it.
            this.functionParameters = new ParameterInfo[] {
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
                                };

        }

        #region ICustomFunction implementation 

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
        /// <summary>
        /// Volatile, so the spreadsheet re-evaluates this on every recalculation and not only when
        /// inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //get the forecast horizon
            int nrows = 1;
            int ncols = 1;


            int n = Utils.GetOutputCellsCount(out nrows, out ncols, ref context);

            string retError = "";

            if (Utils.ApplyForecastPeriods(parameters, 4, ref nrows, ref ncols, ref retError) == false)
                return retError;


            int step_x = 0;
            int step_y = 0;
            int long_side;
            // The series runs along the longer side: a 1x5 range gives long_side 5 and step_y 1
            // and fills row 0 across, while a square or tall range fills column 0 downward.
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

            double alpha = 0;
            if (Utils.param_is_missing(parameters[2]))
                return "Error: alpha is missing";
            else if (!Utils.coerce_to_double(parameters[2], ref alpha))
                return "Error: alpha must be a value";



            double LastValue = 0;
            // The count is checked first because index 3 is an optional slot and may be absent
            // from the list.
            if (parameters.Count < 4)
                return "Error: Init Value is missing";
            else if (Utils.param_is_missing(parameters[3]))
                return "Error: Init Value is missing";
            else if (!Utils.coerce_to_double(parameters[3], ref LastValue))
                return "Error: Init Value must be a value";


      
           

            int retVal;
 

          
            double[] rc = new double[long_side];

            retVal = LantarioTimeGBMVR_Core(rc, long_side, mu, sigma, alpha,  LastValue, -1, error_buffer);
    
            if (retVal == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);

            }
            else
            {
                // Only the first row or column is written, so in a 3x4 range the four cells of row
                // 0 get values and the rest stay unassigned.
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
