/*
 * Exposes LantarioErf as a DevExpress spreadsheet custom function whose numbers come from a native
 * core library. Evaluate first converts h and the optional U to doubles. It may then build
 * extended bounds and shift settings from the trailing arguments, and it can answer with a static
 * value without calling native code. Otherwise it asks the evaluation context how many cells the
 * formula covers and calls either the single-value entry point or the array entry point. Both
 * report failure by returning 0 and writing text into the class-wide error buffer.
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
    public class LantarioErf : ICustomFunction
    {
        /// <summary>
        /// Also serves as the index of U, so with one mandatory argument U is parameters[1].
        /// </summary>
        public static int BaseParametersCount = 1;  // min number of mandatory parameters
        readonly ParameterInfo[] functionParameters;            
        string functionName = "LantarioErf";
        /// <summary>
        /// Static, so every call of this class writes native error text into the same buffer;
        /// ReturnErrorStr reads it back whenever a core call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];



        /// <summary>
        /// Scalar entry point: it returns 0 on failure, rc receives the value, and U goes by
        /// reference so the native side can write to it; the optional arrays carry bounds and shift
        /// settings.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErf_Core(out double rc, double h, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array entry point that fills rc_len values of rc in one call, so rc must hold at least
        /// rc_len elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErfArray_Core(double[] rc, int rc_len, double h, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);


        public LantarioErf()
        {
            // One required argument (h), then five optional ones: U and four more that only take
            // effect through CDistrExtendedParams. ConvertEmptyValueToZero is off, so an empty
            // argument is not silently turned into 0 before param_is_missing checks it.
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
        /// Volatile, so the spreadsheet re-evaluates the formula on every recalculation instead of
        /// keeping its last result.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? ExtParam = null;

            // for fitted parameters
            double h = 0;
            // A non-numeric h ends evaluation with an error string as the cell value, before any
            // native call.
            if (Utils.coerce_to_double(parameters[0], ref h) == false) return "Error: h is not valid";

            // -1 is what the core receives when U is omitted or left empty.
            double U = -1;
            // Entered when Count >= 2, i.e. a U slot exists; with h alone, U stays -1 and ExtParam
            // stays null.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!(Utils.param_is_missing(parameters[BaseParametersCount])))
                {
                    if (!(Utils.coerce_to_double(parameters[BaseParametersCount], ref U))) return "Error: U is not valid";
                }

                // reflect parameters and create if needed array of extended parameters
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when arguments follow U, e.g. Count = 3 or more; it receives the
                    // whole list together with the mandatory count.
                    ExtParam = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // A bounds failure becomes the cell result and no core call is made.
                    if (ExtParam.ReflectDistribBounds() == false) return ExtParam.Error;
                    // When both checks hold, the static value is returned as is and the core is
                    // never called.
                    if (ExtParam.IsAllowedFixedTwister())
                        if (ExtParam.IsStaticValue()) return ExtParam.GetStaticValue();
                } // else leave extParam == null
            }

            int count_rows = 1; int count_cols = 1;
            // count_rows and count_cols describe the caller's range; count chooses between the
            // scalar path and the array path.
            int count = Utils.GetOutputCellsCount(out count_rows, out count_cols, ref context);

            byte res = 0;
            if (count == 1)
            {   // single cell used
                double returnVal = 0;
                if (ExtParam == null)
                {
                    res = LantarioErf_Core(out returnVal, h, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set, otherwise null
                    // takes its place; idTwister is always -1 here.
                    res = LantarioErf_Core(out returnVal, h, ref U, ExtParam.pBoundsMode, ExtParam.pMin, ExtParam.pMax,
                            ExtParam.UseShiftValue ? ExtParam.pShift : null, -1, error_buffer);
                    ExtParam = null;
                }
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // double.MaxValue and double.MinValue become the positive and negative
                    // infinity markers, and any other infinity becomes INFINITE_ALL; finite values
                    // are returned as numbers.
                    if (returnVal == double.MaxValue) return Utils.INFINITE_POSITIVE;
                    else if (returnVal == double.MinValue) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(returnVal)) return Utils.INFINITE_ALL; else return returnVal;
                }
            }
            else
            {   // multiple cells used
                // One slot per output cell.
                double[] returnVals = new double[count];
                if (ExtParam == null)
                {
                    res = LantarioErfArray_Core(returnVals, count, h, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    res = LantarioErfArray_Core(returnVals, count, h, ref U, ExtParam.pBoundsMode, ExtParam.pMin, ExtParam.pMax,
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
                    // Fills the grid row by row: for a 2 x 3 range, returnVals[0..2] go to row 0
                    // and [3..5] to row 1, so the loop reads count_rows * count_cols entries.
                    for (int r = 0; r < count_rows; r++)
                        for (int c = 0; c < count_cols; c++) values[r, c] = Utils.return_distrib_value(returnVals[idx++]);
                    return values;
                }
            }
        }

        /// <summary>
        /// Returns the same name whatever the culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
