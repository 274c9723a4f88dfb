/*
 * Provides the LantarioZTPoisson spreadsheet function: a native core turns lambda, an optional U
 * and optional extended arguments into one value or a block of values. Evaluate coerces lambda,
 * reads U when supplied, and builds a CDistrExtendedParams for any later arguments; that object
 * can reject them or return a static value. The number of selected output cells then picks the
 * scalar core or the array core, and array results are placed row by row into a cell grid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
namespace CyvaTra {
    public class LantarioZTPoisson : ICustomFunction {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Scalar native entry point. It writes one value to rc, takes U by reference, and returns
        /// 0 on failure after writing a message to error_bufer. Evaluate passes null arrays and
        /// idTwister -1 when no extended arguments are given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTPoisson_Core(out double rc, double lambda, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array variant. It fills rc_len values into rc and follows the same failure convention as
        /// the scalar entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTPoissonArray_Core([In, Out] double[] rc, int rc_len, double lambda, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        string functionName = "LantarioZTPoisson";

        /// <summary>
        /// Shared static buffer for all instances of this class. Both cores write into it, and
        /// Utils.ReturnErrorStr reads it when a core returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Only lambda is required, so index 1 holds U and extended arguments start at index 2.
        /// </summary>
        public static int BaseParametersCount = 1;

        public LantarioZTPoisson() {
            // Define the function's parameter list.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // lambda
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
            // True makes the spreadsheet recompute this function on every recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            CDistrExtendedParams pExtParam = null;

            double lambda = 0;
            if (!Utils.coerce_to_double(parameters[0], ref lambda))return "Error: lambda is not valid"; 

            // Stays -1 when the second argument is absent or empty, and that value is what reaches
            // the core.
            double U = -1;

            // Two arguments read only U; three or more also parse the extended parameters.
            if (parameters.Count >= BaseParametersCount + 1) {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1) {
                    // Receives the whole list and BaseParametersCount so it can find the arguments
                    // that follow lambda.
                    pExtParam = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pExtParam.ReflectDistribBounds()) return pExtParam.Error;
                    // If a fixed twister is allowed and a static value exists, that value is
                    // returned and no core runs.
                    if (pExtParam.IsAllowedFixedTwister())
                        if (pExtParam.IsStaticValue()) return pExtParam.GetStaticValue();
                }
            }

            #region Run Core
            int rows = 1;
            int columns = 1;
            // Gives the count of selected cells and their shape; a single cell sets rc_len to 1
            // and takes the scalar branch.
            int rc_len = Utils.GetOutputCellsCount(out rows, out columns, ref context);
            byte ret = 0;
            if (rc_len == 1) {
                double rc = 0;
                if (pExtParam == null) {
                    ret = LantarioZTPoisson_Core(out rc, lambda, ref U, null, null, null, null, -1, error_buffer);
                }
                else {
                    // The shift array goes to the core only when UseShiftValue is set.
                    ret = LantarioZTPoisson_Core(out rc, lambda, ref U, pExtParam.pBoundsMode, pExtParam.pMin, pExtParam.pMax, pExtParam.UseShiftValue ? pExtParam.pShift : null, -1, error_buffer);
                    pExtParam = null;
                }

                if (ret == 0) {
                    // A zero return is failure; the message comes from the shared buffer.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Extreme doubles from the core become Utils infinity markers: MaxValue gives
                // INFINITE_POSITIVE, MinValue gives INFINITE_NEGATIVE, and other infinities give
                // INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;
            }
            else {//Array
                double[] rc_array = new double[rc_len];

                if (pExtParam == null) {
                    ret = LantarioZTPoissonArray_Core(rc_array, rc_len, lambda, ref U, null, null, null, null, -1, error_buffer);
                }
                else {
                    // Passes the same extended arrays as the scalar call, plus the output buffer
                    // and its length.
                    ret = LantarioZTPoissonArray_Core(rc_array, rc_len, lambda, ref U, pExtParam.pBoundsMode, pExtParam.pMin, pExtParam.pMax,
                        pExtParam.UseShiftValue ? pExtParam.pShift : null, -1, error_buffer);
                    pExtParam = null;
                }

                if (ret == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Values are copied row-major: with 3 rows and 2 columns, rc_array[0] and [1] fill
                // row 0, [2] and [3] row 1, and so on, each through Utils.return_distrib_value.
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
