/*
 * Fits a first-order multivariate autoregressive model to a worksheet block of historical series
 * and returns the fitted parameters as one text fit object. Evaluate checks the data and the
 * optional flags, rotates series given in rows, and picks starting values. It then calls the
 * native core, which fills the mean, coefficient, covariance, last-state and statistics arrays.
 * Those arrays are written out in a fixed field order, and the statistics are cached under the
 * calling cell's reference before the fit object is returned. A static error buffer is shared by
 * every instance and call; the core writes into it and the error path reads it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;
using ModelRisk.Common.Functions;
using System.Threading;

namespace CyvaTra
{
    /// <summary>
    /// Fits a first-order multivariate autoregressive model to historical data and returns a
    /// fit-object string of the form LantarioTimeMultiAR1(means; phi; cov; y0; logreturns; init;
    /// futureinrows), with the separator taken from Utils.list_delimiter.
    /// </summary>
    public class LantarioTimeMultiAR1FitObject : ICustomFunction
    {
        /// <summary>
        /// Native fitter. Evaluate treats a return value of 1 as success and anything else as
        /// failure, with the message left in error_buffer. Evaluate allocates the output arrays
        /// before the call, at nSeries or nSeries squared elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeMultiAR1FitP_LLH_Core(int bNotCalcLLH,
            out double LLH, double[] Means, double[] Phi,
            double[] CovMatrix, double[] y0,
            double[] data, Int32 data_len, Int32 series_count,
            int Uncertainty, int LogReturns,
            Int32 idTwister, Byte[] error_buffer, double[] stats = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMultiAR1FitObject";
        /// <summary>
        /// Because this buffer is static, one buffer serves all instances and all calls; its size
        /// comes from Utils.ERROR_BUFFERS_SIZE.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioTimeMultiAR1FitObject()
        {
            // Evaluate reads the arguments in this order: data, DataInRows, Uncertainty,
            // LogReturns, Init Values, FutureDataInRows. Only the data is required.
            functionParameters = new ParameterInfo[6];
            functionParameters[0] = new ParameterInfo(ParameterType.NumericArray) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[4] = new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[5] = new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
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
            get { return ParameterType.Variant; }
        }
        bool IFunction.Volatile
        {
            // Because the function is volatile, the host reruns the fit on every recalculation,
            // not only when the data changes.
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;

            // strRef identifies the calling cell and becomes the key under which the fit
            // statistics are cached at the end.
            int output_rows_count = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            double[] data;
            Int32 data_len;
            Int32 nRows, nCols;
            // Flattens the data block into data (data_len values) and reports the block's shape in
            // nRows and nCols, which the next checks use.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out nRows, out nCols, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            if (data == null)
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            // A single row or a single column is rejected whichever orientation is chosen, because
            // one dimension would then hold only one value.
            if (nRows == 1 || nCols == 1)
                return "Error: {Data} must be a 2-dimensional array";

            bool bDataInRows = false;
            // Each optional flag starts false and is read only when its argument position was
            // supplied. A value that is not a boolean ends the evaluation with an error string.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows))
                    return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            }

            bool bFutureInRows = false;
            if (parameters.Count > 5)
            {
                if (!Utils.GetDefaultArgBool(parameters[5], ref bFutureInRows))
                    return "Error: FutureDataInRows must be TRUE or FALSE(1 or 0)";
            }

            bool bUncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref bUncertainty))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }
            bool bLogReturns = false;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref bLogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            // The scan covers the whole flat array, so it gives the same result before or after
            // the rotation below.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len)) // check for zeros if they're not log returns
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // nSeries is taken from the original shape, before any rotation: each row is a series
            // when bDataInRows is set, otherwise each column is.
            int nSeries = bDataInRows ? nRows : nCols;
            if (bDataInRows)
            {
                // The data is rotated in place so that the core, which receives only the flat
                // array and nSeries, sees the series laid out as in the column case.
                Utils.rotate_array_itself(data, nRows, nCols);
            }

            double[] initialValues = null;
            // Starting values are used only when the data are not log returns. With log returns,
            // initialValues stays null and the init field of the result is left empty.
            if (!bLogReturns)
            {
                if (parameters.Count() > 4)
                {
                    if (!Utils.param_is_missing(parameters[4]))
                    {
                        Int32 initialValues_Length;
                        if (!CDigitsArray.InitSingleDimArray(parameters[4], out initialValues, out initialValues_Length))
                        {
                            return "Error: {Init Values} must be a valid array";
                        }
                        // A supplied list must hold exactly one value per series.
                        if (initialValues_Length != nSeries)
                            return "Error: {Init Values} array length must be equal to number of historical series";
                    }
                }
                // When no values are supplied, the last nSeries entries of the flat data are used;
                // for 3 series and a data_len of 30, these are entries 27, 28 and 29.
                if (initialValues == null)
                {
                    initialValues = new double[nSeries];
                    for (int iSeries = 0; iSeries < nSeries; iSeries++)
                        initialValues[iSeries] = data[data_len - nSeries + iSeries];
                }
            }

            bool calcLLH = !bFutureInRows;

            //arrays
            int n2 = nSeries * nSeries;
            // Output buffers for the core: nSeries means and last values, nSeries-by-nSeries
            // coefficient and covariance matrices, and four fit statistics.
            double[] Means = new double[nSeries];
            double[] Phi = new double[n2];
            double[] CovMatrix = new double[n2];
            double[] y0 = new double[nSeries];
            double[] stats = new double[4];

            double LLH = Double.NaN;
            // Passing 0 as the first argument makes the core compute the log-likelihood into LLH
            // as well as filling the parameter and stats arrays.
            if (1 != (LantarioTimeMultiAR1FitP_LLH_Core(0,
                out LLH, Means, Phi,
                CovMatrix, y0,
                data, data_len, nSeries,
                bUncertainty ? 1 : 0, bLogReturns ? 1 : 0,
                -1, error_buffer, stats)))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // array_to_str writes vectors as nSeries-by-1 and matrices as nSeries-by-nSeries.
                // Every field except the last is followed by Utils.list_delimiter; the last is
                // closed with a parenthesis.
                string resultString = "LantarioTimeMultiAR1(";
                string tmpString = "";

                Utils.array_to_str(out tmpString, Means, nSeries, 1);
                resultString = resultString + tmpString + Utils.list_delimiter;
                Utils.array_to_str(out tmpString, Phi, nSeries, nSeries);
                resultString = resultString + tmpString + Utils.list_delimiter;
                Utils.array_to_str(out tmpString, CovMatrix, nSeries, nSeries);
                resultString = resultString + tmpString + Utils.list_delimiter;
                Utils.array_to_str(out tmpString, y0, nSeries, 1);
                resultString = resultString + tmpString + Utils.list_delimiter;
                resultString = resultString + (bLogReturns ? "TRUE" : "FALSE") + Utils.list_delimiter;
                // tmpString is cleared so that, with log returns, the init field is empty rather
                // than repeating the y0 text, and two delimiters sit next to each other.
                tmpString = "";
                if (initialValues != null)
                {
                    Utils.array_to_str(out tmpString, initialValues, nSeries, 1);
                }
                resultString = resultString + tmpString + Utils.list_delimiter;
                resultString = resultString + (bFutureInRows ? "TRUE" : "FALSE") + ")";

                //to identify fit object
                Utils.FitStatsCache_AddCommon_LIBCore(strRef, stats, resultString);
                // Builds the returned fit object from the same cell reference, text and statistics
                // that were just cached.
                return Utils.ReturnFitObject(strRef, resultString, stats);
            }
        }
        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
