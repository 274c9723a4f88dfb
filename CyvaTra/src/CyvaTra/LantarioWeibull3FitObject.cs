/*
 * Registers a volatile spreadsheet function that fits a three-parameter LantarioWeibull3
 * distribution to a data range through a native core library. Evaluate rejects calls that do not
 * target exactly one cell and flattens the data argument. It refuses data with fewer values than
 * rc_len. A first native call produces the main estimates, and if the optional second argument is
 * true, a second call with the uncertainty flag produces a separate set.
 * Utils.ReturnDistributionFitObject then combines the estimates, the data and the output address
 * into the cell's value.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioWeibull3FitObject : ICustomFunction
    {
        /// <summary>
        /// Fills rc with rc_len estimates and returns 1 on success. Evaluate treats any other byte
        /// as failure and returns GetFitCoreError.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibull3FitP_Core(double[] rc, int rc_len,
                                                double[] data, int data_len,
                                                int[] uncertainty,
                                                double cMin = 1e+100, double cMax = 1e+100,
                                                double[] Shift = null,
                                                byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);


        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// This field is public and static, so one value is shared by every instance. Evaluate
        /// reads it for the length check and to size both result arrays.
        /// </summary>
        public static int rc_len = 3;
        private string functionName = "LantarioWeibull3FitObject";
        private readonly ParameterInfo[] functionParameters;

        public LantarioWeibull3FitObject()
        {
            // Only the first, matrix parameter is required. Blank cells stay blank instead of
            // being converted to zero.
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
        /// The fit is recomputed on every spreadsheet recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string output_address;
            int row_count = 0;
            int column_count = 0;
            // Also yields the output cell address, which is passed to ReturnDistributionFitObject
            // at the end.
            int output_count = Utils.GetOutputCellsCount(out output_address, out row_count, out column_count, ref context);

            // A formula spanning more than one cell gets this text instead of a fit.
            if (output_count != 1)
                return "Error: Please select 1 cell";

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // Example: with rc_len 3, two values stop here and three values are fitted.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double max_val, min_val;

            Utils.CheckTruncData(out max_val, out min_val);

            bool uncertainty = false;
            // With no second argument, uncertainty keeps its default of false. An argument that
            // cannot be read as a boolean returns error text.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double[] rc_main = new double[rc_len];
            // Main fit with uncertainty flag 0. The trailing nulls and 0 leave shift, start values
            // and caching unset.
            if (1 != LantarioWeibull3FitP_Core(rc_main, rc_len, data, data_len, new int[] { 0 }, max_val, min_val, null, null, null, 0))
            {
                return Utils.GetFitCoreError();
            }

            double[] rc_u = null;
            // rc_u stays null unless uncertainty was requested. A failure in this second fit
            // discards the main estimates too, because the method returns the core error.
            if (uncertainty)
            {
                rc_u = new double[rc_len];
                if (1 != LantarioWeibull3FitP_Core(rc_u, rc_len, data, data_len, new int[] { 1 }, max_val, min_val, null, null, null, 0))
                {
                    return Utils.GetFitCoreError();
                }
            }

            // The helper receives the distribution name, so it knows which three estimates rc_main
            // holds.
            return Utils.ReturnDistributionFitObject(output_address, "LantarioWeibull3", rc_main, rc_u, rc_len, data, data_len);
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

    }
}
