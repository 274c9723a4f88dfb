/*
 * Provides the LantarioZTNegBin spreadsheet function, which takes s and p plus an optional U and
 * extended arguments and returns values from a native core. Evaluate coerces s and p, reads U when
 * it is supplied, and builds a CDistrExtendedParams when more arguments follow; that object may
 * reject the arguments or return a static value early. A single selected cell calls the scalar
 * core and maps extreme doubles to infinity markers. A range calls the array core and lays its
 * results out row by row.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
namespace CyvaTra {
    public class LantarioZTNegBin : ICustomFunction {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Scalar native entry point. It writes one value to rc, takes U by reference, and returns
        /// 0 on failure with the message in error_bufer. Evaluate passes the null arrays and
        /// idTwister -1 when no extended arguments exist.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTNegBin_Core(out double rc, double s, double p, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array form of the core. It fills rc_len values into rc, with the same arguments and
        /// failure convention as the scalar entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTNegBinArray_Core([In, Out] double[] rc, int rc_len, double s, double p, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        string functionName = "LantarioZTNegBin";

        /// <summary>
        /// Static, so every instance and call of this class shares one buffer. Evaluate passes it
        /// to both cores and hands it to Utils.ReturnErrorStr when a core returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of required arguments, s and p. Index 2 is therefore the U argument, and extended
        /// arguments begin after it.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioZTNegBin() {
            // Define the function's parameter list.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // s
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // p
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
            // Reporting true makes the spreadsheet re-evaluate this function on every
            // recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            CDistrExtendedParams pExtParam = null;

            double s = 0;
            if (!Utils.coerce_to_double(parameters[0], ref s))return "Error: s is not valid";
            double p = 0;
            if (!Utils.coerce_to_double(parameters[1], ref p))return "Error: p is not valid";

            // -1 reaches the core when the third argument is absent or empty; only a supplied
            // value replaces it.
            double U = -1;

            // With exactly 3 arguments only U is read; 4 or more also trigger the
            // extended-parameter parsing below.
            if (parameters.Count >= BaseParametersCount + 1) {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1) {
                    // Gets the whole list and BaseParametersCount so it can find the arguments
                    // that follow s and p.
                    pExtParam = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pExtParam.ReflectDistribBounds()) return pExtParam.Error;
                    // When both checks pass, the static value is returned at once and neither
                    // native core is called.
                    if (pExtParam.IsAllowedFixedTwister())
                        if (pExtParam.IsStaticValue()) return pExtParam.GetStaticValue();
                }
            }

            #region Run Core
            int rows = 1;
            int columns = 1;
            // Returns the selected cell count plus its rows and columns. For a 3x2 range rc_len is
            // 6, so the array branch runs.
            int rc_len = Utils.GetOutputCellsCount(out rows, out columns, ref context);
            byte ret = 0;
            if (rc_len == 1) {
                double rc = 0;
                if (pExtParam == null) {
                    ret = LantarioZTNegBin_Core(out rc, s, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else {
                    // The shift array is passed only when UseShiftValue is set; otherwise the core
                    // gets null, as in the plain call.
                    ret = LantarioZTNegBin_Core(out rc, s, p, ref U, pExtParam.pBoundsMode, pExtParam.pMin, pExtParam.pMax, pExtParam.UseShiftValue ? pExtParam.pShift : null, -1, error_buffer);
                    pExtParam = null;
                }

                if (ret == 0) {
                    // A zero return means failure; the message text is taken from the shared
                    // buffer the core just wrote.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // double.MaxValue and double.MinValue from the core become Utils infinity markers,
                // and any true infinity becomes INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;
            }
            else {//Array
                double[] rc_array = new double[rc_len];

                if (pExtParam == null) {
                    ret = LantarioZTNegBinArray_Core(rc_array, rc_len, s, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else {
                    // Same argument rule as the scalar call, with the output array and its length
                    // added in front.
                    ret = LantarioZTNegBinArray_Core(rc_array, rc_len, s, p, ref U, pExtParam.pBoundsMode, pExtParam.pMin, pExtParam.pMax,
                        pExtParam.UseShiftValue ? pExtParam.pShift : null, -1, error_buffer);
                    pExtParam = null;
                }

                if (ret == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // rc_array is copied row-major: for 2 rows and 3 columns, elements 0-2 fill row 0
                // and 3-5 fill row 1, each converted by Utils.return_distrib_value.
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
