/*
 * Produces a running statistic over a data array, one result per output cell, where cell i
 * summarises the first i+1 data values. A numeric second argument strictly between 0 and 1 selects
 * a running quantile, found by sorting each prefix. Text selects mean, standard deviation,
 * variance, skewness or kurtosis, built from running power sums that grow by one term per step.
 * Results fill the output range row by row, and cells with too few values for the chosen statistic
 * hold "#NA".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioRollingStats : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }};
        string functionName = "LantarioRollingStats";
        public LantarioRollingStats()
        { }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false/*isVolatile*/; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int r1, c1;
            // r1 and c1 receive the output range's shape, and out_cells is how many results are
            // produced.
            int out_cells = Utils.GetOutputCellsCount(out r1, out c1, ref context);
            int original_out_cells = out_cells;

            CellValue[,] returnValue = new CellValue[r1, c1];

            double[] data;
            int data_len;

            int rows, cols;

            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out rows, out cols, false))
            {
                return Utils.ReturnErrorStr("Error: {data} must be a valid array!");
            }

            // Output cell i reads data[0..i], so there must be at least one value per output cell;
            // a 3×2 output over 5 values is rejected here.
            if (data_len < out_cells)
            {
                return "Error: The length of the output array must not exceed the length of the input array";
            }

            double mean, m, sum_temp3, sum_temp4, temp, sum_temp, sum_temp2, stat;
            bool mean_flag = false;
            bool sd_flag = false;
            bool var_flag = false;
            bool skew_flag = false;
            bool kurt_flag = false;

            string statsStr = "";
            double statDbl = 0;
            bool isAlpha = false;

            if (parameters.Count() > 1)
            {
                if (Utils.param_is_missing(parameters[1]))
                {
                    return "Error: Statistics string not recognised";
                }
            }

            // A value that reads as a number is taken as a quantile level alpha and must lie
            // strictly inside (0,1).
            if (Utils.coerce_to_double(parameters[1], ref statDbl))
            {
                isAlpha = true;
                if (statDbl <= 0 || statDbl >= 1)
                {
                    return "Error: statistic must be on (0,1)";
                }
            }
            else if (Utils.coerce_to_string(parameters[1], ref statsStr))
            {
                // Keywords are case-sensitive substring tests tried in this order, and the first
                // match wins: "Var" also matches "Variance", and text containing both "Mean" and
                // "Var" selects the mean.
                if (statsStr.IndexOf("Mean") > -1 || statsStr.IndexOf("Average") > -1)
                    mean_flag = true;
                else if (statsStr.IndexOf("Stdev") > -1 || statsStr.IndexOf("standard deviation") > -1)
                    sd_flag = true;
                else if (statsStr.IndexOf("Var") > -1 || statsStr.IndexOf("Variance") > -1)
                    var_flag = true;
                else if (statsStr.IndexOf("Skew") > -1 || statsStr.IndexOf("Skewness") > -1)
                    skew_flag = true;
                else if (statsStr.IndexOf("Kurt") > -1 || statsStr.IndexOf("Kurtosis") > -1)
                    kurt_flag = true;
                else
                {
                    return "Error: statistic must be on (0,1)";
                }
            }
            else
            {
                return "Error: statistic must be on (0,1)";
            }

            double[] quantile_data;

            if (isAlpha)
            {
                // With fewer than 1/alpha + 1 values (for alpha 0.25, fewer than 5), every output
                // cell is "#NA" and nothing is computed.
                if (data_len < (1.0 / statDbl + 1))
                {
                    for (int r = 0; r < r1; r++)
                    {
                        for (int c = 0; c < c1; c++)
                        {
                            returnValue[r, c] = "#NA";
                        }

                    }
                    return returnValue;
                }

                quantile_data = new double[data_len];
                for (int i = 0; i < data_len; i++)
                { quantile_data[i] = 0.0; }

                // loop through data, one at a time
                for (int i = 0; i < out_cells; i++)
                {
                    // Output cells are placed row by row using the output's column count, so the
                    // output may have a different shape from the input.
                    int r = (int)(i / (double)c1);
                    int c = i % c1;
                    // The prefix is recopied at each step because the sort below works on
                    // quantile_data itself, and the next step needs the first i+1 values in their
                    // original order.
                    for (int j = 0; j < i + 1; j++)
                        quantile_data[j] = data[j];

                    // Cells whose prefix is shorter than RoundUp_LIBCore's value for 1/min(alpha,
                    // 1−alpha) get "#NA". The min makes the rule symmetric, so alpha 0.1 and alpha
                    // 0.9 both start from 1/0.1 = 10.
                    if (i + 1 < (int)(Utils.RoundUp_LIBCore((1.0 / Math.Min(statDbl, 1.0 - statDbl)))))
                    {
                        returnValue[r, c] = "#NA";
                        continue;
                    }

                    Utils.LantarioSort_DLL(quantile_data, i + 1);

                    // Picks index trunc(n·alpha) of the sorted prefix, with n = i+1; for n = 8 and
                    // alpha 0.25 that is index 2, and because alpha < 1 the index stays below n.
                    returnValue[r, c] = quantile_data[(int)(Math.Truncate((i + 1) * statDbl))];
                }
                return returnValue;
            }

            // Running sums of x, x², x³ and x⁴. The higher sums are only updated inside the
            // branches that need them, which stays consistent because the flags do not change
            // during the loop.
            temp = 0;
            sum_temp = 0.0;
            sum_temp2 = 0.0;
            sum_temp3 = 0.0;
            sum_temp4 = 0.0;

            for (int i = 0; i < out_cells; i++)
            {
                int r = (int)(i / (double)c1);
                int c = i % c1;

                sum_temp += data[i];

                mean = (sum_temp / (i + 1));

                if (mean_flag)
                {
                    returnValue[r, c] = mean;
                }
                else
                {
                    temp = (data[i] * data[i]);

                    sum_temp2 += temp;

                    // m is mean², so sum_temp2 − n·m is the sum of squared deviations, Σx² −
                    // n·mean².
                    m = (mean * mean);

                    // Divides by n−1 = i, so the first cell is "#NA". For data 2, 4: mean 3, Σx² =
                    // 20, (20 − 2·9)/1 = 2, giving variance 2 and standard deviation √2.
                    if (sd_flag)
                    {
                        if (i == 0)
                        {
                            returnValue[r, c] = "#NA";
                        }
                        else
                            returnValue[r, c] = Math.Sqrt((sum_temp2 - (i + 1) * m) / (i));
                    }
                    else if (var_flag)
                    {
                        if (i == 0)
                        {
                            returnValue[r, c] = "#NA";
                        }
                        else
                            returnValue[r, c] = (sum_temp2 - (i + 1) * m) / (i);
                    }
                    else
                    {
                        double temp2 = temp * data[i];

                        sum_temp3 += temp2;
                        // stat is mean³ here and becomes mean⁴ before the kurtosis formula.
                        stat = m * mean;
                        if (skew_flag)
                        {
                            if ((i + 1) <= 2)
                            {
                                returnValue[r, c] = "#NA";
                            }
                            else
                            {
                                // i briefly holds the count n = i+1 for the formula and is
                                // restored on the next line; leaving it changed would make the
                                // loop skip output cells.
                                i = i + 1;
                                // Σx³ − 3·mean·Σx² + 2n·mean³ is Σ(x − mean)³ expanded. It is
                                // scaled by n·√(n−1)/(n−2) and divided by the squared-deviation
                                // sum to the power 3/2, which needs n ≥ 3.
                                double result = i * Math.Sqrt(i - 1) / (i - 2) * (double)(sum_temp3 - 3.0 * mean * sum_temp2 + 2.0 * i * stat) / Math.Pow((sum_temp2 - (i) * m), (3.0 / 2.0));
                                i = i - 1;
                                returnValue[r, c] = result;
                            }

                        }
                        else
                        {
                            temp = temp2 * data[i];
                            sum_temp4 += temp;
                            stat = stat * mean;
                            if (kurt_flag)
                            {
                                if ((i + 1) <= 3)
                                {
                                    returnValue[r, c] = "#NA";
                                }
                                else
                                {
                                    i = i + 1;
                                    // Σx⁴ − 4·mean·Σx³ + 6·mean²·Σx² − 3n·mean⁴ is Σ(x − mean)⁴
                                    // expanded. It is scaled by n(n+1)/((n−1)(n−2)(n−3)) and
                                    // divided by the squared sample variance, then 3(5 −
                                    // 3n)/((n−2)(n−3)) is added. The n ≥ 4 rule keeps those
                                    // divisors nonzero, and i is restored afterwards as in the
                                    // skewness branch.
                                    double result = (sum_temp4 - 4.0 * mean * sum_temp3 + 6.0 * m * sum_temp2 - 3.0 * (i) * stat) * (i) * (i + 1) / (double)((i - 1) * (double)(i - 2) * (i - 3)) / Math.Pow((sum_temp2 - (i) * m) / (i - 1.0), 2.0) + 3.0 * (5 - 3 * (i)) / (double)((i - 2) * (double)(i - 3));
                                    i = i - 1;

                                    returnValue[r, c] = result;

                                }
                            }
                        }
                    }
                }

            }

            return returnValue;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
