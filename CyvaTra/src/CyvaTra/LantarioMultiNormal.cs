/*
 * Spreadsheet function that takes a vector of means and a square covariance matrix, has the native
 * LantarioMultiNormal_Core fill one value per mean, and spills that vector into the formula's
 * output range. Evaluate first measures the output range, then flattens both arguments with
 * CDigitsArray.InitArray. It rejects mismatched shapes with literal error text before any native
 * code runs. A native failure is reported from the class's static error_buffer, which the core
 * writes into. Because Volatile is true, the spreadsheet recalculates the function on every
 * recalculation, not only when its inputs change.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using System.Collections.Generic;



namespace CyvaTra
{
    public class LantarioMultiNormal : ICustomFunction
    {
        /// <summary>
        /// Five slots: the means and the covariance matrix as required Variant arguments, then
        /// three optional numbers. Empty cells are not turned into zeros.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point. It returns a byte that Evaluate compares with Utils.BYTE_TRUE, fills
        /// rc with rc_len results, and on failure leaves a message in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioMultiNormal_Core(
            double[] rc, int rc_len,
            double[] s, int w,              //0 s, 1w
            double[] D, int w2,              //2 double[] d     3 int n
            int idTwister,
            byte[] error_buffer);           //4 char *pErroMessage

        public LantarioMultiNormal()
        {
            this.functionParameters = new ParameterInfo[5]
            {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false}
            };
        }

        private string functionName = "LantarioMultiNormal";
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

        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Static, so one buffer serves every instance of this class and is reused on each call. It
        /// is read straight after a failed native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(
            IList<ParameterValue> parameters, EvaluationContext context)
        {
            //----------------------------------------------------------------------
            //the Output is the array format
            int rows = 0;
            int cols = 0;
            // rows and cols receive the size of the range that holds the formula. At the end they
            // decide whether the result is laid out as a row or a column.
            int cells_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            //----------------------------------------------------------------------

            //---------------------------------------------------------------------
            double[] Rc;     //0
            int rowRc, colRc;
            if (CDigitsArray.InitArray(parameters[0], out Rc, out int rcCount, out rowRc, out colRc, false) == false)
            {
                return Utils.ReturnErrorStr("Error: {data} must be a valid array!");
            }
            double[] CovMatrix;     //1
            int w, w2, w3;
            if (CDigitsArray.InitArray(parameters[1], out CovMatrix, out w, out w2, out w3, false) == false)
            {
                return "Error: {Cov_Matrix} must be a valid array!";
            }

            //----------------------------------------------------------------------
            //----------------------------------------------------------------------
            if (w3 != w2)
                return "Error: The width of the cov_matrix must be equal to its height";

            // A 1x3 or 3x1 block of means passes; a 2x3 block is rejected here.
            if (rowRc > 1 && colRc > 1)
                return "Error: Means values must be in a single row or column";

            //----------------------------------------------------------------------
            //----------------------------------------------------------------------
            if (rcCount != w3)
                return "Error: The width of the cov_matrix must be equal to the size of the array Means";
            //----------------------------------------------------------------------
            double[] res_Matrix = new double[rcCount];
            // res_Matrix gets one slot per mean, so 3 means with a 3x3 matrix give 3 results. The
            // matrix is passed with w, the first count InitArray returned for it, and -1 is given
            // as idTwister.
            if (Utils.BYTE_TRUE != LantarioMultiNormal_Core(res_Matrix, rcCount, Rc, rcCount, CovMatrix, w, -1, error_buffer))
            {
                return Utils.ReturnErrorStr( ref error_buffer);
            }
            else
            {
                // Ties go to a row. A single-cell or square output range gets a 1 x rcCount row,
                // while a 5x1 range gets an rcCount x 1 column.
                if (cols >= rows)
                {
                    CellValue[,] rr = new CellValue[1, rcCount];
                    for (int i = 0; i < rcCount; ++i)
                        rr[0, i] = res_Matrix[i];
                    return rr;
                }
                else
                {
                    CellValue[,] rc = new CellValue[rcCount, 1];    //交换了返回数组的2个维度
                    for (int i = 0; i < rcCount; ++i)
                        rc[i, 0] = res_Matrix[i];
                    return rc;
                }
            }
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
