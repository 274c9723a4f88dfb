/*
 * Fits a LantarioNCChiSq distribution to spreadsheet data and returns a fit object in one cell.
 * Evaluate validates the output selection and the data argument, requiring at least rc_len values,
 * then reads truncation bounds and an optional uncertainty flag. A native routine produces point
 * estimates and, if the flag is true, is called again with the same data to produce uncertainty
 * values. Both arrays, the cell address and the data are passed to
 * Utils.ReturnDistributionFitObject. Evaluation stops with an error string at the first failed
 * step.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Office.Utils;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioNCChiSq distribution to one column or row of data
    /// and returns a fit object in a single cell.
    /// </summary>
    public class LantarioNCChiSqFitObject : ICustomFunction
    {
        /// <summary>
        /// Two estimated parameters; this sets the size of each result array and the minimum number
        /// of data values, so a one-value range is rejected.
        /// </summary>
        public static int rc_len = 2;

        /// <summary>
        /// Native fit; Evaluate accepts only a return of 1 and signals the fit kind through a
        /// one-element array holding 0 or 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioNCChiSqFitP_Core(double[] rc, int rc_len, double[] data, int data_len, [In] int[] uncertainty, [In] double cMin = 1e+100, [In] double cMax = 1e+100, [In] double[] Shift = null, [In] Byte[] UseStartValues = null, [In] double[] StartVal = null, [In] Byte bCahingFunction = 0);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioNCChiSqFitObject";
        private readonly ParameterInfo[] functionParameters;
        public LantarioNCChiSqFitObject()
        {
            // Required data reference followed by three optional value arguments; empty cells stay
            // empty rather than becoming zero.
            functionParameters = new ParameterInfo[]
         {
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
         };
        }
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Volatile, so every recalculation repeats the native fit.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strAddress;
            int rows, cols;
            int nCells = Utils.GetOutputCellsCount(out strAddress, out rows, out cols, ref context);
            // The fit object must go into exactly one cell; any other selection returns an error.
            if (nCells != 1)
                return "Error: Please select 1 cell";

            double[] data;
            int data_len;
            if (false == CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // Truncation bounds come from Utils and are passed unchanged to both native fits.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // Uncertainty defaults to false; a second argument that is not a readable boolean
                // ends evaluation.
                if (false == Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
            }

            double[] result1 = new double[rc_len];
            // Point-estimate fit in mode 0 with no shift, start values or caching; both estimates
            // land in result1.
            if (1 != LantarioNCChiSqFitP_Core(result1, rc_len, data, data_len, new int[1] { 0 }, cMin, cMax, null, null, null, 0))
            {
                return Utils.GetFitCoreError();
            }

            double[] result2 = null;
            if (bUncertainty)
            {
                result2 = new double[rc_len];
                // Mode 1 fit into its own array so the point estimates in result1 are kept; a
                // failure here discards both.
                if (1 != LantarioNCChiSqFitP_Core(result2, rc_len, data, data_len, new int[1] { 1 }, cMin, cMax, null, null, null, 0))
                {
                    return Utils.GetFitCoreError();
                }
            }
            // result2 stays null when uncertainty is off, and only the point estimates are
            // wrapped.
            return Utils.ReturnDistributionFitObject(strAddress, "LantarioNCChiSq", result1, result2, rc_len, data, data_len);
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture) { return functionName; }
    }
}
