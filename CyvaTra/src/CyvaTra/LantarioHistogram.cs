/*
 * Provides the LantarioHistogram custom function for the DevExpress Spreadsheet engine and
 * computes values in native code. Evaluate coerces min and max, and turns the third argument into
 * a double array with its length via CDigitsArray.InitArray. It then handles the optional U and
 * the extended parameters the same way as the other Lantario functions. The output cell count
 * selects a scalar or array native call. A zero return reads its error text from a static buffer
 * that all calls share.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra {
    // ref:   https://documentation.devexpress.com/OfficeFileAPI/CS124223/Spreadsheet-Document-API/Worksheets/Calculation-Properties/Custom-Functions
    public class LantarioHistogram : ICustomFunction {
        /// <summary>
        /// Takes the values f together with f_count and writes one result into rc. It returns 0 on
        /// failure and leaves text in error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHistogram_Core(out Double rc, Double min, Double max, Double[] f, Int32 f_count,
                          ref Double U, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, Int32 idTwister = -1, [Out] Byte[] error_bufer = null);

        /// <summary>
        /// Array form: it fills rc_len values into rc, which Evaluate allocates with res_count
        /// entries.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHistogramArray_Core([Out] Double[] rc, Int32 rc_len, Double min, Double max, Double[] f, Int32 f_count,
                          ref Double U, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, Int32 idTwister = -1, [Out] Byte[] error_bufer = null);

        /// <summary>
        /// Static and shared across all instances and calls; it carries native error text to
        /// Utils.ReturnErrorStr.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName;
        /// <summary>
        /// Three required arguments, min, max and the array, so U is parameters[3] and any extended
        /// arguments start after it.
        /// </summary>
        public static Int32 BaseParametersCount = 3;

        public LantarioHistogram() {
            this.functionName = "LantarioHistogram";

            // Eight slots: two required doubles, one required array, then five optional doubles.
            // The third slot is declared ParameterType.Array so a whole range can be passed.
            ParameterInfo[] arParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Double,ParameterAttributes.None) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double,ParameterAttributes.None) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array,ParameterAttributes.None) {  ConvertEmptyValueToZero = false },

                new ParameterInfo(ParameterType.Double,ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double,ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double,ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double,ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double,ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }
            };
            this.functionParameters = arParameters;
        }

        readonly ParameterInfo[] functionParameters;
        public string Name {
            get { return this.functionName; }
        }
        ParameterInfo[] IFunction.Parameters {
            get { return this.functionParameters; }
        }
        ParameterType IFunction.ReturnType {
            get { return ParameterType.Double; }
        }
        /// <summary>
        /// Being volatile, the function is recalculated on every recalculation pass.
        /// </summary>
        bool IFunction.Volatile { // custom functions are non-volatile by default. 
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            CDistrExtendedParams FPardistrib = null;

            Double min = 0;
            // Each required argument is validated in order, and the first failure returns a text
            // error naming it.
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: min is not valid";

            Double max = 0;
            if (!Utils.coerce_to_double(parameters[1], ref max))
                return "Error: max is not valid";

            Int32 f_count;
            Double[] f;
            // InitArray yields both the values and their count, and both go to the native call. If
            // it fails, Evaluate returns before U or the extended parameters are read.
            if (!CDigitsArray.InitArray(parameters[2], out f, out f_count, false)) {
                // The doubled braces in this interpolated string produce the literal text "Error:
                // {f} must be a valid array".
                return $"Error: {{f}} must be a valid array";
            }

            // With BaseParametersCount = 3, an omitted or blank fourth argument leaves U at -1.0.
            Double U = -1.0;
            if (parameters.Count >= BaseParametersCount + 1) {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // A fifth or later argument (Count > 4) builds CDistrExtendedParams from index 3
                // onward. If its bounds check fails, its Error is returned.
                if (parameters.Count > BaseParametersCount + 1) {
                    FPardistrib = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!FPardistrib.ReflectDistribBounds()) return FPardistrib.Error;

                    // A fixed twister together with a static value short-circuits to
                    // GetStaticValue, with no native call.
                    if (FPardistrib.IsAllowedFixedTwister())
                        if (FPardistrib.IsStaticValue())
                            return FPardistrib.GetStaticValue();
                }
            }

            Int32 rows = 1, cols = 1;
            // res_count of 1 takes the scalar path; any other count allocates an rc array of that
            // size.
            Int32 res_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            Byte ret_val = 0;

            if (res_count == 1) {
                Double rc;
                if (FPardistrib == null) {
                    ret_val = LantarioHistogram_Core(out rc, min, max, f, f_count, ref U, null, null, null, null, -1, error_buffer);
                } else {
                    // The shift array is included only when UseShiftValue is set. idTwister is
                    // fixed at -1.
                    ret_val = LantarioHistogram_Core(out rc, min, max, f, f_count, ref U, FPardistrib.pBoundsMode, FPardistrib.pMin, FPardistrib.pMax, FPardistrib.UseShiftValue ? FPardistrib.pShift : null, -1, error_buffer);
                    FPardistrib = null;
                }

                // The native side returns 0 to report failure, and the message is decoded from
                // error_buffer.
                if (ret_val == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                    // Double.MaxValue maps to INFINITE_POSITIVE and Double.MinValue to
                    // INFINITE_NEGATIVE. Any remaining infinity maps to INFINITE_ALL, and finite
                    // values pass through unchanged.
                    if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                    else if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    else return rc;
                }

            } else {
                Double[] rc = new Double[res_count];

                if (FPardistrib == null)
                    ret_val = LantarioHistogramArray_Core(rc, res_count, min, max, f, f_count, ref U, null, null, null, null, -1, error_buffer);
                else {
                    ret_val = LantarioHistogramArray_Core(rc, res_count, min, max, f, f_count, ref U, FPardistrib.pBoundsMode, FPardistrib.pMin, FPardistrib.pMax, FPardistrib.UseShiftValue ? FPardistrib.pShift : null, -1, error_buffer);
                    FPardistrib = null;
                }

                if (ret_val == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                    // Filled with the second index fastest. For rows=2 and cols=2, rc[0], rc[1] go to
                    // [0,0], [0,1] and rc[2], rc[3] to [1,0], [1,1].
                    CellValue[,] crRes = new CellValue[rows, cols];
                    // u indexes rc linearly and advances once per cell. Each value is wrapped by
                    // Utils.return_distrib_value before it is stored.
                    Int32 u = 0;
                    for (Int32 row = 0; row < rows; row++) {
                        for (Int32 col = 0; col < cols; col++) crRes[row, col] = Utils.return_distrib_value(rc[u++]);
                    }
                    return crRes;
                }
            }
        }

        /// <summary>
        /// The culture argument is ignored, so every locale sees the same name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture) {
            return this.functionName;
        }
    }

}
