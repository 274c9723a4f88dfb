/*
 * Returns the skewness of a data range as a one-row array spread across the caller's output cells.
 * Evaluate reads the output range size from the context, flattens the input with
 * CDigitsArray.InitArray, and requires the output to be exactly 1 by cols_wg. If the optional
 * second argument is true, it computes a single population skewness over all non-NaN values in C#
 * and repeats it in every column. Otherwise the native LantarioDataSkewness_LIBCore fills one
 * value per column. NaN results become N/A.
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
    public class LantarioDataSkewness : ICustomFunction
    {
        // delegate to appropriate the C++ implementation
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDataSkewness_LIBCore(
                            double[] rc,
                            double[] data,
                            int rows,
                            int cols,
                            byte[] error_bufer = null
                            );

        /// <summary>
        /// This static buffer is shared across all calls and instances and is passed to the native
        /// routine as its message buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioDataSkewness";

        private readonly ParameterInfo[] functionParameters; // EXCEL function parameters

        public LantarioDataSkewness()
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
            // rows and cols, the counts of the caller's output range, are what the shape check below
            // tests; the return value is not used.
            int retval = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            double[] DataArray;
            int DataArraySize, cols_db, cols_wg;
            // The trailing true is passed to InitArray as it stands. DataArraySize, cols_db and
            // cols_wg come back with the array and drive both branches below.
            if (!CDigitsArray.InitArray(parameters[0], out DataArray, out DataArraySize, out cols_db, out cols_wg, true))
                return Utils.ReturnErrorStr("Error: {data} must be a valid array!");

            // For example, an input with cols_wg = 3 must be entered into a 1x3 output range. Any
            // other shape returns this message instead of values.
            if (!((rows == 1) && (cols == cols_wg))) return string.Format("Error: output CellRange must be 1x{0}", cols_wg);

            // The returned function is an array, so we need to set the cells within the array argument passed to Evaluate, according to the cells of the array returned from the external function 
            bool usePrePostmoments = false; // set default
            if (parameters.Count > 1)
            {
                // A missing or unreadable second argument leaves the C# branch switched off.
                if (!Utils.GetDefaultArgBool(parameters[1], ref usePrePostmoments)) usePrePostmoments = false;
            }

            // Calculated with the formulas used to calculate the moments at the distribution moments
            // http://mathworld.wolfram.com/Skewness.html and http://mathworld.wolfram.com/SampleSkewness.html
            // Describes the skewness of a population. 
            if (usePrePostmoments)
            {
                // Only the first DataArraySize entries are used, and NaN entries are dropped
                // before any moment is taken. Fewer than three usable values fill every column
                // with N/A.
                List<double> WithoutNaNList = DataArray.Take(DataArraySize).Where(d => !double.IsNaN(d)).ToList();
                CellValue[,] result = new CellValue[1, cols_wg];
                if (WithoutNaNList.Count < 3)
                {
                    for (int i = 0; i < cols_wg; i++) result[0, i] = "N/A";
                    return result;
                }

                double mean = WithoutNaNList.Average();
                double variance = WithoutNaNList.Select(v => (v - mean) * (v - mean)).Average();
                // Zero variance would make the denominator zero, so every column gets N/A instead.
                if (variance == 0)
                {
                    for (int i = 0; i < cols_wg; i++) result[0, i] = "N/A";
                    return result;
                }

                double numerator = WithoutNaNList.Select(v => Math.Pow((v - mean), 3)).Average(); //calc the above numerator part
                // This is the population form: the mean of cubed deviations over the variance to
                // the power 1.5, with both divided by n. For 1, 2, 3, 6 the mean is 3, the
                // variance is 14/4 = 3.5, the cubed mean is 18/4 = 4.5, and the skewness is 4.5 /
                // 3.5^1.5 ≈ 0.687.
                double skewness = (numerator / Math.Pow(variance, 1.5));

                if (double.IsNaN(skewness))
                    for (int i = 0; i < cols_wg; i++) result[0, i] = "N/A";
                else
                    for (int i = 0; i < cols_wg; i++) result[0, i] = skewness;

                return result;
            }

            double[] rc = new double[cols_wg];
            // The native routine receives cols_db and cols_wg as its rows and cols arguments and
            // writes one result per column into rc.
            LantarioDataSkewness_LIBCore(rc, DataArray, cols_db, cols_wg, error_buffer);

            CellValue[,] arResult = new CellValue[1, cols_wg];
            int pos = 0;
            for (int i = 0; i < cols_wg; i++)
            {
                // pos advances in step with i, so column i shows rc[i], or N/A when that value is
                // NaN.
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
