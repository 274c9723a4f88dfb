/*
 * Fills the calling range with one value per cell from a native routine that takes per-cell
 * minimum, mode and maximum arrays, a distribution name and a correlation factor. Evaluate takes
 * the output length and direction from the calling range's shape and requires each of the three
 * arrays to match that length. It then reads the distribution text and the optional factor and
 * calls the core. The core writes its results into a buffer, which is laid along the range's first
 * column or first row. On failure, the message comes from the static error buffer shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;
using ModelRisk.Common.Functions;
using System.Threading;

namespace CyvaTra
{
    public class LantarioTimeSMEThreePoint : ICustomFunction
    {
        /// <summary>
        /// Returns 0 on failure. Evaluate passes output_length as both rc_len and arr_len, because
        /// all three input arrays have been checked to that length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeSMEThreePoint_Core(double[] rc, Int32 rc_len, double[] Min, double[] Mode, double[] Max, Int32 arr_len,
            string Distribution, ref double CorrFactor,
            Int32 idTwister = -1, Byte[] error_bufer = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeSMEThreePoint";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioTimeSMEThreePoint()
        {
            // Arguments: MinValues, ModeValues, MaxValues and Distribution (all required), then an
            // optional CorrelationFactor.
            functionParameters = new ParameterInfo[5];
            functionParameters[0] = new ParameterInfo(ParameterType.TextOrNumericArray) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.TextOrNumericArray) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.TextOrNumericArray) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Variant) { ConvertEmptyValueToZero = false };
            functionParameters[4] = new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.TextOrNumericArray; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            Int32 nrows = 1, ncols = 1;
            Int32 output_length = Utils.GetOutputCellsCount(out nrows, out ncols, ref context);

            Int32 row_step = 0;
            Int32 col_step = 0;

            // The longer side of the calling range decides the direction, and a tie goes to rows.
            // A 4-by-1 range yields 4 values down a column, while a 1-by-6 range yields 6 across a
            // row.
            if (nrows >= ncols)
            {
                output_length = nrows;
                row_step = 1;
                col_step = 0;
            }
            else
            {
                output_length = ncols;
                row_step = 0;
                col_step = 1;
            }

            double[] Min;
            Int32 MinLen;
            if (!CDigitsArray.InitArray(parameters[0], out Min, out MinLen))
                return "Error: MinValues must be a valid array";
            // Each array must have exactly output_length entries. The three checks run in order,
            // so the first mismatch is the one reported.
            if (output_length != MinLen)
                return "Error: MinValues length must be equal to output length";

            double[] Mode;
            Int32 ModeLen;
            if (!CDigitsArray.InitArray(parameters[1], out Mode, out ModeLen))
                return "Error: ModeValues must be a valid array";
            if (output_length != ModeLen)
                return "Error: ModeValues length must be equal to output length";

            double[] Max;
            Int32 MaxLen;
            if (!CDigitsArray.InitArray(parameters[2], out Max, out MaxLen))
                return "Error: MaxValues must be a valid array";
            if (output_length != MaxLen)
                return "Error: MaxValues length must be equal to output length";

            string Distribution = "";
            // Distribution is passed to the core as text; only its coercion is checked here, not
            // which name it holds.
            if (!Utils.coerce_to_string(parameters[3], ref Distribution))
                return "Error: Distribution is not defined";

            // 0.9999 is used when the fifth argument is absent or left empty; a supplied value
            // must coerce to a number.
            double CorrFactor = 0.9999;
            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                    if (!Utils.coerce_to_double(parameters[4], ref CorrFactor))
                        return "Error: CorrelationFactor must be a value";
            }

            Int32 bRes;

            double[] Res = new double[output_length];

            bRes = LantarioTimeSMEThreePoint_Core(Res, output_length, Min, Mode, Max, output_length, Distribution, ref CorrFactor, -1, error_buffer);

            // 0 signals failure; the text the core wrote into error_buffer is returned instead of
            // values.
            if (0 == bRes)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The array spans the whole calling range, but only output_length cells are set,
                // starting at the top-left along the chosen direction.
                CellValue[,] results = new CellValue[nrows, ncols];
                int row_idx = 0;
                int col_idx = 0;
                //put the data in the array
                for (int jj = 0; jj < output_length; jj++)
                {
                    results[row_idx, col_idx] = Res[jj];
                    row_idx += row_step;
                    col_idx += col_step;
                }

                return results;
            }
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
