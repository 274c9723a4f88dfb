/*
 * Fills the calling range with one value per cell from a native routine that takes per-cell
 * minimum and maximum arrays and a correlation factor. Evaluate takes the output length and
 * direction from the calling range's shape and requires both arrays to match that length. It then
 * reads the optional factor and calls the core, which writes into a result buffer. The buffer is
 * laid along the range's first column or first row. On failure, the message comes from the static
 * error buffer shared by every instance.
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
    public class LantarioTimeSMEUniform : ICustomFunction
    {
        /// <summary>
        /// Returns 0 on failure. Evaluate passes output_length as both rc_len and arr_len, since
        /// Min and Max have been checked to that length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeSMEUniform_Core(double[] rc, Int32 rc_len, double[] Min, double[] Max, Int32 arr_len,
            ref double CorrFactor,
            Int32 idTwister = -1, Byte[] error_bufer = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeSMEUniform";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioTimeSMEUniform()
        {
            // Arguments: MinValues and MaxValues (both required), then an optional
            // CorrelationFactor.
            functionParameters = new ParameterInfo[3];
            functionParameters[0] = new ParameterInfo(ParameterType.TextOrNumericArray) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.TextOrNumericArray) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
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

            // The longer side of the calling range sets the direction, and a tie goes to rows. A
            // 3-by-1 range yields 3 values down, while a 1-by-5 range yields 5 across.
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
            // Both arrays must hold exactly output_length entries, and Min is checked first.
            if (output_length != MinLen)
                return "Error: MinValues length must be equal to output length";

            double[] Max;
            Int32 MaxLen;
            if (!CDigitsArray.InitArray(parameters[1], out Max, out MaxLen))
                return "Error: MaxValues must be a valid array";
            if (output_length != MaxLen)
                return "Error: MaxValues length must be equal to output length";

            // 0.9999 is used when the third argument is absent or left empty; a supplied value
            // must coerce to a number.
            double CorrFactor = 0.9999;
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                    if (!Utils.coerce_to_double(parameters[2], ref CorrFactor))
                        return "Error: CorrelationFactor must be a value";
            }

            Int32 bRes;

            double[] Res = new double[output_length];

            bRes = LantarioTimeSMEUniform_Core(Res, output_length, Min, Max, output_length, ref CorrFactor, -1, error_buffer);

            // 0 signals failure, and the core's text in error_buffer is returned.
            if (0 == bRes)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // Sized to the whole calling range, but only output_length cells are filled,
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
