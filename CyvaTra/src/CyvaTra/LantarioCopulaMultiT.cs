/*
 * Exposes a spreadsheet function that samples the native T copula once, given a numeric nu and a
 * square matrix range, and spreads the values over the calling cells. Evaluate validates nu, then
 * the matrix, and only then reads the output range, so invalid input returns error text before any
 * result buffer is allocated. The layout follows the other copula functions: first column for
 * ranges taller than wide, first row otherwise. When the native call fails, the message is read
 * from the class's static error buffer.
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
    public class LantarioCopulaMultiT : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Samples with nu and a square matrix of side matrix_size, writing rc_len values into rc;
        /// the caller treats 0 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiT_Core(double[] rc, int rc_len, double nu, double[] covariance, int matrix_size, int samples, int idTwister = -1, byte[] error_bufer = null);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioCopulaMultiT";

        public LantarioCopulaMultiT()
        {
            // Both arguments are required: nu first, then the matrix range.
            functionParameters = new ParameterInfo[] 
            { 
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false}, 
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
   
            double nu = 0.0;

            // A nu that cannot be converted to a double returns error text before the matrix is
            // read.
            if (!Utils.coerce_to_double(parameters[0], ref nu)) return "Error: nu is not valid";

            double[] CorrMatrix;
            int rows, cols, itype;

            if (!CDigitsArray.InitArray(parameters[1], out CorrMatrix, out itype, out rows, out cols, false))
            {
                return "Error: CorrMatrix is not valid";
            }
            else
            {
                // A non-square range such as 2 by 3 is rejected here, while a 2-by-2 range gives a
                // side of 2.
                if (rows != cols) return "Error: The width of the cov_matrix must be equal to its height";
            }

            //ok, within here everything might be fine
            int out_cov_matrix_size = cols;

            int out_r = 1;
            int out_c = 1;
            int count = Utils.GetOutputCellsCount(out out_r, out out_c, ref context);

            int success;
            double[] res = new double[count];

            // One sample is drawn, and count from the output range sets its length.
            success = LantarioCopulaMultiT_Core(res, count, nu, CorrMatrix, out_cov_matrix_size, 1, -1, error_buffer);

            if (success == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // For a 4-by-1 range the first loop copies res[0] to res[3] into the column.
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
