/*
 * Computes the mean, variance, skewness and kurtosis of an aggregate built from paired frequency
 * and severity distribution strings, with an optional correlation matrix, through one native call.
 * The function must be entered as an array formula over four cells in a line, or over a
 * four-by-two block in either orientation. In the two-wide form, one line holds labels and the
 * other holds values. Infinite moments are shown as the text Undefined.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioAggregateMultiMoments : ICustomFunction
    {
        /// <summary>
        /// Two required distribution arrays and an optional correlation matrix.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Pair, ParameterAttributes.None){ConvertEmptyValueToZero = false},
        new ParameterInfo(ParameterType.Pair, ParameterAttributes.None){ConvertEmptyValueToZero = false},
        new ParameterInfo(ParameterType.Pair, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
    };

        /// <summary>
        /// Returns all four moments through out parameters, and 0 on failure. CorrMatrix is null
        /// when no matrix was given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern byte LantarioAggregateMultiMoments_LIBCore(out double Mean, out double Variance, out double Skewness, out double Kurtosis, string[] lpstrFrequencyArray, string[] lpstrSeverityArray, int PairsCount, double[] CorrMatrix, int idTwister = -1, byte[] error_bufer = null);


        private string functionName = "LantarioAggregateMultiMoments";

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // RowsCount and ColsCount keep the real range shape, which is used to size RetArr.
            // output_rows and output_cols are normalized so that output_rows is the larger side: a
            // 2-row by 4-column range gives output_rows 4 and output_cols 2.
            int RowsCount = 0;
            int ColsCount = 0;

            int output_rows, output_cols;
            int output_cells_count = Utils.GetOutputCellsCount(out RowsCount, out ColsCount, ref context);
            if (RowsCount > ColsCount)
            {
                output_rows = RowsCount;
                output_cols = ColsCount;
            }
            else
            {
                output_rows = ColsCount;
                output_cols = RowsCount;
            }




            // After normalization, only 4x2 and 4x1 pass. A 4x4 range normalizes to 4x4 and a 3x4
            // range to 4x3, and both are rejected.
            if ((output_rows != 4 || output_cols != 2) && (output_rows != 4 || output_cols != 1))
                return "Output area must be 2x4(4x2) or 1x4(4x1)";

            string[] FreqDistrArr;
            // The distribution arrays are read with coerce_to_string_array. Either a failure or a
            // null result gives the same error.
            if (!Utils.coerce_to_string_array(parameters[0], out FreqDistrArr))
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");
            if (FreqDistrArr == null)
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");

            string[] SevDistrArr;
            if (!Utils.coerce_to_string_array(parameters[1], out SevDistrArr))
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");
            if (SevDistrArr == null)
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");

            if (FreqDistrArr.Length != SevDistrArr.Length)
                return "Error: frequency and severity distributions numbers must be equal";

            int Count = FreqDistrArr.Length;
            double[] CorrMatr = null;
            // The optional matrix must be square, with a side equal to the number of distribution
            // pairs. For example, 3 pairs need a 3x3 matrix. Its flattened values are passed in
            // CorrMatr.
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    int i_digits_count;
                    int i_rows_count, i_cols_count;
                    if (!CDigitsArray.InitArray(parameters[2], out CorrMatr, out i_digits_count, out i_rows_count, out i_cols_count, false))
                    {
                        return "Error: corr_matrix is not valid";
                    }
                    if (i_rows_count != i_cols_count)
                    {
                        return "Error: corr_matrix must be square";
                    }
                    if (i_rows_count != Count)
                    {
                        return "Error: corr_matrix size must be equal to functions count";
                    }
                }
            }



            byte lb_rc = 0;
            double mean = 0;
            double variance = 0;
            double skewness = 0;
            double kurtosis = 0;

            // -1 is passed for idTwister, and failures leave their message in the shared
            // error_buffer.
            lb_rc = LantarioAggregateMultiMoments_LIBCore(out mean, out variance, out skewness, out kurtosis, FreqDistrArr, SevDistrArr, Count, CorrMatr, -1, error_buffer);
            if (lb_rc == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }


            DevExpress.Spreadsheet.CellValue[,] RetArr = new DevExpress.Spreadsheet.CellValue[RowsCount, ColsCount];
            // Tall layout: when there are two columns, labels go in column 0. Values always go in
            // column output_cols - 1, which is column 1 for 4x2 and column 0 for 4x1.
            if (RowsCount > ColsCount)
            {
                if (output_cols == 2)
                {
                    RetArr[0, 0] = "Mean";
                    RetArr[1, 0] = "Variance";
                    RetArr[2, 0] = "Skewness";
                    RetArr[3, 0] = "Kurtosis";
                }

                // An infinite moment is written as the text Undefined instead of a number. The
                // same test is applied to each of the four moments.
                if (Utils.is_infinity(mean))
                    RetArr[0, output_cols - 1] = "Undefined";
                else
                    RetArr[0, output_cols - 1] = mean;

                if (Utils.is_infinity(variance))
                    RetArr[1, output_cols - 1] = "Undefined";
                else
                    RetArr[1, output_cols - 1] = variance;

                if (Utils.is_infinity(skewness))
                    RetArr[2, output_cols - 1] = "Undefined";
                else
                    RetArr[2, output_cols - 1] = skewness;

                if (Utils.is_infinity(kurtosis))
                    RetArr[3, output_cols - 1] = "Undefined";
                else
                    RetArr[3, output_cols - 1] = kurtosis;
            }
            else
            {
                // Wide layout: here output_cols equals RowsCount. With two rows, labels fill row
                // 0, and values go in row output_cols - 1, which is the last row.
                if (output_cols == 2)
                {
                    RetArr[0, 0] = "Mean";
                    RetArr[0, 1] = "Variance";
                    RetArr[0, 2] = "Skewness";
                    RetArr[0, 3] = "Kurtosis";
                }

                if (Utils.is_infinity(mean))
                    RetArr[output_cols - 1, 0] = "Undefined";
                else
                    RetArr[output_cols - 1, 0] = mean;

                if (Utils.is_infinity(variance))
                    RetArr[output_cols - 1, 1] = "Undefined";
                else
                    RetArr[output_cols - 1, 1] = variance;

                if (Utils.is_infinity(skewness))
                    RetArr[output_cols - 1, 2] = "Undefined";
                else
                    RetArr[output_cols - 1, 2] = skewness;

                if (Utils.is_infinity(kurtosis))
                    RetArr[output_cols - 1, 3] = "Undefined";
                else
                    RetArr[output_cols - 1, 3] = kurtosis;
            }
            return RetArr;

        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }

        /// <summary>
        /// Static buffer shared by every call of this class. ReturnErrorStr reads it right after a
        /// failed native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
