/*
 * Exposes a spreadsheet array function that returns the eigenvalues of a square matrix into an
 * output range holding one cell per eigenvalue. Evaluate checks that the input is square and that
 * the number of output cells equals its size, then adjusts the matrix in place for symmetry. A
 * native routine fills a vector of that length, which is copied row by row into whatever shape the
 * output range has. Errors come back as text, native ones through a shared static error buffer.
 */
namespace CyvaTra
{
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using DevExpress.Spreadsheet.Functions;
    using DevExpress.Spreadsheet;

    public class LantarioEigenValues : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        const string functionName = "LantarioEigenValues";

        #region  #LantarioEigenValues
        /* 
		'   #LantarioEigenValues
		'   DESCRIPTION   : Returns the eigenvalues of a symmetric positive-definite square matrix
		*/
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioEigenValues_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioEigenValues_Core(double[] rc, double[] Matrix, int rows, int cols, byte[] error_bufer = null);
        #endregion

        #region error buffer
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		#endregion

        public LantarioEigenValues()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.MatrixOfNumeric) {ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.MatrixOfNumeric; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows_out = 0, cols_out = 0;
            // size is the total number of cells in the output range; rows_out and cols_out give
            // its shape for the copy at the end.
            int size = Utils.GetOutputCellsCount(out rows_out, out cols_out, ref context);

            double[] matrix;
            int n, rows, cols;
            if (!CDigitsArray.InitArray(parameters[0], out matrix, out n, out rows, out cols, false))
            {
                 return "Error: Matrix must be a valid array!";
            }

            if (rows != cols) return "Error: Matrix a must be square";

            int square_size = cols;

            // Only the cell count is checked. A 3x3 input accepts a 3x1 or a 1x3 output, but not a
            // 3x3 one.
            if (size != square_size)
            {
                return "Error: number of elements in the output must equal to the size of the matrix";
            }

            Utils.make_symmetic_LIBCore(matrix, square_size);

            // One slot per eigenvalue, so the buffer length equals the matrix dimension.
            double[] array_out = new double[square_size];

            if (1 != LantarioEigenValues_Core(array_out, matrix, square_size, square_size, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Values are laid out row by row over the output shape, so a 1x3 range shows them
            // across and a 3x1 range shows them down.
            CellValue[,] res = new CellValue[rows_out, cols_out];
            int k = 0;
            for (int i = 0; i < rows_out; i++)
            {
                for (int j = 0; j < cols_out; j++)
                    res[i, j] = array_out[k++];
            }
                
            return res;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // return a name of our custom function
            return functionName;
        }
    }
}
