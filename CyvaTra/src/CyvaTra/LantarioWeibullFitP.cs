/*
 * Exposes a spreadsheet function that fits a distribution to a range of data and spills the two
 * fitted values into the calling range. Evaluate checks that the output range is one row or one
 * column and turns the data argument into a flat double array. It then gathers truncation bounds
 * and the optional uncertainty flag, calls the native core, and copies the returned values into
 * the output cells in row-major order. The static rc_len sets both the native buffer size and how
 * many cells receive values.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using DevExpress.Spreadsheet;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Fits LantarioWeibull function
    /// </summary>
    public class LantarioWeibullFitP // fits a LantarioWeibull Distribution
        : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioWeibullFitP";

        /// <summary>
        /// Public and static, so every instance shares it; Evaluate resets it to 2 before sizing
        /// the buffer, which keeps the array length and the length passed to the core equal.
        /// </summary>
        public static int rc_len = 2;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; // we allocate memory for the possible error here

        public LantarioWeibullFitP()
        {
            // Slot 0 is the required data array; ConvertEmptyValueToZero=false keeps blank cells
            // from arriving as zeros.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo (ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero=false},                  // (0) data
                new ParameterInfo (ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},              // (1) Uncertainty
                new ParameterInfo (ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo (ParameterType.Reference, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
            };
        }
        // --------------------
        /// <summary>
        ///  returns parameters of the LantarioWeibull distribution
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullFitP_Core(
            double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, 
            double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        // --------------------
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma,
                                        int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        // -----------------
        // IFunction

        string IFunction.GetName(CultureInfo culture) => functionName;
        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Reference;
        /// <summary>
        /// Volatile makes the spreadsheet rerun the native fit on every recalculation, not only
        /// when the data cells change.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int outputRowCount = 0;
            int outputColCount = 0;
            int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out outputRowCount, out outputColCount, ref context);
            // The error needs both dimensions above 1: a 1x5 or 5x1 range passes, while a 2x3
            // range is rejected.
            if (outputColCount != 1 && outputRowCount != 1) return "Output CellRange must be one-dimensional";

            // data
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] data, out int data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            rc_len = 2;       
            Utils.CheckTruncData(out double cMin, out double cMax);

            bool Uncertainty = false;
            // When the argument is absent the flag stays false; a present value that is not
            // boolean returns an error string instead of fitting.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref Uncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];
            // The flag travels as a one-element int array holding 1 or 0. Only a return byte of 1
            // counts as success, and any other value becomes the shared fit error from
            // Utils.GetFitCoreError.
            if (1 != LantarioWeibullFitP_Core(rc, rc_len, data, data_len, new int[] {Uncertainty?1:0}, cMin, cMax)) 
            {
                return Utils.GetFitCoreError();
            }

            CellValue[,] res = new CellValue[outputRowCount, outputColCount];
            int distr_count = 0;
            // Cells fill row by row and the method returns once rc_len values are written. With a
            // 1x5 range, cells 0 and 1 get rc[0] and rc[1] and the rest stay unset; with a single
            // cell only rc[0] is written and the loop ends.
            for (int i = 0; i < outputRowCount; ++i)
            {                
                for (int j = 0; j < outputColCount; ++j)
                {
                    res[i, j] = rc[distr_count++];
                    if (distr_count == rc_len)
                        return res;
                }
            }

            return res;
        }
    }
}
