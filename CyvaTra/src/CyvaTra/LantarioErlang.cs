/*
 * Evaluates LantarioErlang in a spreadsheet by passing m, beta and an optional U to a native core.
 * Invalid numbers stop evaluation with an error string. Extra arguments beyond U are wrapped in
 * CDistrExtendedParams, which can supply bounds and shift arrays, or a static value that skips the
 * core entirely. The size of the caller's range, read from the evaluation context, decides whether
 * one value or a filled grid is produced. A zero result from either core entry point turns into
 * the text held in the static error buffer.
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
    /// Spreadsheet function for LantarioErlang sampling with m and beta, filling one cell or the
    /// whole caller range with optional U, bounds, shift and static value.
    /// </summary>
    public class LantarioErlang : ICustomFunction
    {
        /// <summary>
        /// With two mandatory arguments, U is read from parameters[2] and the extended arguments
        /// follow it.
        /// </summary>
        public static int BaseParametersCount = 2;  // min number of mandatory parameters
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioErlang";
        /// <summary>
        /// Shared by all evaluations of this class: the core writes failure text here, and
        /// ReturnErrorStr turns it into the cell result.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Single-value core: its byte result is 0 on failure and rc holds the value on success; U
        /// is passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErlang_Core(out double rc, double m, double beta, ref double U, int[]? pBoundsMode = null, double[]? pMin = null,
                                                    double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array core: writes rc_len results into rc in one call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErlangArray_Core(double[] rc, int rc_len, double m, double beta, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, 
                                double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        public LantarioErlang()
        {
            // m and beta are required; the five optional slots are U plus four that only matter
            // through CDistrExtendedParams. Empty arguments are not converted to 0, which lets a
            // blank U be told apart from U = 0.
            functionParameters = new[]{
             new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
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
        /// Marked volatile so each recalculation calls Evaluate again and gets a fresh result.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? ExtParam = null;

            // for fitted parameters
            double m = 0;
            // m and beta are checked in order, so when both are invalid the message names m.
            if (Utils.coerce_to_double(parameters[0], ref m) == false) return "Error: m is not valid";
            double beta = 0;
            if (Utils.coerce_to_double(parameters[1], ref beta) == false) return "Error: beta is not valid";

            // Default handed to the core when U is absent or blank.
            double U = -1;
            // Example: Count = 2 skips this block; Count = 3 reads U only; Count >= 4 also builds
            // ExtParam.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!(Utils.param_is_missing(parameters[BaseParametersCount])))
                {
                    if (!(Utils.coerce_to_double(parameters[BaseParametersCount], ref U))) return "Error: U is not valid";
                }

                // reflect parameters and create if needed array of extended parameters
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the full argument list and the number of mandatory arguments.
                    ExtParam = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Stops with the error from CDistrExtendedParams before any output range is
                    // measured or any core is called.
                    if (ExtParam.ReflectDistribBounds() == false) return ExtParam.Error;
                    // A static value, when allowed, is the whole answer and bypasses sampling.
                    if (ExtParam.IsAllowedFixedTwister())
                        if (ExtParam.IsStaticValue()) return ExtParam.GetStaticValue();
                } // else leave extParam == null
            }

            int count_rows = 1; int count_cols = 1;
            // Rows and columns come from the caller's range; a single-cell formula yields count 1.
            int count = Utils.GetOutputCellsCount(out count_rows, out count_cols, ref context);

            byte res = 0;
            if (count == 1)
            {   // single cell used
                double returnVal = 0;
                if (ExtParam == null)
                {
                    res = LantarioErlang_Core(out returnVal, m, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The bounds arrays are passed straight through, and the shift array only when
                    // UseShiftValue is true; the twister id is fixed at -1.
                    res = LantarioErlang_Core(out returnVal, m, beta, ref U, ExtParam.pBoundsMode, ExtParam.pMin, ExtParam.pMax,
                            ExtParam.UseShiftValue ? ExtParam.pShift : null, -1, error_buffer);
                    ExtParam = null;
                }
                // 0 from the core means failure, and the message sits in error_buffer.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Sentinel extremes map to the infinity markers: double.MaxValue to
                    // INFINITE_POSITIVE, double.MinValue to INFINITE_NEGATIVE, and a true infinity
                    // to INFINITE_ALL.
                    if (returnVal == double.MaxValue) return Utils.INFINITE_POSITIVE;
                    else if (returnVal == double.MinValue) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(returnVal)) return Utils.INFINITE_ALL; else return returnVal;
                }
            }
            else
            {   // multiple cells used
                // Sized to count so the array core can fill one value per cell.
                double[] returnVals = new double[count];
                if (ExtParam == null)
                {
                    // The same m, beta and U drive every cell of the range in this single call.
                    res = LantarioErlangArray_Core(returnVals, count, m, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    res = LantarioErlangArray_Core(returnVals, count, m, beta, ref U, ExtParam.pBoundsMode, ExtParam.pMin, ExtParam.pMax,
                                ExtParam.UseShiftValue ? ExtParam.pShift : null, -1, error_buffer);
                    ExtParam = null;
                }
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    CellValue[,] values = new CellValue[count_rows, count_cols];
                    int idx = 0;
                    // Copies values row-major: in a 3 x 2 range, index 4 lands at row 2, column 0;
                    // each value goes through return_distrib_value rather than being stored raw.
                    for (int r = 0; r < count_rows; r++)
                        for (int c = 0; c < count_cols; c++) values[r, c] = Utils.return_distrib_value(returnVals[idx++]);
                    return values;
                }
            }
        }

        /// <summary>
        /// The culture is ignored; the name is always LantarioErlang.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
