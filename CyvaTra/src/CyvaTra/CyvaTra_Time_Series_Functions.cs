/*
 * Exposes DevExpress spreadsheet functions that draw multivariate time-series samples through a
 * native library, plus one function that rebuilds its own call as text. Each of the three sampling
 * classes checks its arguments in Evaluate: the means vector must match the size of a square
 * covariance matrix and of every other coefficient array. It then reads the log-return and
 * DataInRows flags and sizes the output from the calling range or from an optional argument handed
 * to Utils.ApplyForecastPeriodsMulti. Flat double arrays go to a native _Core routine, which
 * writes failure text into a static per-class buffer; on success the result may be reordered
 * natively before it is copied row by row into an n-by-m grid. LantarioMarkovSampleObject does no
 * sampling; it only validates its arguments and joins them into a formula string.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using CyvaTra;
namespace CyvaTra
{
    /// <summary>
    /// Custom function LantarioTimeMultiGBM
    /// </summary>
    public class LantarioTimeMultiGBM : ICustomFunction
    {
        /// <summary>
        /// Argument layout reported to the engine through IFunction.Parameters; it is built once in
        /// the constructor and read by position in Evaluate, so its order must match the indexes
        /// used there.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        //DLL CALL DEFINITION
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiGBM_Core(
            double[] rc,      /*R*/
            int rc_len,       /*Length of R*/
            int series,       /*# of series*/
            double[] mu,      /*Means*/
            double[] CovMatrix, /*Covariance Matrix,*/
            int LogReturns,   /*Log Returns*/
            double[] LastValues, /*Linear: 2d, must be KxM (K = rows, M = columns), Log: 1d K elements*/
            int idTwister = -1,
            byte[] error_bufer = null
            );

        /// <summary>
        /// Native helper that receives the flat result buffer with a row and a column count and
        /// works on the array in place; it returns nothing, so no failure can be detected from this
        /// call. It declares Cdecl explicitly, unlike the _Core import above.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void rotate_array_itself(double[] a, int rows, int cols);

        string functionName = "LantarioTimeMultiGBM";
        public LantarioTimeMultiGBM()
        {
            // Six positional arguments: the means and the covariance matrix are required arrays;
            // the log-return flag, initial values, DataInRows and the index-5 argument read by
            // ApplyForecastPeriodsMulti are optional. ConvertEmptyValueToZero is off, so an empty
            // cell stays empty and Utils.param_is_missing can tell it apart from a real zero.
            functionParameters = new ParameterInfo[]{
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Reference,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Reference,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Reference,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
        /// <summary>
        /// Volatile, so the engine recalculates the cell on every recalculation and a new sample is
        /// drawn each time.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //check mu
            int mu_dim;
            double[] mu_array = null;
            // Means arrive as a one-dimensional array; mu_dim is the number of series and drives
            // every later size check.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out mu_array, out mu_dim)) return "Error: {means} must be a valid array";
            //check Cov matrix
            int cov_rows, cov_cols, cov_size;
            double[] cov_matrix_array = null;
            // The covariance matrix is read as a flat array together with its row and column
            // counts, which the checks below compare.
            if (!CDigitsArray.InitArray(parameters[1], out cov_matrix_array, out cov_size, out cov_rows, out cov_cols, false)) return "Error: Only numerical values allowed in {cov_matrix}";
            //check covariance is square
            if (cov_rows != cov_cols) return "Error: covariance matrix must be square";
            //check dimensions of Mu and Covariance Matrix
            if (cov_rows != mu_dim) return "Error: {means} array length and covariance matrix size must be same";
            // This runs only after rows, columns and mu length agree, so it rejects exactly the
            // one-series case: a 1-element means array with a 1x1 matrix passes both checks above
            // and fails here.
            if (cov_cols * cov_rows == 1) return "Error: covariance matrix cannot be a single value";
            //check Log returns
            bool is_log_return = false;
            // Optional arguments are guarded by parameters.Count, because the call may stop early,
            // and by param_is_missing, because a skipped argument can still fill a slot; in either
            // case the flag keeps its false default.
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    // GetDefaultArgBool writes into is_log_return by reference and returns false
                    // when the value cannot be read as a boolean, which ends evaluation with this
                    // message.
                    if (!Utils.GetDefaultArgBool(parameters[2], ref is_log_return)) return "Error: Log Return must be TRUE or FALSE (1 or 0)";
                }
            }
           //check last values
            bool is_data_in_rows = false;
            if (parameters.Count> 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    // DataInRows picks which dimension of the output range holds the series; it
                    // feeds ApplyForecastPeriodsMulti and the output-shape check below.
                    if (!Utils.GetDefaultArgBool(parameters[4], ref is_data_in_rows)) return "Error: DataInRows must be TRUE or FALSE (1 or 0)";
                }
            }



            double[] init_values = null; int init_vals_len = 0;
            // Initial values are read only in linear mode; with log returns this block is skipped
            // and the core receives null for LastValues.
            if (!is_log_return)
            {
                if (parameters.Count > 3)
                {
                    // Once the call reaches index 3, an empty initial-values slot is an error in
                    // linear mode, not a default.
                    if (Utils.param_is_missing(parameters[3])) return "Error: {Init Values} array is missing";
                    if (!CDigitsArray.InitSingleDimArray(parameters[3], out init_values, out init_vals_len)) return "Error: {Init Values} must be a valid array";
                    // One initial value per series; for example, three series need exactly three
                    // initial values.
                    if (init_vals_len != mu_dim) return "Error: {Init Values} array length must be equal to covariance matrix size";
                }
            }
           
           
     
            //check output size
            int error = 0;
            // Number of series handed to the core; it equals mu_dim and, by the checks above, the
            // covariance size.
            int output_size = mu_dim;

            //check number of series and output range dimensions unless 'apply'
            int n = 1, m = 1;
            #region apply_range
            // n and m receive the row and column counts that later become the dimensions of the
            // returned grid, and the returned count sizes the result buffer.
            int output_items_count = Utils.GetOutputCellsCount(out n, out m, ref context);

            string error_msg = "";
            // Receives the argument index 5, the series count and DataInRows, and may rewrite n
            // and m; when it fails, its message becomes the cell result.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 5, ref n, ref m, output_size, is_data_in_rows, ref error_msg)) return error_msg;
            // When that argument is supplied, the buffer size is recomputed from the possibly
            // rewritten n and m, so the copy loop below reads exactly n*m values.
            if (parameters.Count > 5 && !Utils.param_is_missing(parameters[5])) output_items_count = n * m;
            bool rotate = !is_data_in_rows;
            #endregion

            // The series must fill the whole cross dimension of the output. Example: three series
            // in columns (the default) with a 10x3 range gives n=10, m=3 and a 30-value buffer;
            // with DataInRows TRUE the range needs three rows, such as 3x10.
            if(rotate)
            {
                if (m != output_size) return "Error: Number of output columns must be equal to covariance matrix size";
            }
            else
            {
                if (n != output_size) return "Error: Number of output rows must be equal to covariance matrix size";
            }

            // Flat output buffer that the core fills; its length is passed alongside it as rc_len.
            double[] result = new double[output_items_count];

            // The core writes samples into result and returns 0 on failure, leaving a message in
            // error_buffer; log mode is passed as 1 or 0, followed by idTwister -1 and that
            // buffer.
            error = LantarioTimeMultiGBM_Core(result, output_items_count, output_size, mu_array, cov_matrix_array, is_log_return ? 1 : 0, init_values, -1, error_buffer);

            // On failure the text in error_buffer becomes the cell value instead of numbers.
            if (error == 0) return Utils.ReturnErrorStr(ref error_buffer);
            // rotate_array_itself runs only when DataInRows is TRUE; it is given m as rows and n
            // as columns, before the row-major copy into the n-by-m grid.
            if (!rotate)
            {
                rotate_array_itself(result, m, n);
            }
            //return result
            CellValue[,] res = new CellValue[n, m];
            int cnt = 0;
            // Row-major copy: cnt walks result from 0 to n*m-1, filling row 0 from left to right,
            // then row 1, and so on; each double becomes a cell value through
            // Utils.return_distrib_value.
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < m; j++) res[i, j] = Utils.return_distrib_value(result[cnt++]);
            }

            return res;
        }
        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }
        /// <summary>
        /// Static, so it is shared by every instance and every call of this class; the core writes
        /// failure text into it and ReturnErrorStr reads that text back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Custom function LantarioTimeMultiMA1
    /// </summary>
    public class LantarioTimeMultiMA1 : ICustomFunction
    {
        /// <summary>
        /// Positional argument layout, built in the constructor and indexed in Evaluate.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        //DLL CALL DEFINITION
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiMA1_Core(
            double[] rc,      /*R*/
            int rc_len,       /*Length of R*/
            int series,         /*# of series*/
            double[] mu,      /*mu vector*/
            double[] Theta, /*Theta matrix*/
            double[] CovMatrix, /*Covariance Matrix, <double>[series * series]*/
            double[] e0,
            int LogReturns,    /*Log return*/
            double[] LastValues, /*Linear: 2d, must be KxM (K = rows, M = columns), Log: 1d K elements*/
            int idTwister = -1,
            byte[] error_bufer = null
            );

        /// <summary>
        /// Same in-place native helper as in LantarioTimeMultiGBM, imported again for this class.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void rotate_array_itself(double[] a, int rows, int cols);

        string functionName = "LantarioTimeMultiMA1";
        public LantarioTimeMultiMA1()
        {
            // Eight positional arguments: mu, Theta, the covariance matrix and E[0] are required
            // arrays, followed by the optional log-return flag, initial values, DataInRows and the
            // index-7 argument for ApplyForecastPeriodsMulti; each optional index sits two places
            // later than in LantarioTimeMultiGBM.
            functionParameters = new ParameterInfo[]{
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Reference,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Reference,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Reference,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
        /// <summary>
        /// Volatile, so every recalculation draws a new sample.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //check mu
            int mu_dim;
            double[] mu_array = null;
            // mu_dim sets the series count that Theta, the covariance matrix, E[0] and the initial
            // values must all match.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out mu_array, out mu_dim)) return "Error: {mu} must be a valid array";

            //check Theta
            int theta_rows, theta_cols, theta_size;
            double[] theta_matrix_array = null;
            // Theta is its own matrix; it must be square and is later matched to the covariance
            // size.
            if (!CDigitsArray.InitArray(parameters[1], out theta_matrix_array, out theta_size, out theta_rows, out theta_cols, false)) return "Error: Only numerical values allowed in {Theta}";

            //check Theta is square
            if (theta_rows != theta_cols) return "Error: {Theta} must be square";

            //check Cov matrix
            int cov_rows, cov_cols, cov_size;
            double[] cov_matrix_array = null;
            if (!CDigitsArray.InitArray(parameters[2], out cov_matrix_array, out cov_size, out cov_rows, out cov_cols, false)) return "Error: Only numerical values allowed in Covariance matrix";

            int e0_dim;
            double[] e0_array = null;
            // E[0] is a one-dimensional vector with one entry per series, checked against the
            // covariance size below.
            if (!CDigitsArray.InitSingleDimArray(parameters[3], out e0_array, out e0_dim)) return "Error: {E[0]} must be a valid array";

            //check covariance is square
            if (cov_rows != cov_cols) return "Error: covariance matrix must be square";

            //check dimensions of Mu and Covariance Matrix
            if (cov_rows != mu_dim) return "Error: {Mu} array length and covariance matrix size must be same";

            //check dimensions of Theta and Covariance Matrix
            if (cov_rows != theta_rows) return "Error: {Theta} matrix size and covariance matrix size must be same";

            // Every earlier size check has passed by this point, so matching one-element inputs
            // stop here as a single-series call.
            if (cov_cols * cov_rows == 1) return "Error: covariance matrix cannot be a single value";

            // For example, two series need a two-element E[0].
            if (cov_rows != e0_dim) return "Error: {E[0]} array length and covariance matrix size must be same";

            //check Log returns
            bool is_log_return = false;
            // In this function the log-return flag is argument 4.
            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[4], ref is_log_return)) return "Error: Log Return must be TRUE or FALSE (1 or 0)";
                }
            }
            //check last values
            bool is_data_in_rows = false;
            // In this function DataInRows is argument 6.
            if (parameters.Count > 6)
            {
                if (!Utils.param_is_missing(parameters[6]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[6], ref is_data_in_rows)) return "Error: DataInRows must be TRUE or FALSE (1 or 0)";
                }
            }

            double[] init_values = null; int init_vals_len = 0;
            // Linear mode needs initial values from argument 5 once the call reaches it; in log
            // mode LastValues is passed as null.
            if (!is_log_return)
            {
                if (parameters.Count > 5)
                {
                    if (Utils.param_is_missing(parameters[5])) return "Error: {Init Values} array is missing";
                    if (!CDigitsArray.InitSingleDimArray(parameters[5], out init_values, out init_vals_len)) return "Error: {Init Values} must be a valid array";
                    if (init_vals_len != mu_dim) return "Error: {Init Values} array length must be equal to covariance matrix size";
                }
            }


            //check output size
            int error = 0;
            int output_size = mu_dim;

            //check number of series and output range dimensions unless 'apply'
            int n = 1, m = 1;
            #region apply_range
            int output_items_count = Utils.GetOutputCellsCount(out n, out m, ref context);

            string error_msg = "";
            // Index 7 is the argument that ApplyForecastPeriodsMulti reads for this function; n
            // and m may be rewritten, and output_items_count is recomputed just below.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 7, ref n, ref m, output_size, is_data_in_rows, ref error_msg)) return error_msg;
            if (parameters.Count > 7 && !Utils.param_is_missing(parameters[7])) output_items_count = n * m;
            bool rotate = !is_data_in_rows;
     #endregion

            // For example, four series with DataInRows FALSE need a four-column range; with
            // DataInRows TRUE they need four rows.
            if (rotate)
            {
                if (m != output_size) return "Error: Number of output columns must be equal to covariance matrix size";
            }
            else
            {
                if (n != output_size) return "Error: Number of output rows must be equal to covariance matrix size";
            }

            double[] result = new double[output_items_count];

            // The argument order follows the native signature: mu, then Theta, then the covariance
            // matrix, then E[0]. All four are plain double arrays, so a swap here would not be
            // caught by the compiler.
            error = LantarioTimeMultiMA1_Core(result, output_items_count, output_size, mu_array, theta_matrix_array, cov_matrix_array, e0_array, is_log_return ? 1 : 0, init_values, -1, error_buffer);

            // A return of 0 means failure; the message left in the static error_buffer is returned
            // as the cell text.
            if (error == 0) return Utils.ReturnErrorStr(ref error_buffer);


            if (!rotate)
            {
                // Reached only with DataInRows TRUE; the buffer is passed with m as rows and n as
                // columns before the grid copy.
                rotate_array_itself(result, m, n);
            }
            //return result
            CellValue[,] res = new CellValue[n, m];
            int cnt = 0;
            // Fills the n-by-m grid row by row from the flat buffer, converting each value through
            // Utils.return_distrib_value.
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < m; j++) res[i, j] = Utils.return_distrib_value(result[cnt++]);
            }

            return res;

        }
        string IFunction.GetName(CultureInfo culture) { return functionName; }
        /// <summary>
        /// Static buffer shared by all calls of this class and passed to the core on each
        /// evaluation.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }


    /// <summary>
    /// Custom function LantarioTimeMultiMA2
    /// </summary>
    public class LantarioTimeMultiMA2 : ICustomFunction
    {
        /// <summary>
        /// Positional argument layout, built in the constructor and indexed in Evaluate.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        //DLL CALL DEFINITION
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiMA2_Core(
            double[] rc,      /*R*/
            int rc_len,       /*Length of R*/
            int series,         /*# of series*/
            double[] mu,      /*mu vector*/
            double[] Phi1, /*Phi1 matrix*/
            double[] Phi2, /*Phi2 matrix*/
            double[] CovMatrix, /*Covariance Matrix, <double>[series * series]*/
            double[] y0,
            double[] y1,
            int LogReturns,    /*Logreturns*/
            double[] LastValues, /*Linear: 2d, must be KxM (K = rows, M = columns), Log: 1d K elements*/
            int idTwister = -1,
            byte[] error_bufer = null
            );

        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void rotate_array_itself(double[] a, int rows, int cols);

        string functionName = "LantarioTimeMultiMA2";
        public LantarioTimeMultiMA2()
        {
            // Ten positional arguments: mu, Theta1, Theta2, the covariance matrix, E[0] and E[-1]
            // are required arrays, followed by the optional log-return flag, initial values,
            // DataInRows and the index-9 argument for ApplyForecastPeriodsMulti.
            functionParameters = new ParameterInfo[]{
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Reference,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Reference,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Reference,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //check mu
            int mu_dim;
            double[] mu_array = null;
            // mu_dim is the series count that both Theta matrices, the covariance matrix, both E
            // vectors and the initial values must match.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out mu_array, out mu_dim)) return "Error: {mu} must be a valid array";

            //check Theta1
            int theta1_rows, theta1_cols, theta1_size;
            double[] theta1_matrix_array = null;
            // Theta1 goes to the native Phi1 parameter; it must be square with side equal to the
            // covariance size.
            if (!CDigitsArray.InitArray(parameters[1], out theta1_matrix_array, out theta1_size, out theta1_rows, out theta1_cols, false)) return "Error: Only numerical values allowed in {Theta1}";

            //check Theta1 is square
            if (theta1_rows != theta1_cols) return "Error: {Theta1} must be square";

            //check Theta2
            int theta2_rows, theta2_cols, theta2_size;
            double[] theta2_matrix_array = null;
            // Theta2 goes to the native Phi2 parameter and has the same square and size rules as
            // Theta1.
            if (!CDigitsArray.InitArray(parameters[2], out theta2_matrix_array, out theta2_size, out theta2_rows, out theta2_cols, false)) return "Error: Only numerical values allowed in {Theta2}";

            //check Theta2 is square
            if (theta2_rows != theta2_cols) return "Error: {Theta2} must be square";

            //check Cov matrix
            int cov_rows, cov_cols, cov_size;
            double[] cov_matrix_array = null;
            if (!CDigitsArray.InitArray(parameters[3], out cov_matrix_array, out cov_size, out cov_rows, out cov_cols, false)) return "Error: Only numerical values allowed in {cov_matrix}";

            int e0_dim;
            double[] e0_array = null;
            if (!CDigitsArray.InitSingleDimArray(parameters[4], out e0_array, out e0_dim)) return "Error: {E[0]} must be a valid array";

            int e1_dim;
            double[] e1_array = null;
            // E[-1] is the second one-dimensional vector; it goes to the native y1 parameter,
            // while E[0] goes to y0.
            if (!CDigitsArray.InitSingleDimArray(parameters[5], out e1_array, out e1_dim)) return "Error: {E[-1]} must be a valid array";

            //check covariance is square
            if (cov_rows != cov_cols) return "Error: covariance matrix must be square";

            //check dimensions of Mu and Covariance Matrix
            if (cov_rows != mu_dim) return "Error: {Mu} array length and covariance matrix size must be same";

            //check dimensions of Theta1, Theta2 and Covariance Matrix
            if (cov_rows != theta1_rows) return "Error: {Theta1} matrix size and covariance matrix size must be same";
            // Both Theta matrices must have side equal to the series count; for example, three
            // series need two 3x3 matrices.
            if (cov_rows != theta2_rows) return "Error: {Theta2} matrix size and covariance matrix size must be same";

            if (cov_rows != e0_dim) return "Error: {E[0]} array length and covariance matrix size must be same";
            if (cov_rows != e1_dim) return "Error: {E[-1]} array length and covariance matrix size must be same";

            // Every other size agrees when this runs, so it rejects only the single-series case.
            if (cov_cols * cov_rows == 1) return "Error: covariance matrix cannot be a single value";

            //check Log returns
            bool is_log_return = false;
            // In this function the log-return flag is argument 6.
            if (parameters.Count > 6)
            {
                if (!Utils.param_is_missing(parameters[6]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[6], ref is_log_return)) return "Error: Log Return must be TRUE or FALSE (1 or 0)";
                }
            }
            //check last values
            bool is_data_in_rows = false;
            // In this function DataInRows is argument 8.
            if (parameters.Count > 8)
            {
                if (!Utils.param_is_missing(parameters[8]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[8], ref is_data_in_rows)) return "Error: DataInRows must be TRUE or FALSE (1 or 0)";
                }
            }

            double[] init_values = null; int init_vals_len = 0;
            if (!is_log_return)
            {
                if (parameters.Count > 7)
                {
                    // In linear mode, once the call reaches argument 7, an empty initial-values
                    // slot is an error.
                    if (Utils.param_is_missing(parameters[7])) return "Error: {Init Values} array is missing";
                    if (!CDigitsArray.InitSingleDimArray(parameters[7], out init_values, out init_vals_len)) return "Error: {Init Values} must be a valid array";
                    if (init_vals_len != mu_dim) return "Error: {Init Values} array length must be equal to covariance matrix size";
                }
            }


            //check output size
            int error = 0;
            int output_size = mu_dim;

            //check number of series and output range dimensions unless 'apply'
            int n = 1, m = 1;
            #region apply_range
            int output_items_count = Utils.GetOutputCellsCount(out n, out m, ref context);

            string error_msg = "";
            // Index 9 is the argument that ApplyForecastPeriodsMulti reads here; n and m may be
            // rewritten, and the buffer size is recomputed on the next line.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 9, ref n, ref m, output_size, is_data_in_rows, ref error_msg)) return error_msg;
            if (parameters.Count > 9 && !Utils.param_is_missing(parameters[9])) output_items_count = n * m;
            bool rotate = !is_data_in_rows;
     #endregion

            // The output range must match the series count along the dimension that DataInRows
            // selects.
            if (rotate)
            {
                if (m != output_size) return "Error: Number of output columns must be equal to covariance matrix size";
            }
            else
            {
                if (n != output_size) return "Error: Number of output rows must be equal to covariance matrix size";
            }

            double[] result = new double[output_items_count];

            // The order matches the native signature: Theta1, Theta2, the covariance matrix, E[0]
            // and E[-1], then the log flag as 1 or 0, the initial values, idTwister -1 and the
            // shared error buffer.
            error = LantarioTimeMultiMA2_Core(result, output_items_count, output_size, mu_array, theta1_matrix_array, theta2_matrix_array, cov_matrix_array, e0_array, e1_array, is_log_return ? 1 : 0, init_values, -1, error_buffer);
            // A return of 0 means failure and the buffered message is returned as the cell text.
            if (error == 0) return Utils.ReturnErrorStr(ref error_buffer);


            if (!rotate)
            {
                // Called only when DataInRows is TRUE; it receives m as rows and n as columns,
                // before the row-major copy below.
                rotate_array_itself(result, m, n);
            }
            //return result
            CellValue[,] res = new CellValue[n, m];
            int cnt = 0;
            // cnt walks the flat buffer once, from 0 to n*m-1, filling the grid row by row.
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < m; j++) res[i, j] = Utils.return_distrib_value(result[cnt++]);
            }

            return res;
        }
        string IFunction.GetName(CultureInfo culture) { return functionName; }
        /// <summary>
        /// Static buffer shared by all calls of this class.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Custom function LantarioMarkovSampleObject
    /// </summary>
    public class LantarioMarkovSampleObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        string functionName = "LantarioMarkovSampleObject";
        public LantarioMarkovSampleObject()
        {
            // Three required arguments: two that accept a single value or an array, and a
            // reference for T.
            functionParameters = new ParameterInfo[]{
                 new ParameterInfo(ParameterType.Value | ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value | ParameterType.Array, 0) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Reference, 0) { ConvertEmptyValueToZero = false}
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        /// <summary>
        /// Not volatile, so the cell is recomputed only when its inputs change, unlike the sampling
        /// functions above.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Returns the text of a LantarioMarkovSampleObject call rebuilt from its own arguments, or
        /// an error string at the first argument that fails its check.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // check StartVector
            string functionString = "LantarioMarkovSampleObject(";
            // Reused for each argument: every helper overwrites it before it is appended.
            string add_string = "";

            // StartVector
            if (Utils.param_is_missing(parameters[0])) return "Error: StartVector is missing";
            // obj_array_arg turns the value or array into its text form in add_string and returns
            // false when that is not possible.
            if (!Utils.obj_array_arg(parameters[0], out add_string)) return "Error: StartVector must be a valid array";
            // Each argument is followed by the culture's list separator so the built text parses
            // as a formula. Example: with a comma separator it reads
            // LantarioMarkovSampleObject({...},{...},5).
            functionString += add_string + Utils.list_delimiter;

            // Matrix
            if (Utils.param_is_missing(parameters[1])) return "Error: Matrix is missing";
            // The matrix is serialized the same way as the start vector and followed by the list
            // separator.
            if (!Utils.obj_array_arg(parameters[1], out add_string)) return "Error: Matrix must be a valid array";
            functionString += add_string + Utils.list_delimiter;

            // T
            double T = 0;
            // T must coerce to a double; otherwise evaluation stops with this error.
            if (!Utils.coerce_to_double(parameters[2], ref T)) return "Error: T is not valid";
            // dbl_to_str_no_lastzeros overwrites add_string by reference with the text of T; 15 is
            // its precision argument.
            Utils.dbl_to_str_no_lastzeros(ref add_string, T, 15);
            functionString += add_string + ")"; // Adding closing parenthesis

            // The text is the only result; nothing is sampled or passed to native code here.
            return functionString;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

}
