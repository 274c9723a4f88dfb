/*
 * Fits a LantarioNCF distribution to one row or column of data and returns the estimates as a fit
 * object in a single cell. Evaluate checks the output selection, turns the data argument into a
 * double array of at least rc_len values, and reads truncation bounds and an optional uncertainty
 * flag. It calls a native routine for point estimates and, only when the flag is true, again for
 * uncertainty values. The results go to Utils.ReturnDistributionFitObject together with the
 * address and data. Each failure returns an error string at once.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Office.Utils;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioNCF distribution to one column or row of data and
    /// returns a fit object in a single cell.
    /// </summary>
    public class LantarioNCFFitObject : ICustomFunction
    {
        /// <summary>
        /// Three estimated parameters, so at least three data values are needed and each result
        /// array holds three numbers; for example, a two-value range is rejected.
        /// </summary>
        public static int rc_len = 3;

        /// <summary>
        /// Native routine that fills rc and returns a byte; Evaluate treats only 1 as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioNCFFitP_Core(double[] rc, int rc_len, double[] data, int data_len, [In] int[] uncertainty, [In] double cMin = 1e+100, [In] double cMax = 1e+100, [In] double[] Shift = null, [In] Byte[] UseStartValues = null, [In] double[] StartVal = null, [In] Byte bCahingFunction = 0);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioNCFFitObject";
        private readonly ParameterInfo[] functionParameters;
        public LantarioNCFFitObject()
        {
            // The data argument is a required reference, three optional values follow, and empty
            // cells are not turned into zeros.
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
        /// Volatile, so the spreadsheet repeats this fit at each recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strAddress;
            int rows, cols;
            int nCells = Utils.GetOutputCellsCount(out strAddress, out rows, out cols, ref context);
            if (nCells != 1)
                return "Error: Please select 1 cell";

            double[] data;
            int data_len;
            // Converts the referenced cells into data and sets data_len; failure returns an error
            // before any size check.
            if (false == CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // Truncation bounds are taken from Utils and passed to both native calls.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // A missing second argument leaves uncertainty false; a value that cannot be read
                // as a boolean returns an error.
                if (false == Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
            }

            double[] result1 = new double[rc_len];
            // Mode 0 fit with shift, start values and caching left unset, writing the three point
            // estimates into result1.
            if (1 != LantarioNCFFitP_Core(result1, rc_len, data, data_len, new int[1] { 0 }, cMin, cMax, null, null, null, 0))
            {
                return Utils.GetFitCoreError();
            }

            double[] result2 = null;
            if (bUncertainty)
            {
                result2 = new double[rc_len];
                // Mode 1 fit into a separate array, keeping result1 intact; it fails the whole
                // evaluation if it returns anything but 1.
                if (1 != LantarioNCFFitP_Core(result2, rc_len, data, data_len, new int[1] { 1 }, cMin, cMax, null, null, null, 0))
                {
                    return Utils.GetFitCoreError();
                }
            }
            // When uncertainty is off, result2 is null and only the point estimates are passed.
            return Utils.ReturnDistributionFitObject(strAddress, "LantarioNCF", result1, result2, rc_len, data, data_len);
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture) { return functionName; }
    }
}
