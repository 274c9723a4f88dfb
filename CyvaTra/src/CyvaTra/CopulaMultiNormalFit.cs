/*
 * Exposes two spreadsheet functions that fit a copula to a data range and then return one sample
 * from the fitted copula across the calling cell range. Each Evaluate reads the data array and two
 * optional boolean flags, and sizes a square matrix from the data's shape. A native fit routine
 * fills that matrix; for the T variant it also fills a nu value. The matrix then goes to the
 * native sampler with a sample count of one, and the sampled values are laid out down the first
 * column or along the first row of the output range. Each class keeps one static error buffer that
 * its native calls write their messages into.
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
    public class LantarioCopulaMultiNormalFit : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Describes the three arguments to the spreadsheet engine: a required data array and two
        /// optional values, with empty cells not turned into zero.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Fits the normal copula from the data grid into rc; the caller treats only a return of
        /// exactly 1 as success and otherwise reads the message left in the error buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiNormalFitP_Core(double[] rc, int rc_len, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);

        /// <summary>
        /// Draws from a normal copula given a square matrix of side matrix_size, writing rc_len
        /// values into rc; the caller treats a return of 0 as the only failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiNormal_Core(double[] rc, int rc_len, double[] covariance, int matrix_size,  int samples, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Shared by every instance and every call of this class; a failed native call leaves its
        /// message here for Utils.ReturnErrorStr to read.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioCopulaMultiNormalFit";

        public LantarioCopulaMultiNormalFit()
        {
            functionParameters = new ParameterInfo[] 
            { 
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false}, 
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}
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

        /// <summary>
        /// Volatile, so each recalculation of the sheet runs Evaluate again and draws a new sample.
        /// </summary>
        bool IFunction.Volatile
         {
             get { return true; }
        }
        

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string output_range;
            int out_rows = 0;
            int out_cols = 0;
            // The number of cells in the calling range fixes how many sampled values are
            // requested, and out_rows and out_cols give its shape for the layout at the end.
            int count = Utils.GetOutputCellsCount(out output_range, out out_rows, out out_cols, ref context);
            double[] Data;
            int rows, cols, itype;

            // Flattens the first argument into Data with its row and column counts; anything that
            // cannot be read as an array returns an error string instead of a sample.
            if (!CDigitsArray.InitArray(parameters[0], out Data, out itype, out rows, out cols, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            bool _Uncertainty = false;

            if (parameters.Count > 1)
            {
                // When a second argument is present it must convert to a boolean, or the cell
                // shows an error text and no native call is made.
                if (!Utils.GetDefaultArgBool(parameters[1], ref _Uncertainty)) return "Error: Uncertainty must boolean";
            }

            bool Data_is_Ranks = false;

            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref Data_is_Ranks)) return "Error: Uncertainty must boolean";
            }

            int out_cov_matrix_size;

            // The matrix side follows the data's shape: rows when the first flag is true, columns
            // otherwise. For a 100-by-3 range with the flag false the side is 3, so 9 doubles are
            // allocated.
            if (_Uncertainty)
            {
                out_cov_matrix_size = rows;
            }
            else
            {
                out_cov_matrix_size = cols;
            }

            int out_cov_matrix_length = out_cov_matrix_size * out_cov_matrix_size;
            double[] CorrMatrix = new double[out_cov_matrix_length];

            // The first flag goes into the Data_In_Rows slot and the second into the Uncertainty
            // slot, each as 1 or 0, with -1 passed for idTwister.
            if (1 != LantarioCopulaMultiNormalFitP_Core(CorrMatrix, out_cov_matrix_length, Data, rows, cols, _Uncertainty ? 1 : 0, Data_is_Ranks ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            int success;
            double[] res = new double[count];

            // One sample (samples = 1) is drawn from the matrix just fitted, filling res with
            // count values.
            success = LantarioCopulaMultiNormal_Core(res, count, CorrMatrix, out_cov_matrix_size, 1, -1, error_buffer);

            if (success == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // A range taller than wide is filled down the first column, anything else along the
            // first row. A two-dimensional range therefore only gets its first row or column
            // filled.
            CellValue[,] output = new CellValue[out_rows, out_cols];
            
            //IF it is a vertical array enter it this way
            if (out_rows > out_cols)
            {
                for (int i = 0; i < out_rows; i++) output[i, 0] = res[i];
            }
            else
            {
                for (int i = 0; i < out_cols; i++) output[0, i] = res[i];
            }
            return output;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Follows the same flow as the normal fit class, except that the native fit also returns nu,
    /// which is passed to the T sampler together with the matrix.
    /// </summary>
    public class LantarioCopulaMultiTFit : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Works like the normal fit routine but also writes a fitted value into Nu; again only a
        /// return of 1 counts as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiTFitP_Core(out double Nu, double[] rc, int rc_len, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiT_Core(double[] rc, int rc_len, double nu, double[] covariance, int matrix_size, int samples, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Separate from the normal fit class's buffer, so each class's failures land in its own
        /// static array.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioCopulaMultiTFit";

        public LantarioCopulaMultiTFit()
        {
            functionParameters = new ParameterInfo[] 
            { 
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false}, 
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}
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
            string output_range;
            int out_rows = 0;
            int out_cols = 0;
            int count = Utils.GetOutputCellsCount(out output_range, out out_rows, out out_cols, ref context);
            double[] Data;
            int rows, cols, itype;

            if (!CDigitsArray.InitArray(parameters[0], out Data, out itype, out rows, out cols, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            bool _Uncertainty = false;

            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref _Uncertainty)) return "Error: Uncertainty must boolean";
            }

            bool Data_is_Ranks = false;

            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref Data_is_Ranks)) return "Error: Uncertainty must boolean";
            }

            int out_cov_matrix_size;

            if (_Uncertainty)
            {
                out_cov_matrix_size = rows;
            }
            else
            {
                out_cov_matrix_size = cols;
            }

            int out_cov_matrix_length = out_cov_matrix_size * out_cov_matrix_size;
            double[] CorrMatrix = new double[out_cov_matrix_length];

            // Set only by the fit call below and used only when that call returns 1.
            double nu;

            if (1 != LantarioCopulaMultiTFitP_Core(out nu, CorrMatrix, out_cov_matrix_length, Data, rows, cols, _Uncertainty ? 1 : 0, Data_is_Ranks ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            int success;
            double[] res = new double[count];

            // The sampler receives the same nu and matrix side that the fit produced.
            success = LantarioCopulaMultiT_Core(res, count, nu, CorrMatrix, out_cov_matrix_size, 1, -1, error_buffer);

            if (success == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // A 1-by-1 output takes the else branch and receives res[0] in its single cell.
            CellValue[,] output = new CellValue[out_rows, out_cols];
            
            //IF it is a vertical array enter it this way
            if (out_rows > out_cols)
            {
                for (int i = 0; i < out_rows; i++) output[i, 0] = res[i];
            }
            else
            {
                for (int i = 0; i < out_cols; i++) output[0, i] = res[i];
            }
            return output;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
    
}
