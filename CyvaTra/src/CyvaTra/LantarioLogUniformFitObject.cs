/*
 * Fits a LantarioLogUniform distribution to one row or column of data and places the result as a
 * fit object in a single cell. Evaluate first requires exactly one selected output cell, then
 * converts the first argument to a double array and checks that it holds at least rc_len values.
 * Truncation bounds and an optional uncertainty flag are read next. A native routine is then
 * called for point estimates and, only if the flag is set, a second time for uncertainty values.
 * Each stage returns an error string immediately on failure.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Office.Utils;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioLogUniform distribution to one column or row of
    /// data and returns a fit object in a single cell.
    /// </summary>
    public class LantarioLogUniformFitObject : ICustomFunction
    {
        /// <summary>
        /// Two estimated parameters, so the data must contain at least two values; this also fixes
        /// the length of result1 and result2.
        /// </summary>
        public static int rc_len = 2;

        /// <summary>
        /// Native fitting routine; Evaluate treats a return of exactly 1 as success and always
        /// passes every trailing argument explicitly, so the declared defaults do not apply here.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioLogUniformFitP_Core(double[] rc, int rc_len, double[] data, int data_len, [In] int[] uncertainty, [In] double cMin = 1e+100, [In] double cMax = 1e+100, [In] double[] Shift = null, [In] Byte[] UseStartValues = null, [In] double[] StartVal = null, [In] Byte bCahingFunction = 0);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioLogUniformFitObject";
        private readonly ParameterInfo[] functionParameters;
        public LantarioLogUniformFitObject()
        {
            // First argument is a required range reference; the three optional value arguments
            // follow, and empty cells are kept as empty instead of becoming zero.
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
        /// Returning true makes the spreadsheet re-run the native fit on each recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strAddress;
            int rows, cols;
            // The output must be a single cell; the address returned here identifies the fit
            // object later.
            int nCells = Utils.GetOutputCellsCount(out strAddress, out rows, out cols, ref context);
            if (nCells != 1)
                return "Error: Please select 1 cell";

            double[] data;
            int data_len;
            if (false == CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // Truncation limits are taken from Utils and passed unchanged to both native calls.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // A missing second argument leaves uncertainty off; an argument that is not a
                // readable boolean aborts with an error message.
                if (false == Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
            }

            double[] result1 = new double[rc_len];
            // Point-estimate fit with uncertainty mode 0 and no shift, start values or caching;
            // result1 receives both estimates.
            if (1 != LantarioLogUniformFitP_Core(result1, rc_len, data, data_len, new int[1] { 0 }, cMin, cMax, null, null, null, 0))
            {
                return Utils.GetFitCoreError();
            }

            double[] result2 = null;
            if (bUncertainty)
            {
                result2 = new double[rc_len];
                // Runs only when uncertainty was requested, using mode 1 and its own array so
                // result1 is not overwritten.
                if (1 != LantarioLogUniformFitP_Core(result2, rc_len, data, data_len, new int[1] { 1 }, cMin, cMax, null, null, null, 0))
                {
                    return Utils.GetFitCoreError();
                }
            }
            // With uncertainty off, result2 is null and only the point estimates are wrapped.
            return Utils.ReturnDistributionFitObject(strAddress, "LantarioLogUniform", result1, result2, rc_len, data, data_len);
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture) { return functionName; }
    }
}
