/*
 * Fits the LantarioBernoulli model to a one-dimensional data array with a native core and returns
 * a fit object to a single cell. Evaluate first checks that exactly one output cell is selected.
 * It then converts the first argument to a double array, reads truncation limits from
 * Utils.CheckTruncData and reads the optional uncertainty flag. It calls the native fit once for
 * point estimates and, when the flag is set, a second time for a matching array;
 * Utils.ReturnDistributionFitObject receives both.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Globalization;
namespace CyvaTra {
    public class LantarioBernoulliFitObject : ICustomFunction {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Native fit entry point. A return of 1 means success, and it writes rc_len results into
        /// rc. The single element of uncertainty is 0 for point estimates and 1 for the second
        /// array that Evaluate requests.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBernoulliFitP_Core([In, Out] double[] rc, int rc_len, [In] double[] data, int data_len, [In] int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, [In] double[] Shift = null, [In] byte[] UseStartValues = null, [In] double[] StartVal = null, byte bCahingFunction = 0);

        string functionName = "LantarioBernoulliFitObject";

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Count of estimated parameters. It sizes both result arrays and is also the smallest data
        /// length accepted.
        /// </summary>
        public static int rc_len = 1;
        public LantarioBernoulliFitObject() {
            // Define the function's parameter list.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // data
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },   // Uncertainty switch
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },   // Min
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } }; // Max

        }

        #region ICustomFunction Members
        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <value>The name of the function.</value>
        public string Name {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile {
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            string strRef;
            int rows = 0;
            int columns = 0;
            int cellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);
            // Fit results go to exactly one cell; selecting a range of, say, 2 cells returns this
            // message instead.
            if(cellsCount != 1)return "Error: Please select 1 cell";
            double[] data = null;
            int data_len = 0;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len)) {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // With rc_len of 1, a data array of length 0 is rejected here, before any native call.
            if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // cMin and cMax come from Utils and go unchanged to both native calls.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1) {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];
            // new int[1] is zero-initialised, so this call runs with uncertainty 0 and fills rc
            // with the point estimates.
            if (1 != LantarioBernoulliFitP_Core(rc, rc_len, data, data_len, new int[1], cMin, cMax, null, null, null, 0)) {
                return Utils.GetFitCoreError();
            }

            double[] SD = null;
            if (bUncertainty) {
                SD = new double[rc_len];
                // Runs only when the flag was read as true. The same inputs with uncertainty 1
                // fill SD; without the flag SD stays null.
                if (1 != LantarioBernoulliFitP_Core(SD, rc_len, data, data_len, new int[] { 1 }, cMin, cMax, null, null, null, 0)) {
                    return Utils.GetFitCoreError();
                }
            }

            return Utils.ReturnDistributionFitObject(strRef, "LantarioBernoulli", rc, SD, rc_len, data, data_len);

        }

        string IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        #endregion
    }
}
