/*
 * Spreadsheet function that fits three parameters to a data range through a native routine and
 * returns a fit object to one cell. Evaluate checks the output cell, the data and the optional
 * uncertainty flag in that order, and returns an error string at the first failure. It then runs
 * the fit with the flag at 0 and, if the flag is true, again at 1 into a second array, before
 * Utils.ReturnDistributionFitObject builds the result.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Linq;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits a LantarioPERT distribution to sample data and returns a fit
    /// object into a single cell, optionally with an uncertainty fit.
    /// </summary>
    public class LantarioPERTFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Writes the fitted values into rc, sized by rc_len, and returns 1 on success; Evaluate
        /// passes only the first seven arguments, so Shift, UseStartValues, StartVal and the
        /// caching byte keep their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTFitP_Core([In] double[] rc, int rc_len, [In] double[] data, int data_len, [In] int[] uncertainty, [In, MarshalAs(UnmanagedType.R8)] double cMin = 1E+100, [In, MarshalAs(UnmanagedType.R8)] double cMax = 1E+100, [In] double[] Shift = null, [In] byte[] UseStartValues = null, [In] double[] StartVal = null, [In] byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTFitObject_Core(out double rc, [In] double[] x, [In] int x_count, [In] double mu, [In] double sigma, [In] int[] pCumulative = null, [In] int[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, [In] byte[] error_bufer = null);

        private string functionName = "LantarioPERTFitObject";

        /// <summary>
        /// Static, so all instances share it; it sets both the minimum sample size and the length
        /// of each result array.
        /// </summary>
        public static int rc_len = 3;

        public LantarioPERTFitObject()
        {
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
            // A call entered over a multi-cell range is rejected before any data is read.
            int output_count = Utils.GetOutputCellsCount(out output_cell_name, out outputRows, out outputCols, ref context);
            if (output_count != 1) return "Error: Please select 1 cell";

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len)) // Generates an array from the Excel range/array
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Resetting the public static here keeps the size check and both arrays at three
            // entries, whatever value was last stored in the field.
            rc_len = 3;
            // For example, a range of two values fails here, while three or more go on to the fit.
            if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";


            double cMin, cMax; // Can't use optimal truncation as is intested in values less/abov 1E10, 1E12
            Utils.CheckTruncData(out cMin, out cMax);

            bool uncertainty_mode = false;
            // With no second argument the fit runs without uncertainty; a value GetDefaultArgBool
            // can't read as boolean ends evaluation with an error string.
            if (parameters.Count > 1)
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_mode))
                    return "Error: Uncertainty must boolean";

            double[] result = new double[rc_len];
            if (1 != LantarioPERTFitP_Core(result, rc_len, data, data_len, new int[]{ 0 }, cMin, cMax)) // uncertainty is set to false!
                return Utils.GetFitCoreError();

            // Stays null for a plain fit and is passed on as null.
            double[] uResult = null;
            if (uncertainty_mode)
            {
                uResult = new double[rc_len];
                if (1 != LantarioPERTFitP_Core(uResult, rc_len, data, data_len, new int[] { 1 }, cMin, cMax))
                    return Utils.GetFitCoreError();
            }

            return Utils.ReturnDistributionFitObject(output_cell_name, "LantarioPERT", result, uResult, rc_len, data, data_len);

        } // Evaluate(IList<ParameterValue> parameters, EvaluationContext context)

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }

}
