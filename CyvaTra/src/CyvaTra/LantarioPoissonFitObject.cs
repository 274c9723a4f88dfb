/*
 * Spreadsheet function that fits a one-parameter distribution to a data range through a native
 * routine and returns a fit object into a single cell. Evaluate rejects anything but one output
 * cell, an unreadable range or too few values, and then reads an optional uncertainty flag. It
 * calls the native fit with the flag at 0 and, when asked, again at 1, before
 * Utils.ReturnDistributionFitObject assembles the result.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Linq;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits a LantarioPoisson distribution to a data range and returns a
    /// fit object into one cell, optionally with an uncertainty fit.
    /// </summary>
    public class LantarioPoissonFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns 1 on success and fills rc with rc_len values; only the first seven arguments are
        /// passed here, so the remaining optional ones keep their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonFitP_Core([In] double[] rc, int rc_len, [In] double[] data, int data_len, [In] int[] uncertainty, [In, MarshalAs(UnmanagedType.R8)] double cMin = 1E+100, [In, MarshalAs(UnmanagedType.R8)] double cMax = 1E+100, [In] double[] Shift = null, [In] byte[] UseStartValues = null, [In] double[] StartVal = null, [In] byte bCahingFunction = 0);

        private string functionName = "LantarioPoissonFitObject";

        /// <summary>
        /// Public and static, so any assignment elsewhere changes the minimum data size and result
        /// length used by every instance.
        /// </summary>
        public static int rc_len = 1;

        public LantarioPoissonFitObject()
        {
            // The data must be a reference; ConvertEmptyValueToZero = false keeps empty cells from
            // being read as zeros.
            functionParameters = new ParameterInfo[]{
new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }};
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
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// Volatile, so the fit is recomputed on every recalculation rather than only when its
        /// inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string output_cell_name = "";
            int outputRows = 0;
            int outputCols = 0;
            int output_count = Utils.GetOutputCellsCount(out output_cell_name, out outputRows, out outputCols, ref context);
            if (output_count != 1) return "Error: Please select 1 cell";

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len)) // Generates an array from the Excel range/array
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            // With rc_len at 1 a single value is enough, and an empty range is rejected.
            if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax; // Can't use optimal truncation as is intested in values less/abov 1E10, 1E12
            Utils.CheckTruncData(out cMin, out cMax);

            bool uncertainty_mode = false;
            if (parameters.Count > 1)
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_mode))
                    return "Error: Uncertainty must boolean";

            double[] result = new double[rc_len];
            // Any return other than 1 is a failure, reported through Utils.GetFitCoreError rather
            // than the native byte.
            if (1 != LantarioPoissonFitP_Core(result, rc_len, data, data_len, new int[] { 0 }, cMin, cMax)) // uncertainty is set to false!
                return Utils.GetFitCoreError();

            double[] uResult = null;
            if (uncertainty_mode)
            {
                uResult = new double[rc_len];
                // The same data and bounds are fitted with the flag at 1; failing here discards
                // the plain result as well.
                if (1 != LantarioPoissonFitP_Core(uResult, rc_len, data, data_len, new int[] { 1 }, cMin, cMax))
                    return Utils.GetFitCoreError();
            }

            return Utils.ReturnDistributionFitObject(output_cell_name, "LantarioPoisson", result, uResult, rc_len, data, data_len);

        } // Evaluate(IList<ParameterValue> parameters, EvaluationContext context)

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }

}
