/*
 * Transforms a square numeric matrix with a scalar T through the native LantarioMarkovMatrix_Core
 * routine and spills the square result into the output range. Evaluate reads the matrix with its
 * row and column counts and converts T to a number. It then checks that the input is square and
 * that the output range has exactly the same shape. The core writes n x n values into a flat
 * buffer, which is copied into cells row by row, and a core failure returns the text left in the
 * shared static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.XtraSpreadsheet.Formulas;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// LantarioMarkovMatrix function
    /// </summary>
    public class LantarioMarkovMatrix : ICustomFunction
    {
        /// <summary>
        /// Static and shared by all instances; the core writes its failure message here.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioMarkovMatrix";
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// rows and cols describe the input matrix, the core fills rc, and a return value of 1
        /// means success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMarkovMatrix_Core(
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] double[] rc,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] double[] Matrix,
            int rows, int cols,
            double T,
            byte[] error_buffer);

        public LantarioMarkovMatrix()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero=false}};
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
            get { return ParameterType.Array; }
        }
        bool IFunction.Volatile
        {
            get { return false; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            /* -------- Data input -------- */
            int rows = 0;
            int cols = 0;
            int len = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            double[] Matrix;
            int input_len1, input_row, input_cols;

            // This overload also gives the input's row and column counts, which the shape checks
            // below need.
            if (!CDigitsArray.InitArray(parameters[0], out Matrix, out input_len1, out input_row, out input_cols, false))
                return "Error: {Matrix} must be a valid array!";

            double T = 0.0;

            // T only has to convert to a number; if it does not, evaluation ends with an error
            // text.
            if (!Utils.coerce_to_double(parameters[1], ref T)) return "Error: {T} must be a valid value >=0";

            if (input_cols != input_row) { return "Error: Input Matrix must be square"; }

            // The output range must have the same size as the input, e.g. a 3x3 input needs a 3x3
            // output range.
            if (rows != input_row || cols != input_cols) return "Error: Output Matrix must be square";

            // The side is widened to long before squaring, so n x n is multiplied in 64-bit
            // arithmetic rather than in int.
            long st = (long)input_cols;
            long outlen = st * st;
            double[] result_data = new double[outlen];


            if (1 != LantarioMarkovMatrix_Core(result_data, Matrix, input_row, input_cols, T, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            CellValue[,] range = new CellValue[rows, cols];
            int k = 0;
            // Row-major copy: result_data[i * cols + j] goes to cell [i, j].
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++) range[i, j] = result_data[k++];
            }
            return range;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
