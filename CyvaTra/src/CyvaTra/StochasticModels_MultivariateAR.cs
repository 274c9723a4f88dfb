/*
 * Provides three DevExpress spreadsheet custom functions, each of which hands its work to a
 * routine in a native library. Each Evaluate call turns its cell arguments into flat double arrays
 * through CDigitsArray and checks every size against one series count. It then reads the optional
 * flags and sizes an output buffer from the calling range and the argument given to
 * ApplyForecastPeriodsMulti. If the core returns zero, the function returns the text in that
 * class's static error buffer; otherwise it rotates the buffer when data runs in rows and copies
 * it row by row into a CellValue grid. Problems come back as error strings, not exceptions.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that takes one coefficient matrix {phi}, one starting vector {y0}, a
    /// mean vector and a covariance matrix, all sized by the length of {mu}.
    /// </summary>
    public class LantarioTimeMultiAR1 : ICustomFunction
    {
        /// <summary>
        /// The core fills rc, of rc_len cells, for the given number of series and returns 0 on
        /// failure, leaving a message in error_bufer. No calling convention is set, so the platform
        /// default applies, unlike the Cdecl rotate_array_itself imports in the other two classes.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiAR1_Core(double[] rc, int rc_len, int series, double[] mu, double[] Phi, double[] CovMatrix, double[] y0, int LogReturns, double[] LastValues, int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioTimeMultiAR1";
        /// <summary>
        /// Static, so one buffer is shared by every instance and every call of this class. The core
        /// writes into it on failure and ReturnErrorStr reads it back; the other two classes each
        /// keep their own.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Defines eight arguments by position: four required arrays (mu, phi, cov_matrix, y0),
        /// then an optional log-return flag, an optional initial-values array, an optional
        /// data-in-rows flag and an optional value at index 7 that goes to
        /// ApplyForecastPeriodsMulti. ConvertEmptyValueToZero is false, so empty cells are not
        /// turned into zeros.
        /// </summary>
        public LantarioTimeMultiAR1()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)  { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }};
        }
        /// <summary>
        /// Returns the same fixed string as GetName, whatever the culture.
        /// </summary>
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
        /// Set once in the constructor; Evaluate reads arguments by the positions fixed there.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// True, so the spreadsheet re-evaluates this function on every recalculation, not only
        /// when its arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Parsing and checks run in a fixed order, and the first failure returns its message.
        /// Arrays are parsed first, then their sizes are compared with the covariance matrix, then
        /// flags are read, then the output shape is set, and only then is the native core called.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int NumberOfSeries_1;
            double[] MeanArray;
            // The length of {mu} becomes the series count for this function; every other size is
            // compared against it through CovMat_cols.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out MeanArray, out NumberOfSeries_1))
                return "Error: {mu} must be a valid array";

            int Phi_rows, Phi_cols, Phi_rows_4;
            double[] PhiArray;
            if (!CDigitsArray.InitArray(parameters[1], out PhiArray, out Phi_rows, out Phi_cols, out Phi_rows_4, false))
                return "Error: Only numerical values allowed in {phi}";
            // {phi} counts as square when Phi_cols equals Phi_rows_4; its size is compared with
            // the covariance matrix further down.
            if (Phi_cols != Phi_rows_4)
                return "Error: {phi} must be square";

            int CovMat_rows, CovMat_cols, CovMat_rows_4;
            double[] CovMatrixArray;
            if (!CDigitsArray.InitArray(parameters[2], out CovMatrixArray, out CovMat_rows, out CovMat_cols, out CovMat_rows_4, false))
                return "Error: Only numerical values allowed in {cov_matrix}";

            int Yo_cols;
            double[] YoArray;
            if (!CDigitsArray.InitSingleDimArray(parameters[3], out YoArray, out Yo_cols))
                return "Error: {y0} must be a valid array";

            // These checks run only after all four arrays have parsed, so a bad {y0} is reported
            // before a non-square covariance matrix. For example, with 3 series, {mu} and {y0}
            // need 3 values and {phi} and the covariance matrix must be 3 by 3.
            if (CovMat_cols != CovMat_rows_4)
                return "Error: covariance matrix must be square";
            if (CovMat_cols != NumberOfSeries_1)
                return "Error: {means} array length and covariance matrix size must be same";
            if (CovMat_cols != Phi_cols)
                return "Error: {phi} matrix size and covariance matrix size must be same";
            if (CovMat_cols != Yo_cols)
                return "Error: {y0} array length and covariance matrix size must be same";

            // Because the matrix is already known to be square, a product of 1 means a 1 by 1
            // matrix, so at least two series are needed.
            if (CovMat_cols * CovMat_rows_4 == 1)
                return "Error: covariance matrix cannot be a single value";

            bool bIsLogReturn = false;
            // If the argument is absent or left empty, bIsLogReturn stays false; only a value that
            // GetDefaultArgBool rejects gives an error.
            if (parameters.Count > 4)
                if (!Utils.param_is_missing(parameters[4]))
                    if (!Utils.GetDefaultArgBool(parameters[4], ref bIsLogReturn))
                        return "Error: Log Return must be TRUE or FALSE (1 or 0)";

            bool bIsDataInTime = false;
            // Read before the initial values, but it only affects output orientation and the shape
            // check later on.
            if (parameters.Count > 6)
                if (!Utils.param_is_missing(parameters[6]))
                    if (!Utils.GetDefaultArgBool(parameters[6], ref bIsDataInTime))
                        return "Error: DataInRows must be TRUE or FALSE (1 or 0)";

            double[] InitialValues = null;
            int desiredInitialValuesSize = 0;
            // Initial values are read only when log returns are off; with log returns on, anything
            // at index 5 is ignored and null goes to the core.
            if (!bIsLogReturn)
            {
                // With four or five arguments, InitialValues stays null and is passed to the core
                // as null. Once index 5 exists in the list, it must hold a valid array of
                // series-count length, even if it is empty.
                if (parameters.Count > 5)
                {
                    if (Utils.param_is_missing(parameters[5]))
                        return "Error: {Init Values} array is missing";

                    if (!CDigitsArray.InitSingleDimArray(parameters[5], out InitialValues, out desiredInitialValuesSize))
                    {
                        return "Error: {Init Values} must be a valid array";
                    }
                    if (desiredInitialValuesSize != NumberOfSeries_1)
                        return "Error: {Init Values} array length must be equal to covariance matrix size";
                }
            }


            // The output needs one column per series, or one row per series when data runs in
            // rows.
            int desiredRows = NumberOfSeries_1;
            //1. outputs
            int outputCells = 1;
            int outputRows = 1, outputCols = 1;
            // Takes the size of the calling range; outputRows and outputCols are replaced by the
            // out values.
            outputCells = Utils.GetOutputCellsCount(out outputRows, out outputCols, ref context);
            string errorH = "";
            // May change outputRows and outputCols using the argument at index 7 and the series
            // count. On failure it returns the message it put in errorH.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 7, ref outputRows, ref outputCols, desiredRows, bIsDataInTime, ref errorH))
                return errorH;
            // When index 7 is given, the cell count is taken from the adjusted shape. Otherwise it
            // stays as GetOutputCellsCount reported it.
            if (parameters.Count > 7 && !Utils.param_is_missing(parameters[7]))
                outputCells = outputRows * outputCols;

            // The default (data-in-rows false) gives series in columns and time down the rows.
            bool bIsOutputInColumn = !bIsDataInTime;
            if (bIsOutputInColumn)
            {
                // For example, 3 series called from a 10 by 3 range gives 30 cells; a 10 by 4
                // range is rejected here.
                if (outputCols != desiredRows)
                    return "Error: Number of output columns must be equal to covariance matrix size";
            }
            else
            {
                if (outputRows != desiredRows)
                    return "Error: Number of output rows must be equal to covariance matrix size";
            }

            // 2. create outputs array
            int retVal;
            // Sized by outputCells, which the core receives as rc_len; the copy loop below reads
            // outputRows times outputCols values from it.
            double[] outputArray = new double[outputCells];

            //3. call core function
            retVal = LantarioTimeMultiAR1_Core(outputArray, outputCells, desiredRows, MeanArray, PhiArray, CovMatrixArray, YoArray, bIsLogReturn ? 1 : 0, InitialValues,
            -1, error_buffer);
            // The core reports failure as 0. The message comes from the static error_buffer filled
            // during this call.
            if (retVal == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            //4. transpose
            if (!bIsOutputInColumn)
                Utils.rotate_array_itself(outputArray, outputCols, outputRows);

            //5. copy return array    
            CellValue[,] oValue = new CellValue[outputRows, outputCols];
            // Reads the buffer row-major into the grid. If data runs in rows, the buffer was first
            // rotated using dimensions passed as (outputCols, outputRows), the opposite of the
            // grid's shape.
            int retValOffset = 0;
            for (int rw = 0; rw < outputRows; rw++)
            {
                // Each value goes through return_distrib_value on its way to a cell.
                for (int cl = 0; cl < outputCols; cl++)
                    oValue[rw, cl] = Utils.return_distrib_value(outputArray[retValOffset++]);
            }
            // Returned as an array result that fills the calling range.
            return oValue;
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
    /// Same flow as LantarioTimeMultiAR1, but with two coefficient matrices {phi1}, {phi2} and two
    /// starting vectors {Y[0]}, {Y[-1]}; the optional arguments shift two positions to the right.
    /// </summary>
    public class LantarioTimeMultiAR2 : ICustomFunction
    {
        /// <summary>
        /// Extends the AR1 core signature with Phi2 and y1; the return value and error buffer work
        /// as in AR1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiAR2_Core(double[] rc, int rc_len, int series, double[] mu, double[] Phi1, double[] Phi2, double[] CovMatrix, double[] y0, double[] y1,
            int LogReturns, double[] LastValues, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Declared Cdecl here and used for the transpose step, where AR1 calls
        /// Utils.rotate_array_itself instead.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void rotate_array_itself(double[] a, int rows, int cols);

        private string functionName = "LantarioTimeMultiAR2";
        /// <summary>
        /// A separate static buffer from the one in LantarioTimeMultiAR1, shared by all instances
        /// of this class.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Ten positional arguments: six required arrays (mu, phi1, phi2, cov_matrix, Y[0], Y[-1]),
        /// then the optional log-return flag, initial values, data-in-rows flag and the value
        /// passed at index 9.
        /// </summary>
        public LantarioTimeMultiAR2()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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

        readonly ParameterInfo[] functionParameters;

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Validates in the same order as AR1, with each of the two extra arrays checked for shape
        /// and size against the covariance matrix.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int NumberOfSeries_1;
            double[] MeanArray;
            // The length of {mu} sets the series count, as in AR1.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out MeanArray, out NumberOfSeries_1))
                return "Error: {mu} must be a valid array";

            int Phi1_rows, Phi1_cols, Phi1_rows_4;
            double[] Phi1Array;
            if (!CDigitsArray.InitArray(parameters[1], out Phi1Array, out Phi1_rows, out Phi1_cols, out Phi1_rows_4, false))
                return "Error: Only numerical values allowed in {phi1}";
            // Each coefficient matrix is checked for squareness on its own before the cross-size
            // checks.
            if (Phi1_cols != Phi1_rows_4)
                return "Error: {phi1} must be square";

            int Phi2_rows, Phi2_cols, Phi2_rows_4;
            double[] Phi2Array;
            if (!CDigitsArray.InitArray(parameters[2], out Phi2Array, out Phi2_rows, out Phi2_cols, out Phi2_rows_4, false))
                return "Error: Only numerical values allowed in {phi2}";
            if (Phi2_cols != Phi2_rows_4)
                return "Error: {phi2} must be square";

            int CovMat_rows, CovMat_cols, CovMat_rows_4;
            double[] CovMatrixArray;
            if (!CDigitsArray.InitArray(parameters[3], out CovMatrixArray, out CovMat_rows, out CovMat_cols, out CovMat_rows_4, false))
                return "Error: Only numerical values allowed in {cov_matrix}";

            int Y0_cols;
            double[] Y0Array;
            if (!CDigitsArray.InitSingleDimArray(parameters[4], out Y0Array, out Y0_cols))
                return "Error: {Y[0]} must be a valid array";

            int Y1_cols;
            double[] Y1Array;
            // {Y[-1]} is the second starting vector and must have the same length as {Y[0]},
            // because both are compared with CovMat_cols below.
            if (!CDigitsArray.InitSingleDimArray(parameters[5], out Y1Array, out Y1_cols))
                return "Error: {Y[-1]} must be a valid array";

            // All six arrays must agree with CovMat_cols. With 2 series, {mu}, {Y[0]} and {Y[-1]}
            // hold 2 values each, and {phi1}, {phi2} and the covariance matrix are 2 by 2.
            if (CovMat_cols != CovMat_rows_4)
                return "Error: covariance matrix must be square";
            if (CovMat_cols != NumberOfSeries_1)
                return "Error: {Mu} array length and covariance matrix size must be same";
            if (CovMat_cols != Phi1_cols)
                return "Error: {phi1} matrix size and covariance matrix size must be same";
            if (CovMat_cols != Phi2_cols)
                return "Error: {phi2} matrix size and covariance matrix size must be same";
            if (CovMat_cols != Y0_cols)
                return "Error: {Y[0]} array length and covariance matrix size must be same";
            if (CovMat_cols != Y1_cols)
                return "Error: {y[-1]} array length and covariance matrix size must be same";

            // Rejects a 1 by 1 matrix, so at least two series are needed.
            if (CovMat_cols * CovMat_rows_4 == 1)
                return "Error: covariance matrix cannot be a single value";

            bool bIsLogReturn = false;
            // The flags sit at indices 6 and 8 here instead of 4 and 6.
            if (parameters.Count > 6)
                if (!Utils.param_is_missing(parameters[6]))
                    if (!Utils.GetDefaultArgBool(parameters[6], ref bIsLogReturn))
                        return "Error: Log Return must be TRUE or FALSE (1 or 0)";

            bool bIsDataInTime = false;
            if (parameters.Count > 8)
                if (!Utils.param_is_missing(parameters[8]))
                    if (!Utils.GetDefaultArgBool(parameters[8], ref bIsDataInTime))
                        return "Error: DataInRows must be TRUE or FALSE (1 or 0)";

            double[] InitialValues = null;
            int desiredInitialValuesSize = 0;
            // As in AR1, initial values are read only without log returns; once index 7 exists in
            // the list, an empty argument there is an error.
            if (!bIsLogReturn)
            {
                if (parameters.Count > 7)
                {
                    if (Utils.param_is_missing(parameters[7]))
                        return "Error: {Init Values} array is missing";

                    if (!CDigitsArray.InitSingleDimArray(parameters[7], out InitialValues, out desiredInitialValuesSize))
                    {
                        return "Error: {Init Values} must be a valid array";
                    }
                    if (desiredInitialValuesSize != NumberOfSeries_1)
                        return "Error: {Init Values} array length must be equal to covariance matrix size";
                }
            }


            // The series count sets the output width (or height when data runs in rows).
            int desiredRows = NumberOfSeries_1;
            //1. outputs
            int outputCells = 1;
            int outputRows = 1, outputCols = 1;
            outputCells = Utils.GetOutputCellsCount(out outputRows, out outputCols, ref context);
            string errorH = "";
            // Index 9 is the value handed to ApplyForecastPeriodsMulti, which may change
            // outputRows and outputCols.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 9, ref outputRows, ref outputCols, desiredRows, bIsDataInTime, ref errorH))
                return errorH;
            if (parameters.Count > 9 && !Utils.param_is_missing(parameters[9]))
                outputCells = outputRows * outputCols;

            bool bIsOutputInColumn = !bIsDataInTime;
            // Same shape rule as AR1: the output's series dimension must equal the series count.
            if (bIsOutputInColumn)
            {
                if (outputCols != desiredRows)
                    return "Error: Number of output columns must be equal to covariance matrix size";
            }
            else
            {
                if (outputRows != desiredRows)
                    return "Error: Number of output rows must be equal to covariance matrix size";
            }

            // 2. create outputs array
            int retVal;
            double[] outputArray = new double[outputCells];

            //3. call core function
            retVal = LantarioTimeMultiAR2_Core(outputArray, outputCells, desiredRows, MeanArray, Phi1Array, Phi2Array, CovMatrixArray, Y0Array, Y1Array,
                bIsLogReturn ? 1 : 0, InitialValues, -1, error_buffer);
            // Zero from the core returns the message in this class's error_buffer.
            if (retVal == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            //4. transpose
            if (!bIsOutputInColumn)
                rotate_array_itself(outputArray, outputCols, outputRows);

            //5. copy return array    
            CellValue[,] oValue = new CellValue[outputRows, outputCols];
            // The output is copied row-major after the optional rotation.
            int retValOffset = 0;
            for (int rw = 0; rw < outputRows; rw++)
            {
                for (int cl = 0; cl < outputCols; cl++)
                    oValue[rw, cl] = Utils.return_distrib_value(outputArray[retValOffset++]);
            }
            return oValue;
        }

        /// <summary>
        /// Same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Spreadsheet function whose series count comes from the square matrix {C} at index 3, not
    /// from {mu}. It takes matrices {A}, {B} and {H[0]} and a vector {E[0]}, and it passes order
    /// values of 1 and 1 to its core.
    /// </summary>
    public class LantarioTimeMultiGARCH : ICustomFunction
    {
        /// <summary>
        /// order1 and order2 are set to 1 and 1 on every call from Evaluate. h0 is a square matrix
        /// and e0 is a vector, each sized by the series count.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeMultiGARCH_Core(double[] rc, int rc_len, int series, int order1, int order2, double[] mu,
            double[] a, double[] b, double[] CovMatrix, double[] h0, double[] e0, int LogReturns, double[] LastValues, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Cdecl import used for the transpose step, as in LantarioTimeMultiAR2.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void rotate_array_itself(double[] a, int rows, int cols);

        private string functionName = "LantarioTimeMultiGARCH";
        /// <summary>
        /// This class's own static error buffer, shared by all its instances.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Ten positional arguments: required mu, A, B, C, H[0] and E[0], then the optional
        /// log-return flag, initial values, data-in-rows flag and the value passed at index 9.
        /// </summary>
        public LantarioTimeMultiGARCH()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false } ,
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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

        readonly ParameterInfo[] functionParameters;

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Unlike the AR functions, this one parses {C} first and takes the series count from it,
        /// so every size message here refers to the number of series.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            // Index 3 is read first even though it is the fourth argument.
            int C_rows, C_cols, C_rows_4;
            double[] CArray;
            if (!CDigitsArray.InitArray(parameters[3], out CArray, out C_rows, out C_cols, out C_rows_4, false))
                return "Error: Only numerical values allowed in {c}";
            if (C_cols != C_rows_4)
                return "Error: {C} must be square";
            if (C_cols * C_rows_4 == 1)
                return "Error: {C} matrix cannot be a single value";

            // For example, a 3 by 3 {C} requires {mu} and {E[0]} of length 3, and {A}, {B} and
            // {H[0]} of 3 by 3.
            int NumberOfSeries = C_cols;

            int Mu_rows;
            double[] MuArray;
            // {mu} is checked against the count from {C} as soon as it is parsed, rather than in a
            // block of checks afterwards.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out MuArray, out Mu_rows))
                return "Error: {mu} must be a valid array";
            if (Mu_rows != NumberOfSeries)
                return "Error: {mu} array length must be equal to number of series";

            int A_rows, A_cols, A_rows_4;
            double[] AArray;
            // {A} and {B} go through the same squareness and size test in turn.
            if (!CDigitsArray.InitArray(parameters[1], out AArray, out A_rows, out A_cols, out A_rows_4, false))
                return "Error: Only numerical values allowed in {a}";
            if (A_cols != A_rows_4)
                return "Error: {A} must be square";
            if (A_cols != NumberOfSeries)
                return "Error: {A} matrix size must be equal to number of series";

            int B_rows, B_cols, B_rows_4;
            double[] BArray;
            if (!CDigitsArray.InitArray(parameters[2], out BArray, out B_rows, out B_cols, out B_rows_4, false))
                return "Error: Only numerical values allowed in {b}";
            if (B_cols != B_rows_4)
                return "Error: {B} must be square";
            if (B_cols != NumberOfSeries)
                return "Error: {B} matrix size must be equal to number of series";

            int H0_rows, H0_cols, H0_rows_4;
            double[] H0Array;
            // {H[0]} is parsed as a full matrix and must be square; {E[0]} below is parsed as a
            // one-dimensional vector.
            if (!CDigitsArray.InitArray(parameters[4], out H0Array, out H0_rows, out H0_cols, out H0_rows_4, false))
                return "Error: {H[0]} must be a valid array";
            if (H0_cols != H0_rows_4)
                return "Error: {H[0]} must be square";
            if (H0_cols != NumberOfSeries)
                return "Error: {H[0]} matrix size must be equal to number of series";

            int E0_cols;
            double[] E0Array;
            // A parse failure here gives "must be a vector", while the length check reports a size
            // mismatch.
            if (!CDigitsArray.InitSingleDimArray(parameters[5], out E0Array, out E0_cols))
                return "Error: {E[0]} must be a vector";
            if (E0_cols != NumberOfSeries)
                return "Error: {E[0]} vector length must be equal to number of series";

            // The optional flags use the same indices as AR2: log return at 6 and data in rows at
            // 8.
            bool bIsLogReturn = false;
            if (parameters.Count > 6)
                if (!Utils.param_is_missing(parameters[6]))
                    if (!Utils.GetDefaultArgBool(parameters[6], ref bIsLogReturn))
                        return "Error: Log Return must be TRUE or FALSE (1 or 0)";

            bool bIsDataInTime = false;
            if (parameters.Count > 8)
                if (!Utils.param_is_missing(parameters[8]))
                    if (!Utils.GetDefaultArgBool(parameters[8], ref bIsDataInTime))
                        return "Error: DataInRows must be TRUE or FALSE (1 or 0)";

            double[] InitialValues = null;
            int desiredInitialValuesSize = 0;
            // Initial values are skipped with log returns; without them, an index-7 argument that
            // is present must parse and match the count from {C}.
            if (!bIsLogReturn)
            {
                if (parameters.Count > 7)
                {
                    if (Utils.param_is_missing(parameters[7]))
                        return "Error: {Init Values} array is missing";

                    if (!CDigitsArray.InitSingleDimArray(parameters[7], out InitialValues, out desiredInitialValuesSize))
                    {
                        return "Error: {Init Values} must be a valid array";
                    }
                    // The initial values are compared with the series count from {C}.
                    if (desiredInitialValuesSize != NumberOfSeries)
                        return "Error: {Init Values} array length must be equal to covariance matrix size";
                }
            }

            // desiredRows and desiredCols only seed outputRows and outputCols, which
            // GetOutputCellsCount then overwrites.
            int desiredRows = 1, desiredCols = 1;
            //1. outputs
            int outputCells = 1;
            int outputRows = desiredRows, outputCols = desiredCols;
            outputCells = Utils.GetOutputCellsCount(out outputRows, out outputCols, ref context);
            string errorH = "";
            // Receives NumberOfSeries as the series count for the argument at index 9.
            if (!Utils.ApplyForecastPeriodsMulti(parameters, 9, ref outputRows, ref outputCols, NumberOfSeries, bIsDataInTime, ref errorH))
                return errorH;
            if (parameters.Count > 9 && !Utils.param_is_missing(parameters[9]))
                outputCells = outputRows * outputCols;

            // This class sets the orientation but does not compare the output's series dimension
            // with NumberOfSeries, as the AR classes do.
            bool bIsOutputInColumn = !bIsDataInTime;

            // 2. create outputs array
            int retVal;
            // Its length, outputCells, is passed to the core as rc_len.
            double[] outputArray = new double[outputCells];

            // 3. call core function
            retVal = LantarioTimeMultiGARCH_Core(outputArray, outputCells, NumberOfSeries, 1, 1, MuArray, AArray, BArray, CArray,
                H0Array, E0Array, bIsLogReturn ? 1 : 0, InitialValues, -1, error_buffer);
            // Zero from the core returns the message from this class's error_buffer.
            if (retVal == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            //4. transpose
            if (!bIsOutputInColumn)
                rotate_array_itself(outputArray, outputCols, outputRows);

            //5. copy return array    
            CellValue[,] oValue = new CellValue[outputRows, outputCols];
            // The buffer is read row-major into the grid after the optional rotation.
            int retValOffset = 0;
            for (int rw = 0; rw < outputRows; rw++)
            {
                for (int cl = 0; cl < outputCols; cl++)
                    oValue[rw, cl] = Utils.return_distrib_value(outputArray[retValOffset++]);
            }
            return oValue;
        }

        /// <summary>
        /// Returns the fixed name without regard to culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
