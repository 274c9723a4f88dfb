/*
 * Provides a volatile spreadsheet function that fits a two-parameter LantarioUniform distribution
 * to a range of values by calling a native core library. Evaluate accepts only a single output
 * cell and flattens the data argument into a double array. It requires at least as many values as
 * there are parameters to estimate. It then runs the native fit once for the main estimates and,
 * when the optional second argument is true, a second time with the uncertainty flag set.
 * Utils.ReturnDistributionFitObject turns both result arrays into the cell's value, and any failed
 * step returns error text instead.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioUniformFitObject : ICustomFunction
    {
        /// <summary>
        /// Native fit entry point. It writes rc_len estimates into rc and returns a status byte,
        /// and Evaluate treats only 1 as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioUniformFitP_Core(double[] rc, int rc_len,
                                                   double[] data, int data_len,
                                                   int[] uncertainty,
                                                   double cMin = 1e+100, double cMax = 1e+100,
                                                   double[] Shift = null,
                                                   byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioUniformFitObject_Core(out double rc,
                                                   double[] x, int x_count,
                                                   double mu, double sigma,
                                                   int[] pCumulative = null,
                                                   int[] pBoundsMode = null,
                                                   double[] pMin = null, double[] pMax = null,
                                                   double[] pShiftValue = null,
                                                   byte[] error_bufer = null);


        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// This field is static, so every instance of the class shares one value. Evaluate sets it
        /// back to 2 before it is used for the length check and to size both result arrays.
        /// </summary>
        public static int rc_len = 2;
        private string functionName = "LantarioUniformFitObject";
        private readonly ParameterInfo[] functionParameters;

        public LantarioUniformFitObject()
        {
            // One required matrix holds the data, followed by three optional numbers.
            // ConvertEmptyValueToZero is off, so blank cells are not read as zeros. Evaluate reads
            // the matrix and the second argument.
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
        /// Marked volatile, so the spreadsheet reruns the fit on every recalculation, not only when
        /// the data range changes.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string output_address;
            int row_count = 0;
            int column_count = 0;
            // The output address found here is the one later handed to
            // ReturnDistributionFitObject, which ties the fit result to that cell.
            int output_count = Utils.GetOutputCellsCount(out output_address, out row_count, out column_count, ref context);

            if (output_count != 1)
                return "Error: Please select 1 cell";



            double[] data;
            int data_len;
            // Flattens the first argument into data. data_len is the number of values it produced,
            // and any argument it cannot convert ends the call with error text.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            rc_len = 2;

            // Example: with rc_len 2, a single value stops here, while two or more values go on to
            // the fit.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double max_val, min_val;

            // The two bounds reported here are passed unchanged to both native calls below.
            Utils.CheckTruncData(out max_val, out min_val);

            bool uncertainty = false;
            // The uncertainty argument is optional, so the count is checked first, and with only
            // the data given uncertainty stays false. A value GetDefaultArgBool cannot read as a
            // boolean returns error text.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double[] rc_main = new double[rc_len];
            // The first pass uses uncertainty flag 0 and fills rc_main with the main estimates.
            // The trailing null, null, null and 0 leave shift, start values and caching unset.
            if (1 != LantarioUniformFitP_Core(rc_main, rc_len, data, data_len, new int[] { 0 }, max_val, min_val, null, null, null, 0))
            {
                return Utils.GetFitCoreError();
            }

            double[] rc_u = null;
            // Only when requested is a second, separate array filled, using flag 1. Otherwise rc_u
            // stays null and is passed on as null. If this second fit fails, the main result is
            // dropped as well.
            if (uncertainty)
            {
                rc_u = new double[rc_len];
                if (1 != LantarioUniformFitP_Core(rc_u, rc_len, data, data_len, new int[] { 1 }, max_val, min_val, null, null, null, 0))
                {
                    return Utils.GetFitCoreError();
                }
            }

            // The distribution name, both estimate arrays and the source data all go to one helper
            // that builds the value placed in the output cell.
            return Utils.ReturnDistributionFitObject(output_address, "LantarioUniform", rc_main, rc_u, rc_len, data, data_len);
        }

        /// <summary>
        /// Returns the same name whatever culture is asked for.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

    }
}
