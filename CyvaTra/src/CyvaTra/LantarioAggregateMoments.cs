/*
 * Exposes a spreadsheet function that returns the mean, variance, skewness and kurtosis of an
 * aggregate built from a frequency and a severity distribution, computed by one native call.
 * Evaluate first checks that the formula's output block is four cells long and one or two cells
 * wide. It then reads the arguments, calls the library, and lays the four moments out vertically
 * or horizontally to match the block. A two-wide block also gets a label next to each value, and
 * any moment is_infinity flags is shown as Undefined.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioAggregateMoments : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        public LantarioAggregateMoments()
        {
            // Frequency and severity are required; the third argument is an optional flag.
            functionParameters = new ParameterInfo[]{
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        string functionName = "LantarioAggregateMoments";

        public string Name
        {
            get { return functionName; }
        }

        #region Core Declarations

        /// <summary>
        /// Evaluate passes 1 in bIsValueFrequency, with the number in dbValueFrequency, when the
        /// frequency argument is a fixed value. The four moments come back through out parameters,
        /// and a return of 0 is treated as failure, with the message in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregateMoments_LIBCore(string FrequencyDist,
                                                               int bIsValueFrequency,
                                                               double dbValueFrequency,
                                                               string SeverityDist,
                                                               int Iterative,
                                                               out double Mean,
                                                               out double Variance,
                                                               out double Skewness,
                                                               out double Kurtosis,
                                                               int nFlags = 0,
                                                               int TimeOut = -1,
                                                               int idTwister = -1,
                                                                byte[] error_buffer = null);

        #endregion

        /// <summary>
        /// Shared by all calls through this class; it is read right after a failed call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            // Array return type, matching the CellValue[,] block built in Evaluate.
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
        {
            // Not volatile: recalculated only when inputs change.
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // 'SHEET LINKING
            int rk; int ck;
            int nrows, ncols;
            // The shape is checked before any argument, so a wrongly sized output area reports
            // that error even when the arguments are also bad.
            int array_size = Utils.GetOutputCellsCount(out rk, out ck, ref context);
            // nrows takes the larger dimension and ncols the smaller, so a 2x4 block (rk=2, ck=4)
            // gives nrows=4 and ncols=2, the same as 4x2. A square block, where rk equals ck,
            // falls to the else branch and is then rejected by the check below.
            if (rk > ck)
            {
                nrows = rk;
                ncols = ck;
            }
            else
            {
                nrows = ck;
                ncols = rk;
            }

            // Accepted only when nrows is 4 and ncols is 1 or 2; a 4x3 or 3x2 area, for example,
            // gets the message.
            if ((nrows != 4) || (ncols != 2))
            {
                if ((nrows != 4) || (ncols != 1))
                    return "Output area must be 2x4(4x2) or 1x4(4x1)";
            }

            //-------------------------------------------------------------------------------------
            string sFreqDistr = "";
            bool bIsFixValue = false;
            double dbFreqValue = double.NaN;
            // Unlike the severity, the frequency may be a fixed value, reported through
            // bIsFixValue and dbFreqValue.
            if (!Utils.GetDistributionExpression(parameters[0], out sFreqDistr, out bIsFixValue, out dbFreqValue, false))
                return "Error: Frequency Distribution is not valid";

            string sSevDistr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out sSevDistr))
                return "Error: Severity Distribution is not valid";

            bool bDensity = false;
            // Passed to the native call as its Iterative argument, as 1 or 0; false is used when
            // the argument is absent.
            if (parameters.Count > 2)
            {
                if (!Utils.coerce_to_bool(parameters[2], ref bDensity))
                    return "Error: Density is not valid";
            }

            //------------------------------- Call function --------------------------------------------

            double mean;
            double variance;
            double skewness;
            double kurtosis;
            // nFlags 0, TimeOut -1 and idTwister -1 are fixed here.
            int call_result = LantarioAggregateMoments_LIBCore(sFreqDistr,
                                                          (bIsFixValue) ? 1 : 0,
                                                          dbFreqValue,
                                                          sSevDistr,
                                                          (bDensity) ? 1 : 0,
                                                          out mean,
                                                          out variance,
                                                          out skewness,
                                                          out kurtosis,
                                                          0, -1, -1, error_buffer);

            if (call_result == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // Sized with the original rk and ck, so the block matches the output area exactly.
                CellValue[,] _ret = new CellValue[rk, ck];
                // Vertical layout: the moments run down rows 0 to 3. With two columns, column 0
                // holds the labels and column 1 (ncols - 1) the values; with one column, the
                // values go in column 0.
                if (rk > ck)
                {
                    if (ncols == 2)
                    {
                        _ret[0, 0] = "Mean";
                        _ret[1, 0] = "Variance";
                        _ret[2, 0] = "Skewness";
                        _ret[3, 0] = "Kurtosis";
                    }

                    // Each moment that is_infinity flags is written as the text Undefined instead
                    // of a number.
                    if (Utils.is_infinity(mean))
                    {
                        _ret[0, ncols - 1] = "Undefined";
                    }
                    else
                    {
                        _ret[0, ncols - 1] = mean;
                    }

                    if (Utils.is_infinity(variance))
                    {
                        _ret[1, ncols - 1] = "Undefined";
                    }
                    else
                    {
                        _ret[1, ncols - 1] = variance;
                    }

                    if (Utils.is_infinity(skewness))
                    {
                        _ret[2, ncols - 1] = "Undefined";
                    }
                    else
                    {
                        _ret[2, ncols - 1] = skewness;
                    }

                    if (Utils.is_infinity(kurtosis))
                    {
                        _ret[3, ncols - 1] = "Undefined";
                    }
                    else
                    {
                        _ret[3, ncols - 1] = kurtosis;
                    }
                }
                else
                {
                    // Horizontal layout: here ncols holds rk, the row count. With two rows, the
                    // labels fill row 0 and the values row 1; with one row, the values fill row 0
                    // across columns 0 to 3.
                    if (ncols == 2)
                    {
                        _ret[0, 0] = "Mean";
                        _ret[0, 1] = "Variance";
                        _ret[0, 2] = "Skewness";
                        _ret[0, 3] = "Kurtosis";
                    }

                    if (Utils.is_infinity(mean))
                    {
                        _ret[ncols - 1, 0] = "Undefined";
                    }
                    else
                    {
                        _ret[ncols - 1, 0] = mean;
                    }

                    if (Utils.is_infinity(variance))
                    {
                        _ret[ncols - 1, 1] = "Undefined";
                    }
                    else
                    {
                        _ret[ncols - 1, 1] = variance;
                    }

                    if (Utils.is_infinity(skewness))
                    {
                        _ret[ncols - 1, 2] = "Undefined";
                    }
                    else
                    {
                        _ret[ncols - 1, 2] = skewness;
                    }

                    if (Utils.is_infinity(kurtosis))
                    {
                        _ret[ncols - 1, 3] = "Undefined";
                    }
                    else
                    {
                        _ret[ncols - 1, 3] = kurtosis;
                    }
                }

                return _ret;
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
