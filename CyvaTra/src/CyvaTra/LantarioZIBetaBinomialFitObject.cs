/*
 * Exposes a volatile spreadsheet function that fits a four-parameter LantarioZIBetaBinomial
 * distribution to a data range via a native core library. Evaluate requires the formula to occupy
 * exactly one cell and flattens the data argument. It needs at least four values. The native fit
 * fills the main estimates with uncertainty flag 0 and, if the optional second argument is true,
 * fills a separate array with flag 1. Utils.ReturnDistributionFitObject then builds the cell's
 * value from the estimates, the data and the output address, while failures return error text.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioZIBetaBinomialFitObject : ICustomFunction
    {
        /// <summary>
        /// This signature carries an extra n argument between Shift and the start values. Evaluate
        /// does not supply it, so the native code receives its default of 1e+100.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaBinomialFitP_Core(double[] rc, int rc_len,
                                                   double[] data, int data_len,
                                                   int[] uncertainty,
                                                   double cMin = 1e+100, double cMax = 1e+100,
                                                   double[] Shift = null,
                                                   double n = 1e+100,
                                                   byte[] UseStartValues = null, double[] StartVal = null,
                                                   byte bCahingFunction = 0);


        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// This value is static and therefore shared across instances. Four estimates are expected
        /// back from each fit.
        /// </summary>
        public static int rc_len = 4;
        private string functionName = "LantarioZIBetaBinomialFitObject";
        private readonly ParameterInfo[] functionParameters;

        public LantarioZIBetaBinomialFitObject()
        {
            // The data matrix is required and the three numbers are optional. Blank cells are not
            // turned into zeros.
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Matrix, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                                        new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                        new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                        new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false } };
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
        /// Volatile, so the value is recomputed on each recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string output_address;
            int row_count = 0;
            int column_count = 0;
            // Besides the cell count, this yields the output address used in the final call.
            int output_count = Utils.GetOutputCellsCount(out output_address, out row_count, out column_count, ref context);

            // Anything other than a single target cell gets this message.
            if (output_count != 1)
                return "Error: Please select 1 cell";



            double[] data;
            int data_len;
            // Data that cannot be read as a one-dimensional numeric array ends the call with error
            // text.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // Example: with rc_len 4, three values stop here, while four values reach the native
            // fit.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double max_val, min_val;

            Utils.CheckTruncData(out max_val, out min_val);

            // Uncertainty defaults to false when the second argument is missing, and a value that
            // is not boolean returns error text.
            bool uncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double[] rc_main = new double[rc_len];
            // Only eight arguments are passed, so n, start values and caching take their declared
            // defaults.
            if (1 != LantarioZIBetaBinomialFitP_Core(rc_main, rc_len, data, data_len, new int[] { 0 }, max_val, min_val, null))
            {
                return Utils.GetFitCoreError();
            }

            double[] rc_u = null;
            // The second fit runs only on request and writes into its own array. Its failure
            // returns the core error even though the main fit succeeded.
            if (uncertainty)
            {
                rc_u = new double[rc_len];
                if (1 != LantarioZIBetaBinomialFitP_Core(rc_u, rc_len, data, data_len, new int[] { 1 }, max_val, min_val, null))
                {
                    return Utils.GetFitCoreError();
                }
            }

            // rc_u is null here whenever uncertainty was not requested.
            return Utils.ReturnDistributionFitObject(output_address, "LantarioZIBetaBinomial", rc_main, rc_u, rc_len, data, data_len);
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

    }
}
