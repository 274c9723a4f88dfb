/*
 * Provides LantarioExpon as a spreadsheet custom function that delegates the computation to a
 * native core. Evaluate validates beta, reads U when one is given, and hands any later arguments
 * to CDistrExtendedParams. That object may reject the bounds or return a static value before the
 * core is reached. Otherwise the formula's range size picks the single-value or the array entry
 * point. The byte result of the core call decides between returning the text from the shared error
 * buffer and returning the computed numbers.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Runtime;
using NLog;
using CyvaTra;

namespace CyvaTra
{   //----------------------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Spreadsheet function sampling LantarioExpon from beta, filling one cell or the caller range,
    /// with optional U, bounds, shift and static value.
    /// </summary>
    public class LantarioExpon : ICustomFunction
    {
        /// <summary>
        /// A single mandatory argument, so U is at parameters[1].
        /// </summary>
        public static int BaseParametersCount = 1;  // min number of mandatory parameters
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioExpon";
        /// <summary>
        /// Static and shared by all calls of this class; the core fills it on failure, and
        /// ReturnErrorStr converts it to the returned text.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Single-value core: returns 0 on failure and writes the value to rc; U is passed by
        /// reference, and the optional arrays carry bounds and shift.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExpon_Core(out double rc, double beta, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array variant: fills rc_len results of rc in one native call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExponArray_Core(double[] rc, int rc_len, double beta, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        public LantarioExpon()
        {
            // beta is required, followed by five optional slots: U and four more used only through
            // CDistrExtendedParams. ConvertEmptyValueToZero = false keeps blank arguments
            // distinguishable from 0.
            functionParameters = new[]{
             new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
        /// <summary>
        /// Volatile, so the formula is recomputed on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? ExtParam = null;

            // for fitted parameters
            double beta = 0;
            // A beta that cannot be coerced to a double is reported at once as the cell's text.
            if (Utils.coerce_to_double(parameters[0], ref beta) == false) return "Error: beta is not valid";

            // The core gets -1 when U is omitted or empty.
            double U = -1;
            // Example: Count = 1 leaves U at -1 and ExtParam null; Count = 2 reads U only; Count
            // >= 3 also builds ExtParam.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!(Utils.param_is_missing(parameters[BaseParametersCount])))
                {
                    if (!(Utils.coerce_to_double(parameters[BaseParametersCount], ref U))) return "Error: U is not valid";
                }

                // reflect parameters and create if needed array of extended parameters
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when something follows U; it receives the whole list and the
                    // mandatory count.
                    ExtParam = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // An error while reflecting bounds is returned in place of any sample.
                    if (ExtParam.ReflectDistribBounds() == false) return ExtParam.Error;
                    // With a fixed twister allowed and a static value set, that value is the
                    // result and no native call happens.
                    if (ExtParam.IsAllowedFixedTwister())
                        if (ExtParam.IsStaticValue()) return ExtParam.GetStaticValue();
                } // else leave extParam == null
            }

            int count_rows = 1; int count_cols = 1;
            // Rows and columns of the caller's range; count 1 selects the scalar path.
            int count = Utils.GetOutputCellsCount(out count_rows, out count_cols, ref context);

            byte res = 0;
            if (count == 1)
            {   // single cell used
                double returnVal = 0;
                if (ExtParam == null)
                {
                    res = LantarioExpon_Core(out returnVal, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Bounds arrays go through unchanged; the shift array is sent only when
                    // UseShiftValue is true, otherwise null is sent; idTwister is -1 in every
                    // call.
                    res = LantarioExpon_Core(out returnVal, beta, ref U, ExtParam.pBoundsMode, ExtParam.pMin, ExtParam.pMax,
                            ExtParam.UseShiftValue ? ExtParam.pShift : null, -1, error_buffer);
                    ExtParam = null;
                }
                // 0 signals failure, and the reason is read from error_buffer.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The extremes double.MaxValue and double.MinValue map to the positive and
                    // negative infinity markers, any infinity maps to INFINITE_ALL, and other
                    // values are returned unchanged.
                    if (returnVal == double.MaxValue) return Utils.INFINITE_POSITIVE;
                    else if (returnVal == double.MinValue) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(returnVal)) return Utils.INFINITE_ALL; else return returnVal;
                }
            }
            else
            {   // multiple cells used
                // Holds one computed value per output cell.
                double[] returnVals = new double[count];
                if (ExtParam == null)
                {
                    res = LantarioExponArray_Core(returnVals, count, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    res = LantarioExponArray_Core(returnVals, count, beta, ref U, ExtParam.pBoundsMode, ExtParam.pMin, ExtParam.pMax,
                                ExtParam.UseShiftValue ? ExtParam.pShift : null, -1, error_buffer);
                    ExtParam = null;
                }
                // A failed array call returns only the error text, not a partial grid.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    CellValue[,] values = new CellValue[count_rows, count_cols];
                    int idx = 0;
                    // Row-major fill: in a 2 x 2 range, returnVals[2] goes to row 1, column 0;
                    // every value passes through return_distrib_value.
                    for (int r = 0; r < count_rows; r++)
                        for (int c = 0; c < count_cols; c++) values[r, c] = Utils.return_distrib_value(returnVals[idx++]);
                    return values;
                }
            }
        }
        /// <summary>
        /// Always returns LantarioExpon, whatever the culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
