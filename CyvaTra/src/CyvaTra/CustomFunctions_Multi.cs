/*
 * Exposes multivariate time-series fitting to DevExpress Spreadsheet formulas through
 * ICustomFunction. Each Evaluate does these steps in order: read the data matrix and the optional
 * TRUE/FALSE flags, check the data shape and the size of the selected output range, reorder
 * row-wise data in place, then pass flat double buffers to a native routine through P/Invoke. The
 * three FitP classes write the fitted parameter arrays into the selected range through
 * Utils.FillResultFromArrays. LantarioTimeMultiAR1Fit instead passes its fitted parameters
 * straight into a second native call and writes the values that call produces. Each class has its
 * own static error buffer that its native calls receive and that becomes the returned error text
 * when they fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits parameters to several series at once and returns the fitted
    /// means followed by the covariance matrix, filling an (nSeries + 1) x nSeries range.
    /// </summary>
    public class LantarioTimeMultiGBMFitP : ICustomFunction
    {
        /// <summary>
        /// Declares one required array argument (the data) and three optional flags: DataInRows,
        /// Uncertainty and LogReturns. ConvertEmptyValueToZero is false, so blank cells are not
        /// silently read as zero.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMultiGBMFitP";
        /// <summary>
        /// Static, so one buffer is shared by every instance and every evaluation of this function.
        /// It is passed to the native fit and read back by ReturnErrorStr when the fit reports
        /// failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        
        /// <summary>
        /// Native fit. It writes nSeries means and an nSeries*nSeries covariance matrix into the
        /// caller's arrays. A return value of 1 is treated as success. The optional stats buffer is
        /// left at null by the caller.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiGBMFitP_LLH_Core(int bNotCalcLLH, out double LLH, double[] Means, double[] CovMatrix, double[] data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        public LantarioTimeMultiGBMFitP()
        {
            // The order here is the argument order in the formula; Evaluate reads the flags by
            // index 1 to 3.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false}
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
            get { return ParameterType.Reference; }
        }

        /// <summary>
        /// Volatile, so the function is recalculated on every sheet recalculation, not only when
        /// its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int columns = 0;
            // Reports the size of the range the formula was entered into. rows and columns are
            // later compared against the size the fit will produce.
            int numOutputCells = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);

            // Initialise arg 1
            if (!CDigitsArray.InitArray(parameters[0], out double[] data, out int lDataLen, out int row, out int col, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            // A single row or column is rejected because one dimension must count series and the
            // other observations. Both must be at least 2.
            if (row == 1 || col == 1) return "Error: {Data} must be a 2-dimensional array";

            // Initialise arg 2
            bool bDataInRows = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows)) return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            }

            // Initialise arg 3
            bool Uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }

            // Initialise arg 4
            bool LogRet = false;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref LogRet)) return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            // The zero check is skipped when LogRet is TRUE. A data set that contains a zero
            // therefore fails here only for the default, non-log mode.
            if (!LogRet && 1 == Utils.in_array_CYVATRA(data, 0.0, lDataLen)) // these Lantario functions wouldn't allow 0's, from VP 4.41 they should disappear
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // With series in columns, a 100 x 3 block gives nSeries = 3. The same block with
            // DataInRows TRUE would be read as 100 series.
            int nSeries = bDataInRows ? row : col; //number of series
            // Output is one row of means plus nSeries rows of covariance. For nSeries = 3 the
            // formula range must be exactly 4 x 3, or the required size is returned as text.
            if (columns != nSeries || rows != nSeries + 1)//DevExpdress doesn't allow to return values into 1 raw array!!
                return string.Format("Error: for selected historical values output array size must be {0} x {1}", nSeries + 1, nSeries);

            // The rotation runs only after every check has passed, so data is reordered only when
            // the fit will actually be called. This lets the native fit receive one layout whether
            // series were in rows or columns.
            if (bDataInRows) Utils.rotate_array_itself(data, row, col);

            int outputLen = nSeries * nSeries;
            double[] outMeans = new double[nSeries];
            double[] outCovMatrix = new double[outputLen];
            double LLH = double.NaN;

            // bNotCalcLLH is 0 and idTwister is -1 here. The log-likelihood comes back in LLH but
            // is not written to the sheet.
            if (LantarioTimeMultiGBMFitP_LLH_Core(0, out LLH, outMeans, outCovMatrix,
              data, lDataLen, nSeries,
              Uncertainty ? 1 : 0,
              LogRet ? 1 : 0,
              -1, error_buffer) != 1)
            {
                // The message comes from the shared static buffer filled during this call.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // all OK
            var ret = new CellValue[rows, columns]; // return singal array
            // The arrays total nSeries + nSeries*nSeries values, which is exactly rows*columns
            // under the size check above. The unused slots are null.
            Utils.FillResultFromArrays(ref ret, rows, columns, outMeans, outCovMatrix, null, null, null, null);
            return ret;
        }

        /// <summary>
        /// The culture is ignored, so the function has the same name in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Same flow as the GBM fit, but the native model also returns a Phi matrix and a y0 vector.
    /// The required output range is therefore (2*nSeries + 2) x nSeries.
    /// </summary>
    public class LantarioTimeMultiMA1FitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMultiMA1FitP";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        
        /// <summary>
        /// Besides the means and the covariance, the caller passes an nSeries*nSeries Phi buffer
        /// and an nSeries-length y0 buffer for the native routine to fill.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiMA1FitP_LLH_Core (int bNotCalcLLH, out double LLH, double[] Means, double[] Phi, double[] CovMatrix, double[] y0, double[] data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        public LantarioTimeMultiMA1FitP()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false}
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
            get { return ParameterType.Reference; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int columns = 0;
            int numOutputCells = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);

            // Initialise arg 1
            if (!CDigitsArray.InitArray(parameters[0], out double[] data, out int lDataLen, out int row, out int col, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            if (row == 1 || col == 1) return "Error: {Data} must be a 2-dimensional array";

            // Initialise arg 2
            bool bDataInRows = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows)) return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            }

            // Initialise arg 3
            bool Uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }

            // Initialise arg 4
            bool LogRet = false;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref LogRet)) return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            if (!LogRet && 1 == Utils.in_array_CYVATRA(data, 0.0, lDataLen)) // these Lantario functions wouldn't allow 0's, from VP 4.41 they should disappear
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            int nSeries = bDataInRows ? row : col; //number of series
            // Rows = 1 (means) + nSeries (Phi) + nSeries (covariance) + 1 (y0). For nSeries = 3
            // that gives an 8 x 3 range.
            if (columns != nSeries || rows != nSeries * 2 + 2)//DevExpdress doesn't allow to return values into 1 raw array!!
                return string.Format("Error: for selected historical values output array size must be {0} x {1}", nSeries * 2 + 2, nSeries);

            if (bDataInRows) Utils.rotate_array_itself(data, row, col);

            int outputLen = nSeries * nSeries;
            double[] outMeans = new double[nSeries];
            // Each nSeries*nSeries buffer fills nSeries output rows of nSeries columns.
            double[] outPhi = new double[outputLen];
            double[] outCovMatrix = new double[outputLen];
            double[] outY0 = new double[nSeries];

            double LLH = double.NaN;

            // The argument order must match the native signature exactly: means, Phi, covariance,
            // y0, then the data. A swap would put values into the wrong output block without any
            // error.
            if (LantarioTimeMultiMA1FitP_LLH_Core(0, out LLH, outMeans, outPhi, outCovMatrix, outY0,
              data, lDataLen, nSeries,
              Uncertainty ? 1 : 0,
              LogRet ? 1 : 0,
              -1, error_buffer) != 1)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // all OK
            var ret = new CellValue[rows, columns]; // return singal array
            // The order of the arrays here sets the order of the row blocks in the sheet: means,
            // Phi, covariance, y0.
            Utils.FillResultFromArrays(ref ret, rows, columns, outMeans, outPhi, outCovMatrix, outY0, null, null);
            return ret;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Extends the MA1 layout with a second coefficient matrix and a second initial-value vector.
    /// The required range is (3*nSeries + 3) x nSeries.
    /// </summary>
    public class LantarioTimeMultiMA2FitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMultiMA2FitP";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        
        /// <summary>
        /// The caller supplies two nSeries*nSeries coefficient buffers (Phi1, Phi2) and two
        /// nSeries-length vectors (y0, y_1) in addition to the means and the covariance.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiMA2FitP_LLH_Core (int bNotCalcLLH, out double LLH, double[] Means, double[] Phi1, double[] Phi2, double[] CovMatrix, double[] y0, double[] y_1, double[] data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        public LantarioTimeMultiMA2FitP()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false}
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
            get { return ParameterType.Reference; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int columns = 0;
            int numOutputCells = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);

            // Initialise arg 1
            if (!CDigitsArray.InitArray(parameters[0], out double[] data, out int lDataLen, out int row, out int col, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            if (row == 1 || col == 1) return "Error: {Data} must be a 2-dimensional array";

            // Initialise arg 2
            bool bDataInRows = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows)) return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            }

            // Initialise arg 3
            bool Uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }

            // Initialise arg 4
            bool LogRet = false;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref LogRet)) return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            if (!LogRet && 1 == Utils.in_array_CYVATRA(data, 0.0, lDataLen)) // these Lantario functions wouldn't allow 0's, from VP 4.41 they should disappear
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            int nSeries = bDataInRows ? row : col; //number of series
            // Rows = 1 + nSeries + nSeries + nSeries + 1 + 1. For nSeries = 2 the formula must
            // cover 9 x 2 cells.
            if (columns != nSeries || rows != nSeries * 3 + 3)//DevExpdress doesn't allow to return values into 1 raw array!!
                return string.Format("Error: for selected historical values output array size must be {0} x {1}", nSeries * 3 + 3, nSeries);

            if (bDataInRows) Utils.rotate_array_itself(data, row, col);

            int outputLen = nSeries * nSeries;
            double[] outMeans = new double[nSeries];
            // Phi1, Phi2 and the covariance each take nSeries output rows. The means, y0 and y_1
            // each take one row.
            double[] outPhi1 = new double[outputLen];
            double[] outPhi2 = new double[outputLen];
            double[] outCovMatrix = new double[outputLen];
            double[] outY0 = new double[nSeries];
            double[] outY_1 = new double[nSeries];

            double LLH = double.NaN;

            if (LantarioTimeMultiMA2FitP_LLH_Core(0, out LLH, outMeans, outPhi1, outPhi2, outCovMatrix, outY0, outY_1,
              data, lDataLen, nSeries,
              Uncertainty ? 1 : 0,
              LogRet ? 1 : 0,
              -1, error_buffer) != 1)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // all OK
            var ret = new CellValue[rows, columns]; // return singal array
            // All six slots are used here. Their order must match the row count checked above.
            Utils.FillResultFromArrays(ref ret, rows, columns, outMeans, outPhi1, outPhi2, outCovMatrix, outY0, outY_1);
            return ret;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Fits the multivariate model to history, then uses the fitted parameters to generate values
    /// for the selected output range. The range is laid out either with one column per series (the
    /// default) or with one row per series.
    /// </summary>
    public class LantarioTimeMultiAR1Fit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMultiAR1Fit";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Fit step. Its outputs (means, Phi, covariance, y0) are passed unchanged into
        /// LantarioTimeMultiAR1_Core below.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiAR1FitP_LLH_Core (int bNotCalcLLH, out double LLH, double[] Means, double[] Phi, double[] CovMatrix, double[] y0, double[] data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);
        /// <summary>
        /// Value step. It fills rc_len cells of rc from the fitted parameters and LastValues. Zero
        /// is treated as failure, unlike the fit, which is checked for exactly 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiAR1_Core (double[] rc, int rc_len, int series, double[] mu, double[] Phi, double[] CovMatrix, double[] y0, int LogReturns, double[] LastValues, int idTwister = -1, byte[] error_bufer = null);

        public LantarioTimeMultiAR1Fit()
        {
            // Arguments by index: 0 data, 1 DataInRows, 2 Uncertainty, 3 LogReturns, 4 Init
            // Values, 5 FutureDataInRows, 6 forecast period.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false}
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
            // Returns an Array, whereas the FitP classes declare Reference.
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int columns = 0;
            int numOutputCells = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);

            // Initialise arg 1
            if (!CDigitsArray.InitArray(parameters[0], out double[] data, out int lDataLen, out int row, out int col, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            if (row == 1 || col == 1) return "Error: {Data} must be a 2-dimensional array";

            // Initialise arg 2
            bool bDataInRows = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows)) return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            }

            // Initialise arg 5
            bool FutureDataInRows = false;
            // Argument 5 is read before arguments 2 and 3 because ApplyForecastPeriodsMulti below
            // needs the orientation of the output before the output size is settled.
            if (parameters.Count > 5)
            {
                if (!Utils.GetDefaultArgBool(parameters[5], ref FutureDataInRows)) return "Error: FutureDataInRows must be TRUE or FALSE(1 or 0)";
            }

            // Initialise arg 3
            bool Uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }

            // Initialise arg 4
            bool LogRet = false;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref LogRet)) return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            if (!LogRet && 1 == Utils.in_array_CYVATRA(data, 0.0, lDataLen)) // these Lantario functions wouldn't allow 0's
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            int nSeries = bDataInRows ? row : col; //number of series

            string error_msg="";
            // May replace rows and columns with a size taken from argument 6. When that fails, its
            // message is returned as the cell result.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 6, ref rows, ref columns, nSeries, FutureDataInRows, ref error_msg)) return error_msg;
            // Once a forecast period is given, the output size comes from rows*columns rather than
            // from the selected range, so the value buffer is sized to match.
            if (parameters.Count > 6 && !Utils.param_is_missing(parameters[6]))// there was ForecastPeriod parameter
                numOutputCells = rows * columns;

            if (bDataInRows) Utils.rotate_array_itself(data, row, col);

            // Stays null in log-return mode, and null is then passed as LastValues.
            double[] r_c = null; // initialise just in case of LogRet
            if (!LogRet)
            {
                if (parameters.Count() > 4)
                {
                    if (!Utils.param_is_missing(parameters[4]))
                    {
                        int len_rc = 0;
                        // An Init Values argument that is present but not a valid one-dimensional
                        // array is an error. A missing argument falls through to the default
                        // below.
                        if (!CDigitsArray.InitSingleDimArray(parameters[4], out r_c, out len_rc))
                        {
                            return "Error: {Init Values} must be a valid array";
                        }
                        // One starting value per series is required. For example, 3 series need
                        // exactly 3 init values.
                        if (len_rc != nSeries)
                            return "Error: {Init Values} array length must be equal to number of historical series";
                    }
                }
                if (r_c == null)
                {// was not specified or empty
                    // The default takes the final nSeries elements of the data buffer after any
                    // rotation. With lDataLen = 300 and nSeries = 3, these are the elements at
                    // indices 297, 298 and 299.
                    r_c = new double[nSeries];
                    for (int i = 0; i < nSeries; i++)
                        r_c[i] = data[lDataLen - nSeries + i];//initialise using last raw
                }
            }

            // Default layout: time runs down the rows with one column per series. FutureDataInRows
            // TRUE transposes this to one row per series.
            bool bLantarioFormat = !FutureDataInRows;
            // For 3 series and 10 periods, the default needs a 10 x 3 range. FutureDataInRows TRUE
            // needs 3 x 10.
            if (bLantarioFormat && columns != nSeries)
                return string.Format("Error: Number of output columns must be equal to number of historical series");
            else if (FutureDataInRows && rows != nSeries) return string.Format("Error: Number of output rows must be equal to number of historical series");


            int outputLen = nSeries * nSeries;
            double[] outMeans = new double[nSeries];
            double[] outPhi = new double[outputLen];
            double[] outCovMatrix = new double[outputLen];
            double[] outY0 = new double[nSeries];

            double LLH = double.NaN;

            // The fit result is used only as input to the value step. A fit failure returns before
            // the value step is reached.
            if (LantarioTimeMultiAR1FitP_LLH_Core(0, out LLH, outMeans, outPhi, outCovMatrix, outY0,
              data, lDataLen, nSeries,
              Uncertainty ? 1 : 0,
              LogRet ? 1 : 0,
              -1, error_buffer) != 1)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // One slot per output cell, filled by the native value routine in the default
            // column-per-series order.
            double[] outValues = new double[numOutputCells];

            // The value routine receives the same error buffer, so a failure here also reports
            // through the shared static buffer.
            if (LantarioTimeMultiAR1_Core(outValues, numOutputCells, nSeries, // for simple fit there is no other param
                outMeans, outPhi, outCovMatrix, outY0,
                LogRet ? 1 : 0, r_c, -1, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The dimensions are passed as (columns, rows), the reverse of the output shape. The
            // buffer is produced in the transposed layout and becomes rows x columns here.
            if (!bLantarioFormat) Utils.rotate_array_itself(outValues, columns, rows);

            var ret = new CellValue[rows, columns]; // return singal array

            // Copies the flat buffer in row-major order. Each value is converted to a cell through
            // return_distrib_value.
            int i_ret = 0;
            for (int _r = 0; _r < rows; _r++)
            {
                for (int _c = 0; _c < columns; _c++)
                    ret[_r, _c] = Utils.return_distrib_value(outValues[i_ret++]);
            }
            return ret;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
