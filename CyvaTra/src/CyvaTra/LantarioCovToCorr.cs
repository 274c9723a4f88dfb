/*
 * Provides a spreadsheet function that turns a square covariance matrix into a correlation matrix
 * by passing the work to a native library routine. Evaluate reads the input range into a flat
 * array with CDigitsArray.InitArray. It checks that the matrix is square and has the same shape as
 * the output range, then calls LantarioCovToCorr_Core. Finally it spreads the flat result back
 * over the output cells row by row. A native failure comes back as text taken from the static
 * error_buffer, returned in place of the array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioCovToCorr : ICustomFunction
    {
        /// <summary>
        /// Evaluate treats any return value other than 1 as a failure and then reads the message
        /// from the buffer passed as error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCovToCorr_Core(double[] CorrMatrix, int rc_len, double[] CovMatrix, int matrix_size, byte[] error_bufer = null);


        #region ICustomFunction Members
        readonly ParameterInfo[] functionParameters;
        public LantarioCovToCorr()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };

        }
         /// <summary>
         /// This buffer is shared by every instance and every call of this function. On failure,
         /// Utils.ReturnErrorStr turns its contents into the text Evaluate returns.
         /// </summary>
         static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioCovToCorr";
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
        /// <summary>
        /// The function is not volatile because its result depends only on the input matrix.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

          
            int nrows_out = 0;
            int ncols_out = 0;
            int rc_size = Utils.GetOutputCellsCount(out nrows_out, out ncols_out, ref context);
          

            double[] CovMatrix;
            int rows_cov;
            int cols_cov;
            int full_cov;

            if (!CDigitsArray.InitArray(parameters[0], out CovMatrix, out full_cov, out rows_cov, out cols_cov, true))
                return "Error: {corr_matrix} is not valid";


            if ((rows_cov != cols_cov)) return "Error: Input Matrix must be square";
            
            // The output range must have exactly the input's shape, so a 3x3 covariance range
            // needs a 3x3 selection. Otherwise the copy loop below would not line up with rc.
            if (!(nrows_out == rows_cov && ncols_out == cols_cov))
            {
             return "Error: Output and input matrices must be of same size";
            }
           
           
            double[] rc = new double[rc_size];
            if (1 != LantarioCovToCorr_Core(rc, rc_size, CovMatrix, rows_cov, error_buffer))
                return Utils.ReturnErrorStr(ref error_buffer);
            

            CellValue[,] CellsPtr = new CellValue[nrows_out, ncols_out];
            int count = 0;
            // The copy is row-major because count advances fastest along j. For a 2x2 matrix,
            // rc[0..3] lands in (0,0), (0,1), (1,0) and (1,1). After the check above, rows_cov and
            // cols_cov equal the output shape.
            for (int i = 0; i < rows_cov; i++)
                for (int j = 0; j < cols_cov; j++)
                    CellsPtr[i, j] = (CellValue)rc[count++];

            return CellsPtr;

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

       
    }
}
