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
    /// <summary>
    /// Spreadsheet function returning the variance of a data range as a single row, one cell per
    /// column of the data.
    /// </summary>
    public class LantarioDataVariance : ICustomFunction
    {
        // delegate to appropriate the C++ implementation
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDataVariance_LIBCore(
                            double[] rc,
                            double[] data,
                            int rows,
                            int cols,
                            byte[] error_bufer = null
                            );

        /// <summary>
        /// Shared across all instances and calls; the native library writes its error text into it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioDataVariance";

        private readonly ParameterInfo[] functionParameters; // EXCEL function parameters

        public LantarioDataVariance()
        {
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
            // Only the rows and cols outputs are used; the return value is discarded.
            int retval = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            double[] DataArray;
            int DataArraySize, cols_db, cols_wg;
            if (!CDigitsArray.InitArray(parameters[0], out DataArray, out DataArraySize, out cols_db, out cols_wg, true))
                return Utils.ReturnErrorStr("Error: {data} must be a valid array!");

            // The output range must be exactly one row wide and match the data's column count,
            // otherwise an error string is returned.
            if (!((rows == 1) && (cols == cols_wg))) return string.Format("Error: output CellRange must be 1x{0}", cols_wg);

            // The returned function is an array, so we need to set the cells within the array argument passed to Evaluate, according to the cells of the array returned from the external function 
            bool usePrePostmoments = false; // set default
            if (parameters.Count > 1)
            {
                // If the flag cannot be read, the native path is used.
                if (!Utils.GetDefaultArgBool(parameters[1], ref usePrePostmoments)) usePrePostmoments = false;
            }

            // Calculated with the formulas used to calculate the moments at the distribution moments
            // http://mathworld.wolfram.com/Variance.html and http://mathworld.wolfram.com/SampleVariance.html
            // Describes the variance of a population. Sample var is used as default.
            if (usePrePostmoments)
            {
                double mean;
                // All columns are pooled after dropping NaN entries, so every output cell receives
                // the same value.
                List<double> WithoutNaNList = DataArray.Take(DataArraySize).Where(d => !double.IsNaN(d)).ToList();
                CellValue[,] result = new CellValue[1, cols_wg];
                // An empty set would make Average throw, so N/A is returned first.
                if (WithoutNaNList.Count == 0)
                {
                    for (int i = 0; i < cols_wg; i++) result[0, i] = "N/A";
                    return result;
                }

                // Mean
                mean = WithoutNaNList.Average(); //calculates the mean
                // Population variance divides by the count; for 1, 2, 3 this gives 2/3, not the
                // sample value 1.
                double s_variance = WithoutNaNList.Select(v => (v - mean) * (v - mean)).Average(); //all numbers minus (the average squared) and take the average of that result

                if (double.IsNaN(s_variance))
                    for (int i = 0; i < cols_wg; i++) result[0, i] = "N/A";
                else
                    for (int i = 0; i < cols_wg; i++) result[0, i] = s_variance;

                return result;
            }

            double[] rc = new double[cols_wg];
            // The native return code and error buffer are not checked; NaN results become N/A
            // below.
            LantarioDataVariance_LIBCore(rc, DataArray, cols_db, cols_wg, error_buffer);

            CellValue[,] arResult = new CellValue[1, cols_wg];
            int pos = 0;
            for (int i = 0; i < cols_wg; i++)
            {
                if (double.IsNaN(rc[pos])) arResult[0, i] = "N/A"; else arResult[0, i] = (CellValue)rc[pos];
                pos++;
            }
            return arResult;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
