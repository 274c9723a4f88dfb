/*
 * Exposes a spreadsheet array function that returns the Cholesky factor of a square matrix into an
 * output range of exactly the same size. Evaluate reads the output range shape from the context,
 * loads the input, and checks that it is square and matches that shape. It then adjusts the matrix
 * in place for symmetry and calls a native routine that fills a flat array, which is copied row by
 * row into the result grid. Validation and native errors come back as text, the latter from a
 * shared static error buffer.
 */
namespace CyvaTra
{
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using DevExpress.Spreadsheet.Functions;
    using DevExpress.Spreadsheet;

    public class LantarioCholesky : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        const string functionName = "LantarioCholesky";

        #region  #LantarioCholesky
        /* 
		=====================================================================================================
		'   #LantarioCholesky
		'   DESCRIPTION   : Returns the Cholesky decomposition of a symmetric positive-definite square matrix
		'                   This matrix multiplied by its transpose gives the input matrix.
        =====================================================================================================
        */
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioCholesky_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCholesky_Core(double[] rc, double[] Matrix, int rows, int cols, byte[] error_bufer);
        #endregion
        #region error buffer
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        #endregion

        public LantarioCholesky()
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
            // rows_out and cols_out are the dimensions of the range the formula is entered into;
            // they are compared with the input shape below.
            int size = Utils.GetOutputCellsCount(out rows_out, out cols_out, ref context);

            double[] matrix;
            int n, rows, cols;
            if( !CDigitsArray.InitArray(parameters[0], out matrix, out n, out rows, out cols, true))  
            {
                 return "Error: Matrix must be a valid array!";
            }

            if (rows != cols) return "Error: Matrix a must be square";

            // A 3x3 input needs a 3x3 output range; a 3x4 or a 1x9 range is rejected even though
            // it may hold enough cells.
            if (rows_out != rows || cols_out != cols)
            {
                return "Error: input and output matrices must be of same size";
            }

            // make_symmetic_LIBCore adjusts the flat matrix in place before the native call, whose
            // description requires a symmetric positive-definite input.
            Utils.make_symmetic_LIBCore(matrix, rows);

            double[] array_out = new double[rows * rows];

            // Any return code other than 1 is treated as failure, and the buffer's text becomes
            // the cell result.
            if (1 != LantarioCholesky_Core(array_out, matrix, rows, cols, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // array_out is read in row-major order. For a 2x2 result, elements 0 and 1 fill row 0,
            // and elements 2 and 3 fill row 1.
            CellValue[,] chol = new CellValue[rows, cols];
            int k = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                    chol[i, j] = array_out[k++];
            }
                
            return chol;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // return a name of our custom function
            return functionName;
        }
    }
}
