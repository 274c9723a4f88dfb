/*
 * Wraps a native tranche calculation as a volatile array function. It takes frequency and severity
 * distributions, two ranges of tranche bounds and an optional time-out, and writes one result per
 * tranche into the cells the formula covers. Each distribution argument yields an expression plus
 * a constant flag and constant value, and the native call receives these as separate arguments.
 * Evaluate requires the two bound arrays to have the same length and the output range to hold
 * exactly that many cells before it calls the native library once. A zero byte from the call
 * returns the text from the shared static error buffer instead of the array.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioAggregateTranche : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // Define an array that describes the function's parameters.
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]
      {
            // Information about the first function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },

            // Information about the second function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },

            // Information about the third function argument.
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference, DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference, DevExpress.Spreadsheet.Functions.ParameterAttributes.None)
            { ConvertEmptyValueToZero=false },
            new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.HasDefaultValue)
            { ConvertEmptyValueToZero=false }
      };

        /// <summary>
        /// Static, so every instance shares it. It is read only when the native call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioAggregateTranche";

        public LantarioAggregateTranche()
        {
        }

        /// <summary>
        /// Native entry point that fills rc with tranhes_count values, takes the constant flags as
        /// 1 or 0, and returns 0 on failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", ExactSpelling = false, CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregateTranche_LIBCore(double[] rc, int tranhes_count, string Frequency,
                                                    int bConstFrequency,
                                                    double dbConstFrequency,
                                                    string Severity,
                                                    int bConstSverity,
                                                    double dbConstSeverity,
                                                    double[] mins,
                                                    double[] maxs,
                                                    double TimeOutParam,
                                                    int idTwister,
                                                    byte[] error_buffer);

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
            // Declare that the function returns an array.
            get { return DevExpress.Spreadsheet.Functions.ParameterType.ArrayValue; }
        }

        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            // Declare that the result must be recalculated every time.
            get { return true; }
        }

        // Perform the function's calculations, and return the result as a parameter value.
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            //Frequency distribution
            bool bFrequencyConst = true;
            double dbFrequencyConst = 0;
            string FrequencyDistribution="";
            // Alongside the expression text, this yields bFrequencyConst and dbFrequencyConst,
            // which are forwarded to the native call rather than used here.
            if (!Utils.GetDistributionExpression(parameters[0], out FrequencyDistribution, out bFrequencyConst, out dbFrequencyConst, false)) return ("Error: Frequency Distribution is not valid");
            //Severity distribution
            bool bSeverityConst = true;
            double dbSeverityrConst = 0;
            string SeverityDistribution = "";
            if (!Utils.GetDistributionExpression(parameters[1], out SeverityDistribution, out bSeverityConst, out dbSeverityrConst, false)) return ("Error: Severity Distribution is not valid");

            //mins
            double[] mins = null;
            int mins_count = 0;
            // mins and maxs come from Reference arguments. Each range becomes a double array with
            // its own count, and the counts are compared below.
            if (!CDigitsArray.InitSingleDimArray(parameters[2], out mins, out mins_count))
            {
                return ("Error: mins is not valid");
            }
            //maxs
            double[] maxs = null;
            int maxs_count = 0;
            if (!CDigitsArray.InitSingleDimArray(parameters[3], out maxs, out maxs_count))
            {
                return ("Error: maxs is not valid");
            }
            // 60000 is kept when the time-out argument is absent or missing. A supplied value that
            // fails to convert ends the evaluation with an error.
            double TimeOutParam = 60000;
            if (parameters.Count>4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    if (!Utils.coerce_to_double(parameters[4], ref TimeOutParam))
                    {
                        return ("Error: Timeout value is not valid");
                    }
                }
            }

            int rows_count = 1;
            int columns_count = 1;
            // The output range size is read here so it can be compared with the tranche count once
            // the bound arrays have been checked.
            int total_items = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);

            // Bounds are paired by index, so arrays of different lengths are rejected before any
            // native call.
            if (mins_count != maxs_count)
            {
                return ("Error: The lengths of {min} and {max} arrays must be same");
            }
            int tranches_count = mins_count;

            // For example, mins {0, 100, 500} and maxs {100, 500, 1000} give 3 tranches, so the
            // formula must cover 3 cells, such as a 3 by 1 or 1 by 3 range. A 2 by 2 range gives 4
            // and returns the error ending in (3).
            if (total_items != tranches_count)
            {
                return ("Error: Output array length must be equal to number of tranches ("+ tranches_count.ToString() + ")");
            }

            //call special core function for arrays
            double[] rc = new double[tranches_count];
            // idTwister is passed as -1, and the constant flags are passed as 1 or 0.
            byte result = LantarioAggregateTranche_LIBCore(rc, tranches_count, FrequencyDistribution, bFrequencyConst?1:0, dbFrequencyConst,
                SeverityDistribution, bSeverityConst?1:0, dbSeverityrConst, mins, maxs, TimeOutParam, -1, error_buffer);

            
            // On failure no array is built, and the error text from error_buffer is the whole
            // result.
            if (result == 0)
            {
                return (Utils.ReturnErrorStr(ref error_buffer));
            }
            else
            {

                // rc is copied row by row into an array shaped like the output range. Because
                // total_items equals tranches_count, count ends exactly at the length of rc.
                // Unlike LantarioAggregateProductU, the values are stored directly, without
                // Utils.return_distrib_value.
                CellValue[,] weights = new CellValue[rows_count, columns_count];
                int count = 0;
                for (int i = 0; i < rows_count; i++)
                    for (int k = 0; k < columns_count; k++)
                        weights[i, k] = rc[count++];

                return (weights);
            }
        }

        /// <summary>
        /// Ignores the culture and returns functionName.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
