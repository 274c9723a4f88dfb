/*
 * Fits a second-order multivariate autoregressive model to historical series in a worksheet block
 * and returns the result as a text fit object. Evaluate checks the data block and the optional
 * flags, rotates series given in rows, and chooses starting values. It then calls the native core,
 * which fills the means, two lag-coefficient matrices, the covariance, two per-series state
 * vectors and four statistics. These are serialised in a fixed order, the statistics are cached
 * under the calling cell's reference, and the fit object is returned. The static error buffer is
 * shared across instances and calls and carries the core's message when it fails.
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
    /// Fits a second-order multivariate autoregressive model and returns a fit-object string of the
    /// form LantarioTimeMultiAR2(means; phi1; phi2; cov; y0; y-1; logreturns; init; futureinrows).
    /// </summary>
    public class LantarioTimeMultiAR2FitObject : ICustomFunction
    {
        /// <summary>
        /// Native fitter for the two-lag model. A return of 1 is success; any other value sends
        /// Evaluate to the error path, which reads the text the core placed in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeMultiAR2FitP_LLH_Core(int bNotCalcLLH,
            out double LLH, double[] Means, double[] Phi1, double[] Phi2,
            double[] CovMatrix, double[] y0, double[] y_1,
            double[] data, Int32 data_len, Int32 series_count,
            int Uncertainty, int LogReturns,
            Int32 idTwister, Byte[] error_buffer, double[] stats = null);

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMultiAR2FitObject";
        /// <summary>
        /// Static, so all instances and calls share this buffer; its size comes from
        /// Utils.ERROR_BUFFERS_SIZE.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioTimeMultiAR2FitObject()
        {
            // Six arguments, in the order Evaluate reads them: data (required), then the optional
            // DataInRows, Uncertainty, LogReturns, Init Values and FutureDataInRows.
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
            // Volatile, so the host refits on every recalculation.
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;

            // strRef names the calling cell; the fit statistics are cached under it at the end.
            int output_rows_count = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            double[] data;
            Int32 data_len;
            Int32 nRows, nCols;
            // Flattens the data block into data (data_len values) and reports its shape in nRows
            // and nCols.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out nRows, out nCols, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            // A block that is only one row or one column is rejected in either orientation.
            if (nRows == 1 || nCols == 1)
                return "Error: {Data} must be a 2-dimensional array";

            bool bDataInRows = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows))
                    return "Error: DataInRows must be TRUE or FALSE(1 or 0)";
            }

            // FutureDataInRows is read before Uncertainty and LogReturns, so when several flags
            // are invalid, its error is the one reported after DataInRows.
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

            // The zero scan covers the whole flat array, so its result does not depend on the
            // rotation done below.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(data, 0, data_len)) // check for zeros if they're not log returns
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            // nSeries comes from the shape before rotation: rows are series when bDataInRows is
            // set, otherwise columns are.
            int nSeries = bDataInRows ? nRows : nCols;
            if (bDataInRows)
            {
                // The data is rotated in place so that the core, given only the flat array and
                // nSeries, receives the same layout as in the column case.
                Utils.rotate_array_itself(data, nRows, nCols);
            }

            double[] initialValues = null;
            // Starting values apply only when the data are not log returns. Otherwise
            // initialValues stays null and the init field is written empty.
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
                        // A supplied list needs exactly one value per series.
                        if (initialValues_Length != nSeries)
                            return "Error: {Init Values} array length must be equal to number of historical series";
                    }
                }
                // With no supplied values, the last nSeries entries of the flat data are taken;
                // with 2 series and a data_len of 20, these are entries 18 and 19.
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
            // Phi1 and Phi2 are nSeries-by-nSeries matrices, like CovMatrix. Means, y0 and y0_1
            // hold one value per series, and stats holds four values.
            double[] Means = new double[nSeries];
            double[] Phi1 = new double[n2];
            double[] Phi2 = new double[n2];
            double[] CovMatrix = new double[n2];
            double[] y0 = new double[nSeries];
            double[] y0_1 = new double[nSeries];
            double[] stats = new double[4];

            double LLH = Double.NaN;
            // The leading 0 makes the core compute the log-likelihood into LLH as well as filling
            // every output array.
            if (1 != (LantarioTimeMultiAR2FitP_LLH_Core(0,
                out LLH, Means, Phi1, Phi2,
                CovMatrix, y0, y0_1,
                data, data_len, nSeries,
                bUncertainty ? 1 : 0, bLogReturns ? 1 : 0,
                -1, error_buffer, stats)))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                string resultString = "LantarioTimeMultiAR2(";
                string tmpString = "";

                // The field order must stay in step with the consumer that parses
                // LantarioTimeMultiAR2 strings.
                Utils.array_to_str(out tmpString, Means, nSeries, 1);
                resultString = resultString + tmpString + Utils.list_delimiter;
                // Both coefficient matrices are written as nSeries-by-nSeries, with Phi1 before
                // Phi2.
                Utils.array_to_str(out tmpString, Phi1, nSeries, nSeries);
                resultString = resultString + tmpString + Utils.list_delimiter;
                Utils.array_to_str(out tmpString, Phi2, nSeries, nSeries);
                resultString = resultString + tmpString + Utils.list_delimiter;
                Utils.array_to_str(out tmpString, CovMatrix, nSeries, nSeries);
                resultString = resultString + tmpString + Utils.list_delimiter;
                Utils.array_to_str(out tmpString, y0, nSeries, 1);
                resultString = resultString + tmpString + Utils.list_delimiter;
                Utils.array_to_str(out tmpString, y0_1, nSeries, 1);
                resultString = resultString + tmpString + Utils.list_delimiter;
                resultString = resultString + (bLogReturns ? "TRUE" : "FALSE") + Utils.list_delimiter;
                // tmpString is cleared so that, with log returns, the init field is empty instead
                // of repeating the y0_1 text.
                tmpString = "";
                if (initialValues != null)
                {
                    Utils.array_to_str(out tmpString, initialValues, nSeries, 1);
                }
                resultString = resultString + tmpString + Utils.list_delimiter;
                resultString = resultString + (bFutureInRows ? "TRUE" : "FALSE") + ")";

                //to identify fit object
                Utils.FitStatsCache_AddCommon_LIBCore(strRef, stats, resultString);
                // Builds the returned fit object from the same reference, text and statistics that
                // were just cached.
                return Utils.ReturnFitObject(strRef, resultString, stats);
            }
        }
        /// <summary>
        /// The name is the same for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
