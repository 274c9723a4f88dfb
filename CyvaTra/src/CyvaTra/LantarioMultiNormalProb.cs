/*
 * Spreadsheet function that returns one number from the native LantarioMultiNormalProb_Core for a
 * data vector, a means vector and a square covariance matrix. Evaluate flattens the three
 * arguments with CDigitsArray.InitArray. It then checks that data and means have the same count,
 * that each lies in one row or column, and that the matrix is square with a side equal to that
 * count. Any failed check returns its literal error text before native code runs. A native failure
 * returns the message the core left in the static error_buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using System.Collections.Generic;



namespace CyvaTra
{
    public class LantarioMultiNormalProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point; it writes its result into rc and returns a byte tested against
        /// Utils.BYTE_TRUE. Each array travels with a count: data with n1, means with n2, and the
        /// matrix with the first count InitArray returned for it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioMultiNormalProb_Core(
            out double rc,
            double[] data, int n1,         //2 data
            double[] means, int n2,                //0.1 means
            double[] CovMatrix, int w2,            //3 CovarianceMatrix
            byte[] error_buffer);           //4 char *pErroMessage

        public LantarioMultiNormalProb()
        {
            // Six slots: data, means and covariance matrix as required Variant arguments, then
            // three optional numbers.
            this.functionParameters = new ParameterInfo[6]
            {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false}
            };
        }

        private string functionName = "LantarioMultiNormalProb";
        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Variant; }
        }

        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Shared by all instances of this class and overwritten by each failing native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(
            IList<ParameterValue> parameters, EvaluationContext context)
        {
            //----------------------------------------------------------------------
            int rows = 0;
            int cols = 0;
            int cells_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            //----------------------------------------------------------------------

            //---------------------------------------------------------------------
            double[] Data;     //0
            int row1, col1;
            if (CDigitsArray.InitArray(parameters[0], out Data, out int n1, out row1, out col1, false) == false)
            {
                return Utils.ReturnErrorStr("Error: {data} must be a valid array!");
            }
            double[] CMean;     //0
            int row2, col2;
            if (CDigitsArray.InitArray(parameters[1], out CMean, out int n2, out row2, out col2, false) == false)
            {
                return "Error: {means} must be a valid array!";
            }
            double[] CovMatrix;     //1
            int w3, w4, w5;
            if (CDigitsArray.InitArray(parameters[2], out CovMatrix, out w3, out w4, out w5, false) == false)
            {
                return "Error: {Cov_Matrix} must be a valid array!";
            }

            //---------------------------------------------------------------------
            //---------------------------------------------------------------------
            if (n1 != n2)
                return "Error: Data and Means arrays must contain same number of cells";
            //---------------------------------------------------------------------
            if (col1 > 1 && row1 > 1)
                return "Error: Data values must be in single row or column";

            // Data and means are each allowed as a 1xN or Nx1 strip. A 2x2 block of 4 cells is
            // rejected even though its count matches.
            if (col2 > 1 && row2 > 1)
                return "Error: Means values must be in single row or column";

            // Because n1 already equals n2, this ties the matrix height to both vectors: data and
            // means of 3 cells need a matrix 3 rows high.
            if (n1 != w4)
                return "Error: The number of rows in CovarianceMatrix must equal the number of elements in Means";

            // Completes the square check: a 3x3 matrix passes, while a 3x4 matrix fails here.
            if (w5 != w4)
                return "Error: The number of rows in CovarianceMatrix must equal the number of columnss";

            //----------------------------------------------------------------------
            double rc;
            // w3 is passed as the matrix size, meaning the total count InitArray reported for the
            // whole matrix rather than its side length.
            if (Utils.BYTE_TRUE != LantarioMultiNormalProb_Core(out rc, Data, n1, CMean, n2, CovMatrix, w3, error_buffer))
            {
                return Utils.ReturnErrorStr( ref error_buffer);
            }
            // The double converts implicitly to a ParameterValue, so a success fills a single
            // cell.
            return rc;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
