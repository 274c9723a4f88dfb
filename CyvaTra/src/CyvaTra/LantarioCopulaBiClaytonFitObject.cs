using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits a bivariate Clayton copula to two series. It caches the fit
    /// statistics and returns a fit object that contains a LantarioCopulaBiClayton formula.
    /// </summary>
    public class LantarioCopulaBiClaytonFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // Define an array that describes the function's parameters.
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]
      {
            // Information about the first function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference,
                DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },

            // Information about the second function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero = false },

            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero = false }

      };

        /// <summary>
        /// Writes the fitted parameter to rc and the direction to Direction. PairsCount is the
        /// number of data pairs, and uncertainty=1 asks for a sampled, uncertain fit.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", ExactSpelling = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiClaytonFitP_Core(out double rc, out int Direction,
            double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

        /// <summary>
        /// Static buffer shared by all calls. It receives the error text when the native fit
        /// returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioCopulaBiClaytonFitObject";

        public LantarioCopulaBiClaytonFitObject()
        {
        }

        // This function's name.
        public string Name
        {
            get { return functionName; }
        }

        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            // Return the function's parameters.
            get { return functionParameters; }
        }

        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            // Declare that the function returns a numerical value.
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Value; }
        }

        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            // Declare that the result must be recalculated every time.
            get { return true; }
        }

        // Perform the function's calculations, and return the result as a parameter value.
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {

            string strRef;
            int rows_count = 0, columns_count = 0;
            // The fit object belongs in one cell. strRef also identifies where the fit
            // statistics are cached.
            int result = Utils.GetOutputCellsCount(out strRef, out rows_count, out columns_count, ref context);
            if (result != 1)
            {
                return ("Error: Please select single cell");
            }

            double[] data;
            int data_len = 0;
            int rows_len = 0, columns_len = 0;
         

            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out rows_len, out columns_len, true))
            {
                return (Utils.ReturnErrorStr("Error: data must be a valid array!"));
            }

            // The second argument is Data_In_Rows, even though its error message mentions
            // Uncertainty.
            bool data_in_rows = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref data_in_rows)) return ("Error: Uncertainty must boolean");
            }
            bool uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref uncertainty)) return ("Error: Uncertainty must boolean");
            }

            // num_rows counts the series and must be 2. num_columns counts the pairs: for example,
            // 2 columns of 50 rows gives 50 pairs.
            int num_rows = data_in_rows ? rows_len : columns_len;
            int num_columns = data_in_rows ? columns_len : rows_len;
            if (num_rows != 2)
            {
                if (data_in_rows)
                {
                    return ("Error: For Data_In_Rows=true {data} array must contain 2 rows");
                }
                else
                {
                    return ("Error: For Data_In_Rows=false {data} array must contain 2 columns");
                }
            }


            // Row-oriented data is rotated in place so the fitting code sees the same layout as
            // column data.
            if (data_in_rows == true)
            {
                //rotate the data matrix 
                Utils.rotate_array_itself(data, rows_len, columns_len);
            }


            double alpha, tau;
            int Dir;

            double[] goodness_of_fit = new double[4];

            // Gets alpha, tau and the four goodness-of-fit statistics from the data. Dir is then
            // set from tau truncated to an int.
            Utils.CopulaBiFit_CalcParamsAndStatistics(0, out alpha, out tau, goodness_of_fit, data, data_len, rows_len, columns_len, data_in_rows ? 1 : 0);
            Dir = (int)tau;

            if (uncertainty)
            {
                // With uncertainty, alpha and Dir are replaced by the native sampled fit, while
                // goodness_of_fit keeps the values from the deterministic fit.
                if (1 != LantarioCopulaBiClaytonFitP_Core(out alpha, out Dir, data, num_columns, 1, -1, error_buffer))
                {
                    return (Utils.ReturnErrorStr(ref error_buffer));
                }
            }

            //add result and return fit object
            string fit_function = "LantarioCopulaBiClayton(";
            string str = "";
            // Alpha is written to up to 15 digits with trailing zeros removed. The arguments are
            // joined with the locale list delimiter so the formula parses in the user's locale.
            Utils.dbl_to_str_no_lastzeros(ref str, alpha, 15);
            fit_function += str + Utils.list_delimiter + Dir.ToString() + ")";

            // The statistics are cached under strRef before the fit object is returned.
            Utils.FitStatsCache_AddCommon_LIBCore(strRef, goodness_of_fit, fit_function, null);

            return (Utils.ReturnFitObject(strRef, fit_function, goodness_of_fit));

        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }


}
