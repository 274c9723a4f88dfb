/*
 * Exposes a custom spreadsheet function named LantarioGTU to the DevExpress Spreadsheet engine and
 * computes its result through two native entry points. Evaluate checks six required numeric
 * arguments, reads an optional U, and passes any further arguments to CDistrExtendedParams, which
 * can end the call early with an error or a static value. It then asks Utils how many output cells
 * the formula covers. One cell uses the scalar entry point; a larger range uses the array entry
 * point and lays the results out row by row. Both entry points signal failure by returning 0 and
 * writing text into a static error buffer that every call shares.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra {
    // ref:   https://documentation.devexpress.com/OfficeFileAPI/CS124223/Spreadsheet-Document-API/Worksheets/Calculation-Properties/Custom-Functions
    public class LantarioGTU : ICustomFunction {
        /// <summary>
        /// Scalar entry point: it writes one value into rc and returns nonzero on success, or 0 on
        /// failure with the message in error_bufer. The bound and shift arrays are null when no
        /// extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGTU_Core(out Double rc, Double min, Double leftmode, Double rightmode, Double max,
                          Double m, Double n, ref Double U, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, Int32 idTwister = -1, [Out] Byte[] error_bufer = null);

        /// <summary>
        /// Array counterpart: it fills rc_len values into the rc array that the caller allocates,
        /// which Evaluate sizes to the output cell count.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGTUArray_Core([Out] Double[] rc, Int32 rc_len, Double min, Double leftmode, Double rightmode, Double max,
                          Double m, Double n, ref Double U, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, Int32 idTwister = -1, [Out] Byte[] error_bufer = null);

        /// <summary>
        /// Static, so all instances and all calls share one buffer; after a failed native call,
        /// Utils.ReturnErrorStr reads the message from it.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName;
        /// <summary>
        /// This is both the count of required arguments and the index of the optional U argument.
        /// Everything after U goes to CDistrExtendedParams, so the value must match the six
        /// non-optional entries built in the constructor.
        /// </summary>
        public static Int32 BaseParametersCount = 6;

        public LantarioGTU() {
            this.functionName = "LantarioGTU";

            // Eleven slots: six required doubles (min, leftmode, rightmode, max, m, n), then five
            // optional ones. ConvertEmptyValueToZero = false stops the engine from turning blank
            // cells into 0 before coerce_to_double and param_is_missing see them.
            ParameterInfo[] arParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Double,ParameterAttributes.None) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double,ParameterAttributes.None) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double,ParameterAttributes.None) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double,ParameterAttributes.None) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double,ParameterAttributes.None) {  ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double,ParameterAttributes.None) {  ConvertEmptyValueToZero = false },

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
        /// Returning true makes the engine recalculate this function on every recalculation, not
        /// only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { // custom functions are non-volatile by default. 
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            CDistrExtendedParams FPardistrib = null;

            // Required arguments are checked in order, and the first one that fails coercion ends
            // the call with a text error that names it. For example, if only the fourth fails, the
            // cell shows "Error: max is not valid".
            Double min = 0;
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: min is not valid";

            Double leftmode = 0;
            if (!Utils.coerce_to_double(parameters[1], ref leftmode))
                return "Error: leftmode is not valid";

            Double rightmode = 0;
            if (!Utils.coerce_to_double(parameters[2], ref rightmode))
                return "Error: rightmode is not valid";

            Double max = 0;
            if (!Utils.coerce_to_double(parameters[3], ref max))
                return "Error: max is not valid";

            Double m = 0;
            if (!Utils.coerce_to_double(parameters[4], ref m))
                return "Error: m is not valid";

            Double n = 0;
            if (!Utils.coerce_to_double(parameters[5], ref n))
                return "Error: n is not valid";


            // -1.0 reaches the native call when U is omitted or blank. With BaseParametersCount =
            // 6, U is parameters[6], the seventh argument.
            Double U = -1.0;
            if (parameters.Count >= BaseParametersCount + 1) {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Only an eighth or later argument (Count > 7) creates CDistrExtendedParams, which
                // reads from index BaseParametersCount onward. With exactly seven arguments, only
                // U is read and the bound arrays stay null.
                if (parameters.Count > BaseParametersCount + 1) {
                    FPardistrib = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!FPardistrib.ReflectDistribBounds()) return FPardistrib.Error;

                    // When both checks pass, the helper's static value is returned directly and
                    // the native library is never called.
                    if (FPardistrib.IsAllowedFixedTwister())
                        if (FPardistrib.IsStaticValue())
                            return FPardistrib.GetStaticValue();
                }
            }

            Int32 rows = 1, cols = 1;
            // rows and cols describe the range the formula fills. res_count chooses the scalar
            // path (1) or the array path (anything else).
            Int32 res_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            Byte ret_val = 0;

            if (res_count == 1) {
                Double rc;
                if (FPardistrib == null) {
                    ret_val = LantarioGTU_Core(out rc, min, leftmode, rightmode, max, m, n, ref U, null, null, null, null, -1, error_buffer);
                } else {
                    // The shift array is passed only when UseShiftValue is set; idTwister is
                    // always -1 here.
                    ret_val = LantarioGTU_Core(out rc, min, leftmode, rightmode, max, m, n, ref U, FPardistrib.pBoundsMode, FPardistrib.pMin, FPardistrib.pMax, FPardistrib.UseShiftValue ? FPardistrib.pShift : null, -1, error_buffer);
                    FPardistrib = null;
                }

                // A return of 0 means failure. The text comes from the shared error_buffer, and rc
                // is not used.
                if (ret_val == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                    // Extreme results become Utils markers: Double.MaxValue maps to
                    // INFINITE_POSITIVE, Double.MinValue to INFINITE_NEGATIVE, and any other value
                    // that is_infinity accepts to INFINITE_ALL. Every other value returns as a
                    // plain number.
                    if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                    else if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    else return rc;
                }

            } else {
                // Allocated here with res_count entries, because the native side only writes into
                // it.
                Double[] rc = new Double[res_count];

                if (FPardistrib == null)
                    ret_val = LantarioGTUArray_Core(rc, res_count, min, leftmode, rightmode, max, m, n, ref U, null, null, null, null, -1, error_buffer);
                else {
                    ret_val = LantarioGTUArray_Core(rc, res_count, min, leftmode, rightmode, max, m, n, ref U, FPardistrib.pBoundsMode, FPardistrib.pMin, FPardistrib.pMax, FPardistrib.UseShiftValue ? FPardistrib.pShift : null, -1, error_buffer);
                    FPardistrib = null;
                }

                if (ret_val == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                    // The first index runs over rows and the second over cols. rc is consumed in that
                    // order: for rows=2 and cols=3, rc[0..2] fill row 0 and rc[3..5] fill row 1.
                    CellValue[,] crRes = new CellValue[rows, cols];
                    // u advances once per cell, so rows*cols entries of rc are read. Each goes
                    // through Utils.return_distrib_value rather than the scalar branch's infinity
                    // checks.
                    Int32 u = 0;
                    for (Int32 row = 0; row < rows; row++) {
                        for (Int32 col = 0; col < cols; col++) crRes[row, col] = Utils.return_distrib_value(rc[u++]);
                    }
                    return crRes;
                }
            }
        }

        /// <summary>
        /// Returns the same name whatever the culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture) {
            return this.functionName;
        }
    }

}
