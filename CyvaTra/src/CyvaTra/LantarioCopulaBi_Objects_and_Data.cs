/*
 * Registers DevExpress spreadsheet custom functions for two-variable copulas, in two groups. The
 * sampling functions (LantarioCopulaBiNormal, LantarioCopulaBiT, LantarioCopulaData,
 * LantarioCopulaDataSeries) are volatile. Each checks its arguments and the shape of the output
 * range, asks a native routine in ModelRisk_CoreForLIB.dll to fill a double buffer, and copies
 * that buffer into a CellValue grid. On a zero return, the message is read back from the class's
 * static error buffer. The *Object functions are not volatile and call nothing native; they only
 * format their arguments into a call text such as "LantarioCopulaBiClayton(2<delimiter>1)".
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that draws one pair of values from the native bivariate normal copula
    /// routine and spills them into a two-cell range.
    /// </summary>
    public class LantarioCopulaBiNormal : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Native sampler that fills rc with rc_len doubles. A return of 0 is treated as failure,
        /// and the message is then read from the byte buffer passed last.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiNormal_Core([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1), Out] double[] rc, int rc_len, double Covariance, int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioCopulaBiNormal";

        public LantarioCopulaBiNormal()
        {
            // A single required Covariance value. Empty cells are not turned into zero, so the
            // coerce helper sees them as empty rather than as 0.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false} // Covariance
            };
        }

        #region IFunction Implementation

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
        /// Volatile, so the spreadsheet re-evaluates the function, and draws a new pair, on every
        /// recalculation and not only when Covariance changes.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double Covariance = 0;

            // Validation happens before the output shape is checked, so a bad Covariance is
            // reported even when the range is also the wrong size.
            if (!Utils.coerce_to_double(parameters[0], ref Covariance)) return "Error: Covariance is not valid";

            int OutputArrayRows = 1, OutputArrayColumns = 1;
            // The sizes are taken from the range the formula occupies in context; the returned
            // count is the only thing checked.
            int cells = Utils.GetOutputCellsCount(out OutputArrayRows, out OutputArrayColumns, ref context);
            // Exactly two cells are accepted. A 1x2 range passes, as does a 2x1 range, but a
            // single cell or a 2x2 range gets the error string instead.
            if (cells != 2) { return "Error: output array must contain 2 cells"; }

            byte retval;

            double[] rc = new double[2];
            // The length 2 matches the buffer, and -1 is the declared default of the idTwister
            // parameter. error_buffer is the class's shared static buffer.
            retval = LantarioCopulaBiNormal_Core(rc, 2, Covariance, -1, error_buffer);

            // Zero means the native call failed; the text the native side wrote into error_buffer
            // is turned into the returned error string.
            if (retval == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                CellValue[,] ret = new CellValue[OutputArrayRows, OutputArrayColumns];

                // For a 2x1 range, 2 rows > 1 column, so both values go down the first column. For
                // a 1x2 range, they go across the first row.
                if (OutputArrayRows > OutputArrayColumns)
                {
                    ret[0, 0] = rc[0];
                    ret[1, 0] = rc[1];
                }
                else
                {
                    ret[0, 0] = rc[0];
                    ret[0, 1] = rc[1];
                }

                return ret;
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        /// <summary>
        /// Shared by every call of this class; a native call writes its error text here, and
        /// ReturnErrorStr reads it back right after that call.
        /// </summary>
        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Same flow as LantarioCopulaBiNormal, but the native call also takes nu, read from the first
    /// argument ahead of Covariance.
    /// </summary>
    public class LantarioCopulaBiT : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiT_Core([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1), Out] double[] rc, int rc_len, double nu, double Covariance, int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioCopulaBiT";

        public LantarioCopulaBiT()
        {
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // nu
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false} // Covariance
            };
        }

        #region IFunction Implementation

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

        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double nu = 0;
            double Covariance = 0;

            // nu is checked first, so if both arguments are invalid only the nu error is returned.
            if (!Utils.coerce_to_double(parameters[0], ref nu)) return "Error: nu is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref Covariance)) return "Error: Covariance is not valid";

            int OutputArrayRows = 1, OutputArrayColumns = 1;
            int cells = Utils.GetOutputCellsCount(out OutputArrayRows, out OutputArrayColumns, ref context);
            if (cells != 2) { return "Error: output array must contain 2 cells"; }

            byte retval;

            double[] rc = new double[2];
            // The pair comes back in rc[0] and rc[1], and is laid out by the same
            // rows-versus-columns rule as the normal copula.
            retval = LantarioCopulaBiT_Core(rc, 2, nu, Covariance, -1, error_buffer);

            if (retval == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                CellValue[,] ret = new CellValue[OutputArrayRows, OutputArrayColumns];

                if (OutputArrayRows > OutputArrayColumns)
                {
                    ret[0, 0] = rc[0];
                    ret[1, 0] = rc[1];
                }
                else
                {
                    ret[0, 0] = rc[0];
                    ret[0, 1] = rc[1];
                }

                return ret;
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Builds the text of a Clayton copula call from Alpha and an integer Direction; it returns a
    /// single string rather than sampling anything.
    /// </summary>
    public class LantarioCopulaBiClaytonObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        private string functionName = "LantarioCopulaBiClaytonObject";

        public LantarioCopulaBiClaytonObject()
        {
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // Alpha
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false} // Direction
            };
        }

        #region IFunction Implementation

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
            get { return ParameterType.Value; }
        }

        /// <summary>
        /// Not volatile: the result depends only on the two arguments, so it is recomputed only
        /// when they change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double Alpha = 0;
            Int32 Direction = 1;

            if (!Utils.coerce_to_double(parameters[0], ref Alpha)) return "Error: Alpha is not valid";

            // Direction must coerce to an integer; a failed Alpha check returns before Direction
            // is examined.
            if (!Utils.coerce_to_int(parameters[1], ref Direction)) return "Error: Direction is not valid";

            string final_ret = "LantarioCopulaBiClayton(";

            string p1 = "";
            // Alpha is formatted by the helper into p1, with 15 passed as its precision argument,
            // rather than by double.ToString.
            Utils.dbl_to_str_no_lastzeros(ref p1, Alpha, 15);

            // The arguments are joined with Utils.list_delimiter rather than a fixed comma. With
            // Alpha 2 and Direction 1 the text is "LantarioCopulaBiClayton(2", then the delimiter,
            // then "1)".
            final_ret += p1 + Utils.list_delimiter + Direction.ToString() + ")";

            return final_ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Frank counterpart of the Clayton object: same two arguments and checks, with Theta in place
    /// of Alpha and the LantarioCopulaBiFrank call name.
    /// </summary>
    public class LantarioCopulaBiFrankObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        private string functionName = "LantarioCopulaBiFrankObject";

        public LantarioCopulaBiFrankObject()
        {
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // Theta
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false} // Direction
            };
        }

        #region IFunction Implementation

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
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double Theta = 0;
            Int32 Direction = 1;

            if (!Utils.coerce_to_double(parameters[0], ref Theta)) return "Error: Theta is not valid";

            if (!Utils.coerce_to_int(parameters[1], ref Direction)) return "Error: Direction is not valid";

            string final_ret = "LantarioCopulaBiFrank(";

            string p1 = "";
            Utils.dbl_to_str_no_lastzeros(ref p1, Theta, 15);

            final_ret += p1 + Utils.list_delimiter + Direction.ToString() + ")";

            return final_ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Gumbel counterpart of the Clayton object: Theta and Direction formatted into a
    /// LantarioCopulaBiGumbel call text.
    /// </summary>
    public class LantarioCopulaBiGumbelObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        private string functionName = "LantarioCopulaBiGumbelObject";

        public LantarioCopulaBiGumbelObject()
        {
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // Theta
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false} // Direction
            };
        }

        #region IFunction Implementation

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
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double Theta = 0;
            Int32 Direction = 1;

            if (!Utils.coerce_to_double(parameters[0], ref Theta)) return "Error: Theta is not valid";

            if (!Utils.coerce_to_int(parameters[1], ref Direction)) return "Error: Direction is not valid";

            string final_ret = "LantarioCopulaBiGumbel(";

            string p1 = "";
            Utils.dbl_to_str_no_lastzeros(ref p1, Theta, 15);

            final_ret += p1 + Utils.list_delimiter + Direction.ToString() + ")";

            return final_ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Builds the call text for the bivariate normal sampling function from a single Covariance
    /// value; there is no Direction argument and no delimiter.
    /// </summary>
    public class LantarioCopulaBiNormalObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        private string functionName = "LantarioCopulaBiNormalObject";

        public LantarioCopulaBiNormalObject()
        {
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false} // Covariance
            };
        }

        #region IFunction Implementation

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
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double Covariance = 0;

            if (!Utils.coerce_to_double(parameters[0], ref Covariance)) return "Error: Covariance is not valid";

            // The text names the sampling function LantarioCopulaBiNormal with the covariance as
            // its only argument.
            string final_ret = "LantarioCopulaBiNormal(";

            string p1 = "";
            Utils.dbl_to_str_no_lastzeros(ref p1, Covariance, 15);

            final_ret += p1 + ")";

            return final_ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Builds the call text for the bivariate t sampling function from nu and Covariance, both
    /// formatted by the same helper.
    /// </summary>
    public class LantarioCopulaBiTObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        private string functionName = "LantarioCopulaBiTObject";

        public LantarioCopulaBiTObject()
        {
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // nu
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero = false} // Covariance
            };
        }

        #region IFunction Implementation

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
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double nu = 0;
            double Covariance = 0;

            if (!Utils.coerce_to_double(parameters[0], ref nu)) return "Error: nu is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref Covariance)) return "Error: Covariance is not valid";


            // The arguments are written nu first, then Covariance, matching the order
            // LantarioCopulaBiT takes them.
            string final_ret = "LantarioCopulaBiT(";

            string p1 = "";
            Utils.dbl_to_str_no_lastzeros(ref p1, nu, 15);
            string p2 = "";
            Utils.dbl_to_str_no_lastzeros(ref p2, Covariance, 15);

            final_ret += p1 + Utils.list_delimiter + p2 + ")";

            return final_ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Samples from a copula fitted by the native routine to a data table. The number of variables
    /// comes from the data's columns, or from its rows when Uncertainty is true. The output range
    /// shape decides whether it returns one sample per row or per column.
    /// </summary>
    public class LantarioCopulaData : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaDataEx_Core(string strRef, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2), Out] double[] rc, long rc_len,
            double[] data, int rows, int cols, int Data_In_Rows, int idTwister = -1, byte[] error_buffer = null);

        private string functionName = "LantarioCopulaData";

        public LantarioCopulaData()
        {
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // Data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false} // Uncertainty
            };
        }

        #region IFunction Implementation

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

        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string StrRef;
            int OutputArrayRows = 0; int OutputArrayColumns = 0;
            // This overload also yields StrRef, the output range reference, which is passed to the
            // native call. The returned cell count is not checked here.
            int cells = Utils.GetOutputCellsCount(out StrRef, out OutputArrayRows, out OutputArrayColumns, ref context);

            double[] data;
            int count, rows, cols;

            // Flattens the Data argument into data with its element count and its rows and cols;
            // any failure returns the fixed error text.
            if (!CDigitsArray.InitArray(parameters[0], out data, out count, out rows, out cols, true)) { return Utils.ReturnErrorStr("Error: data must be a valid array!"); }

            bool boolUncertainty = false;
            // Uncertainty is optional. When it is absent, boolUncertainty stays false.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref boolUncertainty)) return "Error: Uncertainty must boolean";
            }

            // The number of variables per sample is the data's column count, or its row count when
            // Uncertainty is true. For example, 100 rows by 3 columns gives 3 without Uncertainty.
            int SizeOutputsIdx = boolUncertainty ? rows : cols;
            // The output counts as transposed when the range has one column per variable. With 3
            // variables, a 5x3 range is transposed, and a 3x5 range is not.
            bool bIsDpOutputTransposed = (OutputArrayColumns == SizeOutputsIdx);

            // The number of samples is the range's rows when it is transposed, otherwise its
            // columns: 5 in both the 5x3 and the 3x5 cases.
            int slicingsize = bIsDpOutputTransposed ? OutputArrayRows : OutputArrayColumns;
            // Buffer size is variables times samples, so 3 × 5 = 15 doubles in either case. The
            // native routine is told to fill exactly that many.
            int retsize = SizeOutputsIdx * slicingsize;
            double[] rc = new double[retsize];
            if (1 != LantarioCopulaDataEx_Core(StrRef, rc, retsize, data, rows, cols, boolUncertainty ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            int out_rows, out_cols;

            // With more than one sample the result is a full grid. With a single sample it is one
            // row or column, handled by the else branch.
            if (slicingsize > 1)
            {
                if (bIsDpOutputTransposed)
                {
                    // Transposed: each of the slicingsize rows holds one sample's SizeOutputsIdx
                    // values, and rc is copied row by row as it came back.
                    out_rows = slicingsize;
                    out_cols = SizeOutputsIdx;
                }
                else
                {
                    out_rows = SizeOutputsIdx;
                    out_cols = slicingsize;
                    // Not transposed: the range has one row per variable, so rc is reordered in
                    // place, given 5 samples by 3 variables, before the row-by-row copy below.
                    Utils.rotate_array_itself(rc, slicingsize, SizeOutputsIdx);
                }

            }
            else
            {
                // One sample. A 1x3 range is transposed with slicingsize 1 and becomes a single
                // row; a 3x1 range becomes a single column. The length is the smaller of the range
                // extent and retsize.
                if (bIsDpOutputTransposed)
                {
                    out_rows = 1;
                    out_cols = (retsize >= OutputArrayColumns) ? OutputArrayColumns : retsize;
                }
                else
                {
                    out_rows = (retsize >= OutputArrayRows) ? OutputArrayRows : retsize;
                    out_cols = 1;
                }

            }
            // Copies rc row-major into the grid. ii walks rc from 0, and the loop bounds keep it
            // below out_rows × out_cols, which never exceeds retsize in the branches above.
            int ii = 0;
            CellValue[,] ret = new CellValue[out_rows, out_cols];
            for (int i = 0; i < out_rows; i++)
            {
                for (int j = 0; j < out_cols; j++) ret[i, j] = rc[ii++];
            }

            return ret;

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        /// <summary>
        /// Static buffer shared by all calls of LantarioCopulaData; the native call writes its
        /// failure text here for ReturnErrorStr to read.
        /// </summary>
        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Samples from the native routine fitted to a single data series, filling a one-row or
    /// one-column output range with as many values as it has cells.
    /// </summary>
    public class LantarioCopulaDataSeries : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaDataSeries_Core([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1), Out] double[] rc, int rc_len,
            double[] data, int data_len, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);

        private string functionName = "LantarioCopulaDataSeries";

        public LantarioCopulaDataSeries()
        {
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false}, // Data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false} // Uncertainty
            };
        }

        #region IFunction Implementation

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
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string StrRef;
            int OutputArrayRows = 0; int OutputArrayColumns = 0;
            // StrRef is obtained but not passed on. cells sizes the native buffer, and the range's
            // rows and columns shape the result.
            int cells = Utils.GetOutputCellsCount(out StrRef, out OutputArrayRows, out OutputArrayColumns, ref context);
            // The range is rejected only when neither dimension is 1. A 1x4 or 4x1 range passes,
            // and a 2x3 range does not.
            if (OutputArrayRows != 1 && OutputArrayColumns != 1)
                return "Error: output array must be one-dimensional";

            double[] data;
            int count, rows, cols;

            if (!CDigitsArray.InitArray(parameters[0], out data, out count, out rows, out cols, true)) { return Utils.ReturnErrorStr("Error: data must be a valid array!"); }

            // The series must be a single row or a single column; a 2x2 block is rejected even
            // though it holds four values.
            if ((rows != 1 && cols != 1)) return "Error: {Data} must be in one-dimensional array";
            // At least two values are required. A one-cell series fails here after passing the
            // shape check above.
            if (count <= 1) return "Error: {Data} must be a valid array";
            {
                bool bUncertainty = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
                }
                // Asks for one value per output cell, so a 1x4 range requests 4 draws.
                int retsize = cells;
                double[] rc = new double[retsize];
                if (1 != LantarioCopulaDataSeries_Core(rc, retsize, data, count, bUncertainty ? 1 : 0, -1, error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // The loop reads OutputArrayRows × OutputArrayColumns entries from rc, so it
                // relies on cells being that same product.
                int ii = 0;
                CellValue[,] ret = new CellValue[OutputArrayRows, OutputArrayColumns];
                for (int i = 0; i < OutputArrayRows; i++)
                {
                    for (int j = 0; j < OutputArrayColumns; j++) ret[i, j] = rc[ii++];
                }

                return ret;
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
