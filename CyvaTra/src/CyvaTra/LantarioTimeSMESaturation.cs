/*
 * Fills the calling range with values computed by a native routine from an initial population, one
 * probability per output cell and an optional conditional flag. Evaluate sizes the output from the
 * calling range and checks that the probability array matches that size. It then calls the core,
 * which writes one value per cell into a buffer. The buffer is laid down the range's first column
 * or along its first row, depending on the range's shape. On failure, the message comes from the
 * static error buffer shared by every instance.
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
    public class LantarioTimeSMESaturation : ICustomFunction
    {
        /// <summary>
        /// Returns 0 on failure, with the message written to the error buffer. The initial
        /// population and the conditional flag are passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeSMESaturation_Core(double[] rc, Int32 rc_len, ref double InitalPopulation, double[] Prob, Int32 Prob_Length, ref int Conditional, Int32 idTwister = -1, Byte[] error_bufer = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeSMESaturation";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioTimeSMESaturation()
        {
            // Arguments: initial population and probabilities (both required), then an optional
            // Conditional flag.
            functionParameters = new ParameterInfo[3];
            functionParameters[0] = new ParameterInfo(ParameterType.Variant) { ConvertEmptyValueToZero = false };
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

            // The longer side of the calling range sets the output length and direction, and a tie
            // goes to rows. A 5-by-1 range gives 5 values down a column, a 1-by-4 range gives 4
            // values across a row, and a 3-by-2 range gives 3 values down its first column only.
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

            double InitalPopulation = 0.0;
            // The initial population is required and must coerce to a number.
            if (!Utils.coerce_to_double(parameters[0], ref InitalPopulation))
                return "Error: InitalPopulation is not valid";

            double[] Prob;
            Int32 Prob_Length;
            if (!CDigitsArray.InitArray(parameters[1], out Prob, out Prob_Length))
            {
                return "Error: Probabilities must be a valid array";
            }
            // Exactly one probability per output cell is required; a 5-cell column needs 5
            // probabilities.
            if (output_length != Prob_Length)
                return "Error: Probabilities length must be equal to output length";

            bool Conditional = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2],ref Conditional))
                {
                    return "Error: Conditional must be TRUE or FALSE";
                }
            }

            Int32 bRes;

            double[] Res = new double[output_length];

            // The flag crosses to the core as 1 or 0.
            int iCondtional = (Conditional ? 1 : 0);
            bRes = LantarioTimeSMESaturation_Core(Res, output_length, ref InitalPopulation, Prob, output_length, ref iCondtional, -1, error_buffer);

            // 0 means failure; any other return value counts as success.
            if (0 == bRes)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                
                // The array matches the whole calling range, but the loop sets only output_length
                // cells, starting at the top-left and moving one step per value.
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
