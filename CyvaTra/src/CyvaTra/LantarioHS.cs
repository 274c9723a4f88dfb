/*
 * Registers LantarioHS as a DevExpress custom spreadsheet function whose value comes from a native
 * library. Evaluate coerces mu and sigma, optionally reads U, and optionally builds
 * CDistrExtendedParams from the remaining arguments. That object may return an error or a static
 * value before any native work. The number of output cells then chooses between the scalar and the
 * array native call. Native failures surface as text read from a static buffer that every call
 * shares.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra {
    // ref:   https://documentation.devexpress.com/OfficeFileAPI/CS124223/Spreadsheet-Document-API/Worksheets/Calculation-Properties/Custom-Functions
    public class LantarioHS : ICustomFunction {
        /// <summary>
        /// Writes one value into rc. It returns 0 on failure, with text in error_bufer, and nonzero
        /// on success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHS_Core(out Double rc, Double mu, Double sigma, ref Double U, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, Int32 idTwister = -1, [Out] Byte[] error_bufer = null);

        /// <summary>
        /// Fills rc_len entries of the caller-sized rc array in one native call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHSArray_Core([Out] Double[] rc, Int32 rc_len, Double mu, Double sigma, ref Double U, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, Int32 idTwister = -1, [Out] Byte[] error_bufer = null);

        /// <summary>
        /// Shared by every instance and call, because it is static; it holds native error text
        /// until Utils.ReturnErrorStr reads it.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName;
        /// <summary>
        /// Two required arguments, so U sits at index 2 and extended arguments begin after it. This
        /// must match the constructor's two non-optional slots.
        /// </summary>
        public static Int32 BaseParametersCount = 2;

        public LantarioHS() {
            this.functionName = "LantarioHS";

            // Seven slots: mu and sigma are required, then five optional doubles. Blank cells are
            // not converted to zero.
            ParameterInfo[] arParameters = new ParameterInfo[] {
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
        /// true makes the engine recompute this cell on every recalculation.
        /// </summary>
        bool IFunction.Volatile { // custom functions are non-volatile by default. 
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            CDistrExtendedParams FPardistrib = null;

            Double mu = 0;
            // If a required argument fails coerce_to_double, the call returns at once with an
            // error naming that argument, and later arguments are not examined.
            if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: mu is not valid";

            Double sigma = 0;
            if (!Utils.coerce_to_double(parameters[1], ref sigma))
                return "Error: sigma is not valid";


            // -1.0 is passed to the native side whenever parameters[2] is absent or missing.
            Double U = -1.0;
            if (parameters.Count >= BaseParametersCount + 1) {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extended parameters exist only when Count exceeds 3, that is, when a fourth or
                // later argument is present.
                if (parameters.Count > BaseParametersCount + 1) {
                    FPardistrib = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!FPardistrib.ReflectDistribBounds()) return FPardistrib.Error;

                    // With a fixed twister allowed and a static value available, that value is
                    // returned and no native call happens.
                    if (FPardistrib.IsAllowedFixedTwister())
                        if (FPardistrib.IsStaticValue())
                            return FPardistrib.GetStaticValue();
                }
            }

            Int32 rows = 1, cols = 1;
            // A one-cell formula gives res_count 1. A 3x1 range gives rows=3, cols=1 and res_count
            // presumably 3, which selects the array path.
            Int32 res_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            Byte ret_val = 0;

            if (res_count == 1) {
                Double rc;
                if (FPardistrib == null) {
                    ret_val = LantarioHS_Core(out rc, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                } else {
                    // pShift is passed only when UseShiftValue is true, and null otherwise.
                    ret_val = LantarioHS_Core(out rc, mu, sigma, ref U, FPardistrib.pBoundsMode, FPardistrib.pMin, FPardistrib.pMax, FPardistrib.UseShiftValue ? FPardistrib.pShift : null, -1, error_buffer);
                    FPardistrib = null;
                }

                // Failure is signalled by 0, and the message is read from error_buffer.
                if (ret_val == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                    // Double.MaxValue and Double.MinValue map to the signed Utils infinity
                    // markers. Other infinities map to INFINITE_ALL.
                    if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                    else if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    else return rc;
                }

            } else {
                Double[] rc = new Double[res_count];

                if (FPardistrib == null)
                    ret_val = LantarioHSArray_Core(rc, res_count, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                else {
                    ret_val = LantarioHSArray_Core(rc, res_count, mu, sigma, ref U, FPardistrib.pBoundsMode, FPardistrib.pMin, FPardistrib.pMax, FPardistrib.UseShiftValue ? FPardistrib.pShift : null, -1, error_buffer);
                    FPardistrib = null;
                }

                if (ret_val == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                    // Filled in the order of [rows,cols] indices. For rows=3 and cols=1, rc[0..2] land in
                    // [0,0], [1,0], [2,0].
                    CellValue[,] crRes = new CellValue[rows, cols];
                    // One rc entry is consumed per cell. Every cell value passes through
                    // Utils.return_distrib_value.
                    Int32 u = 0;
                    for (Int32 row = 0; row < rows; row++) {
                        for (Int32 col = 0; col < cols; col++) crRes[row, col] = Utils.return_distrib_value(rc[u++]);
                    }
                    return crRes;
                }
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture) {
            return this.functionName;
        }
    }

}
