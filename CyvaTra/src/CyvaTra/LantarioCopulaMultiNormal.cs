/*
 * Exposes a spreadsheet function that takes a square matrix range and returns one sample of the
 * native normal copula across the calling cell range. Evaluate checks that the matrix is readable
 * and square, then chooses between two native entry points. One also receives the top-left output
 * cell's reference string and the output shape; the other receives only the matrix and the result
 * buffer. Results are laid out along the first column or row, and failures return text, including
 * any message a native call leaves in the class's static error buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using CyvaTra;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioCopulaMultiNormal : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiNormal_Core(double[] rc, int rc_len, double[] covariance, int matrix_size,  int samples, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Variant of the sampler that also takes a reference string for an output cell and the
        /// output range's row and column counts.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiNormal_LIBCore(double[] rc, int rc_len, string strFncRef, int OutRows, int OutCols, double[] covariance, int matrix_size, int samples, int idTwister = -1, byte[] error_bufer = null);


        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioCopulaMultiNormal";

        public LantarioCopulaMultiNormal()
        {
            functionParameters = new ParameterInfo[] 
            { 
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false}
            };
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
             get { return true; }
        }
        

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int out_r = 1;
            int out_c = 1;
            int count = Utils.GetOutputCellsCount(out out_r, out out_c, ref context);

            double[] CorrMatrix;
            int rows, cols, itype;

            // The single argument is flattened into CorrMatrix together with its dimensions, and
            // an unreadable range returns error text.
            if (!CDigitsArray.InitArray(parameters[0], out CorrMatrix, out itype, out rows, out cols, false))
            {
                return "Error: CorrMatrix is not valid";
            }
            else
            {
                // Only a square matrix passes: a 3-by-3 range gives a side of 3, while a 3-by-4
                // range returns this error text.
                if (rows != cols) return "Error: The width of the cov_matrix must be equal to its height";
            }

            //ok, within here everything might be fine
            int out_cov_matrix_size = cols;

            int success;
            double[] res = new double[count];
            
            // When the top-left output cell can be resolved, its reference string and the shape
            // from GetOutputCellsCount go to the LIB entry point; otherwise the plain sampler
            // runs.
            if (Utils.GetTopLeftOutputCell(out string strFncRef, out int OutRows, out int OutCols, ref context))
            {
                success = LantarioCopulaMultiNormal_LIBCore(res, count, strFncRef, out_r, out_c, CorrMatrix, out_cov_matrix_size, 1, -1, error_buffer);
            }
            else
            {
                success = LantarioCopulaMultiNormal_Core(res, count, CorrMatrix, out_cov_matrix_size, 1, -1, error_buffer);
            }

            // Both entry points share this check, where 0 is the only value treated as failure.
            if (success == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            CellValue[,] output = new CellValue[out_r, out_c];
            
            //IF it is a vertical array enter it this way
            if (out_r > out_c)
            {
                for (int i = 0; i < out_r; i++) output[i, 0] = res[i];
            }
            else
            {
                for (int i = 0; i < out_c; i++) output[0, i] = res[i];
            }
            return output;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
