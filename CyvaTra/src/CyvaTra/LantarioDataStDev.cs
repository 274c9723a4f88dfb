/*
 * Returns the population standard deviation of a data range in a 1x1 array result. Evaluate
 * flattens the input with CDigitsArray.InitArray, drops NaN entries, and takes the square root of
 * the mean squared deviation in C#. No usable values or a NaN result gives N/A, and an input that
 * cannot be read as an array gives a message.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.XtraSpreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace CyvaTra
{
    public class LantarioDataStDev : ICustomFunction
    {
        // delegate to appropriate the C++ implementation
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDataStDev_LIBCore(
                            double[] rc,
                            double[] data,
                            int rows,
                            int cols,
                            byte[] error_bufer = null
                            );

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioDataStDev";

        private readonly ParameterInfo[] functionParameters; // EXCEL function parameters

        public LantarioDataStDev()
        {
            // The first argument accepts a reference or an array. The second is optional, and like
            // the first it keeps empty cells empty instead of turning them into 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Array;
            }
        }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            int rows = 0;
            int cols = 0;
            // Fills rows and cols from the caller's output range through the context.
            int retval = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            double[] DataArray;
            int DataArraySize, cols_db, cols_wg;
            // On failure the message text is returned as the whole result rather than inside an
            // array.
            if (!CDigitsArray.InitArray(parameters[0], out DataArray, out DataArraySize, out cols_db, out cols_wg, true))
                return Utils.ReturnErrorStr("Error: {data} must be a valid array!");

            bool usePrePostmoments = false; // set default
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref usePrePostmoments)) usePrePostmoments = false;
            }

            // Calculated with the formulas used to calculate the moments at the distribution moments
            // https://stattrek.com/statistics/formulas
            double mean;
            // Only the first DataArraySize entries count, and NaN entries are removed before the
            // mean is taken.
            List<double> WithoutNaNList = DataArray.Take(DataArraySize).Where(d => !double.IsNaN(d)).ToList();
            CellValue[,] result = new CellValue[1, 1];
            // Average throws on an empty list, so N/A is returned before it is reached.
            if (WithoutNaNList.Count == 0)
            {
                result[0, 0] = "N/A";
                return result;
            }

            mean = WithoutNaNList.Average(); //calculates the mean
            // Divides by n, not n - 1. For 2, 4, 4, 4, 5, 5, 7, 9 the mean is 5, the squared
            // deviations sum to 32, the variance is 32/8 = 4, and the standard deviation is 2.
            double s_variance = WithoutNaNList.Select(v => (v - mean) * (v - mean)).Average();
            double s_stdev = Math.Sqrt(s_variance);

            // The single result cell holds the number, or N/A if the square root came out NaN.
            if (double.IsNaN(s_stdev)) result[0, 0] = "N/A"; else result[0, 0] = s_stdev;

            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
