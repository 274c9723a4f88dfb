/*
 * Turns LantarioError into a DevExpress custom spreadsheet function backed by native code.
 * Evaluate reads mu, sigma and nu, then the optional U, and when more arguments follow, lets
 * CDistrExtendedParams check bounds and possibly return a static value at once. Otherwise the
 * number of cells covered by the formula selects the single-value or the array core function. Both
 * receive the same parameters and the class-wide error buffer and return 0 on failure. Results are
 * mapped to infinity markers for one cell, or spread row-major into a grid of cell values for a
 * range.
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
    /// Spreadsheet function sampling LantarioError from mu, sigma and nu, for one cell or a whole
    /// range, with optional U, bounds, shift and static value.
    /// </summary>
    public class LantarioError : ICustomFunction
    {
        /// <summary>
        /// Three mandatory arguments, so U is parameters[3].
        /// </summary>
        public static int BaseParametersCount = 3;  // min number of mandatory parameters
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioError";
        /// <summary>
        /// One buffer for every call of this class; it holds the native error text that
        /// ReturnErrorStr returns when a core call reports 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        /// <summary>
        /// Scalar core: mu, sigma and nu by value, U by reference, and optional bounds and shift
        /// arrays; a return of 0 means failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioError_Core(out double rc, double mu, double sigma, double nu, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array core: the same inputs, plus an output array and its length, filled in one call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErrorArray_Core(double[] rc, int rc_len, double mu, double sigma, double nu, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        public LantarioError()
        {
            // Three required arguments (mu, sigma, nu), then five optional ones: U and four more
            // passed on through CDistrExtendedParams. Empty arguments keep their empty state so
            // param_is_missing can detect them.
            functionParameters = new[]{
             new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
        /// Volatile: the spreadsheet calls Evaluate on every recalculation instead of caching.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? ExtParam = null;

            // for fitted parameters
            double mu = 0;
            // Each mandatory argument is checked in turn; the first that fails names itself in the
            // returned error string.
            if (Utils.coerce_to_double(parameters[0], ref mu) == false) return "Error: mu is not valid";
            double sigma = 0;
            if (Utils.coerce_to_double(parameters[1], ref sigma) == false) return "Error: sigma is not valid";
            double nu = 0;
            if (Utils.coerce_to_double(parameters[2], ref nu) == false) return "Error: nu is not valid";

            // Stays -1 when U is not supplied or is blank, and is passed to the core in that form.
            double U = -1;
            // Example: Count = 3 skips U entirely; Count = 4 reads U only; Count = 5 or more also
            // creates ExtParam.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!(Utils.param_is_missing(parameters[BaseParametersCount])))
                {
                    // A present but non-numeric U stops evaluation with an error string.
                    if (!(Utils.coerce_to_double(parameters[BaseParametersCount], ref U))) return "Error: U is not valid";
                }

                // reflect parameters and create if needed array of extended parameters
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Created only when arguments exist beyond U; it is given the whole list and
                    // the mandatory count.
                    ExtParam = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // If bounds cannot be reflected, its error becomes the cell result.
                    if (ExtParam.ReflectDistribBounds() == false) return ExtParam.Error;
                    // Both conditions are needed before the static value is returned in place of a
                    // core result.
                    if (ExtParam.IsAllowedFixedTwister())
                        if (ExtParam.IsStaticValue()) return ExtParam.GetStaticValue();
                } // else leave extParam == null
            }

            int count_rows = 1; int count_cols = 1;
            // The caller's range gives row and column counts; count == 1 means a single cell.
            int count = Utils.GetOutputCellsCount(out count_rows, out count_cols, ref context);

            byte res = 0;
            if (count == 1)
            {   // single cell used
                double returnVal = 0;
                if (ExtParam == null)
                {
                    res = LantarioError_Core(out returnVal, mu, sigma, nu, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Only this branch passes bounds; the shift array is included only when
                    // UseShiftValue is set, and idTwister stays -1.
                    res = LantarioError_Core(out returnVal, mu, sigma, nu, ref U, ExtParam.pBoundsMode, ExtParam.pMin, ExtParam.pMax,
                            ExtParam.UseShiftValue ? ExtParam.pShift : null, -1, error_buffer);
                    ExtParam = null;
                }
                // A zero return means the core failed and wrote its reason into error_buffer.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The core's extreme values become markers: double.MaxValue gives
                    // INFINITE_POSITIVE, double.MinValue gives INFINITE_NEGATIVE, any infinity
                    // gives INFINITE_ALL, and anything else is returned as the number itself.
                    if (returnVal == double.MaxValue) return Utils.INFINITE_POSITIVE;
                    else if (returnVal == double.MinValue) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(returnVal)) return Utils.INFINITE_ALL; else return returnVal;
                }
            }
            else
            {   // multiple cells used
                // One entry per covered cell.
                double[] returnVals = new double[count];
                if (ExtParam == null)
                {
                    // One native call produces all count values with the same mu, sigma, nu and U.
                    res = LantarioErrorArray_Core(returnVals, count, mu, sigma, nu, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    res = LantarioErrorArray_Core(returnVals, count, mu, sigma, nu, ref U, ExtParam.pBoundsMode, ExtParam.pMin, ExtParam.pMax,
                                ExtParam.UseShiftValue ? ExtParam.pShift : null, -1, error_buffer);
                    ExtParam = null;
                }
                // Any failure rejects the whole range and returns only the error text.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    CellValue[,] values = new CellValue[count_rows, count_cols];
                    int idx = 0;
                    // Row-major copy: with count_cols = 4, returnVals[5] lands at row 1, column 1;
                    // the loop reads count_rows * count_cols entries of returnVals.
                    for (int r = 0; r < count_rows; r++)
                        for (int c = 0; c < count_cols; c++) values[r, c] = Utils.return_distrib_value(returnVals[idx++]);
                    return values;
                }
            }
        }

        /// <summary>
        /// Gives the same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
