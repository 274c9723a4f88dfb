/*
 * Builds a volatile array spreadsheet function on top of LantarioTimeSeasonalGBM_Core. Evaluate
 * fixes the output shape from the calling range and the forecast-period argument, and reads mu,
 * sigma and a required one-dimensional seasonal array S1 with its period p1. S2 with p2 is
 * optional: when absent, a one-element array {1} with period 1 is used. Both periods are checked
 * against their array lengths, and the log-return flag decides whether an initial value is
 * required. The native result is copied into a single row or column, and a zero return yields the
 * message from the static error_buffer shared by all calls of this class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
 

namespace CyvaTra
{
    public class LantarioTimeSeasonalGBM : ICustomFunction
    {
        /// <summary>
        /// Slots: mu, sigma, S1 array, p1, optional S2 array, p2, log-return flag, initial value,
        /// forecast periods at index 8.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeSeasonalGBM";




        /// <summary>
        /// Each array is passed with its element count, and the initial value goes in as s0. A
        /// return of 0 means failure with text in error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeSeasonalGBM_Core(double[] rc, int rc_len, double mu, double Sigma, double[] s1, int count_s1, int p1, double[] s2, int count_s2, int p2, int LogReturn, double s0, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// One static buffer for every call of this class.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        public LantarioTimeSeasonalGBM()
        {
            this.functionParameters = new ParameterInfo[] {
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Array, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                            new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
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

            // Argument 8 may resize the output before the fill direction is picked, and a failure
            // returns its message directly.
            if (Utils.ApplyForecastPeriods(parameters, 8, ref nrows, ref ncols, ref retError) == false)
                return retError;


            int step_x = 0;
            int step_y = 0;
            int long_side;
            // A 1x12 range yields long_side 12 filled across row 0, and a 12x1 or square range
            // fills down column 0.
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



            int p1 = 0;
            // p1 is read as an integer, before the S1 array itself is checked.
            if (Utils.param_is_missing(parameters[3]))
                return "Error: p1 is missing";
            else if (!Utils.coerce_to_int(parameters[3], ref p1))
                return "Error: p1 must be a value";


            int arr_rows; int arr_cols; int arr_count;
            double[] s1 = null;
            // InitArray flattens the argument into s1 and reports its element count and shape. A
            // block with more than one row and more than one column is rejected, so a 1x12 or 12x1
            // range passes but 3x4 does not.
            if (CDigitsArray.InitArray(parameters[2], out s1, out arr_count, out arr_rows, out arr_cols, false) == false)
                return "Error: The S1 array is not valid";
            else
                if (arr_rows != 1 && arr_cols != 1)
                return "Error: The S1 array must be one dimensional!";

            int p2 = 1;
            double[] s2 = null;
            int count_s2 = 0;
            int n_rows_2 = 0;
            int n_cols_2 = 0;
            // S2 counts as supplied only if the slot exists and is not blank, and in that case p2
            // also becomes mandatory.
            if (parameters.Count > 4 && Utils.param_is_missing(parameters[4]) == false)
            {
                if (parameters.Count < 6)
                    return "Error: p2 is missing";
                else if (Utils.param_is_missing(parameters[5]))
                    return "Error: p2 is missing";
                else if (!Utils.coerce_to_int(parameters[5], ref p2))
                    return "Error: p2 must be a value";
 

                if (CDigitsArray.InitArray(parameters[4], out s2, out count_s2, out n_rows_2, out n_cols_2, false) == false)
                    return "Error: The S2 array is not valid";
                else
                    if (n_rows_2 != 1 && n_cols_2 != 1)
                    return "Error: The S2 array must be one dimensional!";
            }
            else {
                // The default {1} with period 1 lets the native call always receive a valid second
                // array.
                p2 = 1;
                s2 = new double[1] { 1 };
                count_s2 = 1;
            }


            // The periods cannot exceed their arrays: S1 with 4 values and p1 = 12 fails, and the
            // default S2 allows only p2 = 1.
            if (p1 > arr_count)
                return "Error: p1 must be <= count_s1";
            if (p2 > count_s2)
                return "Error: p2 must be <= count_s2";
            



            bool LogReturns = false;
            // With fewer than seven arguments the flag stays false.
            if (parameters.Count > 6)
                if (Utils.GetDefaultArgBool(parameters[6], ref LogReturns) == false)
                {
                    return "Error: Log Return must be TRUE or FALSE(1 or 0)";
                }



            double LastValue = 0;
            // Only when log returns are off must an initial value be given, otherwise 0 is passed
            // as s0.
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

            // arr_count and count_s2 give the native code the lengths of s1 and s2, which the
            // marshalled arrays do not carry.
            retVal = LantarioTimeSeasonalGBM_Core(rc, long_side, mu, sigma,  s1, arr_count, p1,  s2, count_s2, p2,     (LogReturns == true) ? 1 : 0, LastValue, -1, error_buffer);


            if (retVal == 0)
            {
                // Both exit paths drop the local array references before returning.
                rc = null;
                s1 = null;
                s2 = null;
                return Utils.ReturnErrorStr(ref error_buffer);

            }
            else
            {
                // Cells outside the first row or column of the range remain unassigned.
                CellValue[,] ret_this = new CellValue[nrows, ncols];

                int dr = 0;
                int dk = 0;

                for (int dj = 0; dj < long_side; dj++)
                {

                    ret_this[dr, dk] = rc[dj];

                    dr += step_x;
                    dk += step_y;

                }

                rc = null;
                s1 = null;
                s2 = null;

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
