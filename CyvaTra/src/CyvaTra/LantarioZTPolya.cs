/*
 * Provides the LantarioZTPolya spreadsheet function, which turns alpha and beta, an optional U and
 * optional extended arguments into values computed by a native core. Evaluate coerces alpha and
 * beta, reads U when supplied, and builds a CDistrExtendedParams when more arguments exist; that
 * object can reject them or return a static value before any core call. One selected cell calls
 * the scalar core and converts extreme doubles to infinity markers. A larger selection calls the
 * array core and fills a cell grid row by row.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
namespace CyvaTra {
    public class LantarioZTPolya : ICustomFunction {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Scalar native entry point. It writes one value to rc, takes U by reference, and returns
        /// 0 on failure with the message in error_bufer. Evaluate passes null arrays and idTwister
        /// -1 when no extended arguments are present.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTPolya_Core(out double rc, double alpha, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array variant of the core. It fills rc_len values into rc, with the same failure
        /// convention as the scalar entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTPolyaArray_Core([In, Out] double[] rc, int rc_len, double alpha, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        string functionName = "LantarioZTPolya";

        /// <summary>
        /// Static, so one buffer is shared by all instances of this class. Both cores write
        /// messages into it, and Utils.ReturnErrorStr reads it on a zero return.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two required arguments, alpha and beta. U therefore sits at index 2 and extended
        /// arguments follow it.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioZTPolya() {
            // Define the function's parameter list.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // alpha
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // beta
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },   // Uncertainty switch
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },   // BoundsMode
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },   // Min
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },   // Max
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } }; // Shift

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
            // Returning true causes the spreadsheet to recompute this function on every
            // recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            CDistrExtendedParams pExtParam = null;

            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha))return "Error: alpha is not valid"; 
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))return "Error: beta is not valid"; 

            // -1 is passed to the core unless the third argument is present and not empty.
            double U = -1;

            // Exactly 3 arguments read only U; 4 or more also parse the extended parameters.
            if (parameters.Count >= BaseParametersCount + 1) {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1) {
                    // Takes the full list and BaseParametersCount so it can find the arguments
                    // that follow alpha and beta.
                    pExtParam = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pExtParam.ReflectDistribBounds()) return pExtParam.Error;
                    // When a fixed twister is allowed and a static value exists, that value is
                    // returned and neither core runs.
                    if (pExtParam.IsAllowedFixedTwister())
                        if (pExtParam.IsStaticValue()) return pExtParam.GetStaticValue();
                }
            }

            #region Run Core
            int rows = 1;
            int columns = 1;
            // Gives the selected cell count and shape; for a 1x4 selection rc_len is 4 and the
            // array branch runs.
            int rc_len = Utils.GetOutputCellsCount(out rows, out columns, ref context);
            byte ret = 0;
            if (rc_len == 1) {
                double rc = 0;
                if (pExtParam == null) {
                    ret = LantarioZTPolya_Core(out rc, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else {
                    // The shift array is passed only when UseShiftValue is set; otherwise the core
                    // receives null.
                    ret = LantarioZTPolya_Core(out rc, alpha, beta, ref U, pExtParam.pBoundsMode, pExtParam.pMin, pExtParam.pMax, pExtParam.UseShiftValue ? pExtParam.pShift : null, -1, error_buffer);
                    pExtParam = null;
                }

                if (ret == 0) {
                    // A zero return is failure, and the message is read from the shared buffer.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // The core's extreme doubles become Utils infinity markers, and other infinite
                // results become INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;
            }
            else {//Array
                double[] rc_array = new double[rc_len];

                if (pExtParam == null) {
                    ret = LantarioZTPolyaArray_Core(rc_array, rc_len, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else {
                    // Same extended arguments as the scalar call, plus the output array and its
                    // length.
                    ret = LantarioZTPolyaArray_Core(rc_array, rc_len, alpha, beta, ref U, pExtParam.pBoundsMode, pExtParam.pMin, pExtParam.pMax,
                        pExtParam.UseShiftValue ? pExtParam.pShift : null, -1, error_buffer);
                    pExtParam = null;
                }

                if (ret == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Filled row-major from rc_array: for 2 rows and 2 columns, elements 0-1 go to row
                // 0 and 2-3 to row 1, each converted by Utils.return_distrib_value.
                CellValue[,] output = new CellValue[rows, columns];

                int ptr = 0;

                // Put data in rows.
                for (int r = 0; r < rows; r++) {
                    for (int c = 0; c < columns; c++)
                        output[r, c] = Utils.return_distrib_value(rc_array[ptr++]);
                }
                return output;
            }
            #endregion
        }

        string IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        #endregion
    }
}
