/*
 * Defines three DevExpress spreadsheet functions, each of which reads its required numeric
 * arguments, an optional U value and an optional tail of further numbers, then calls a matching
 * native export and returns the single value or array it produces. Evaluate follows the same path
 * in every class. It coerces the required arguments in order, reads U if present, and builds a
 * CDistrExtendedParams from the tail when at least two arguments follow the required ones. It then
 * sizes the output from the calling range. A single cell uses the scalar export and maps sentinel
 * results to named infinity values, while a larger range uses the array export and is filled row
 * by row. The classes differ in name, in the count and names of the required arguments, and in the
 * exports they call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Registered under the name in functionName, with three required numbers n, alpha and beta
    /// followed by up to five optional ones. The fourth position is U; the remaining positions are
    /// handed to CDistrExtendedParams together with the whole argument list.
    /// </summary>
    public class LantarioBetaBinomial : ICustomFunction
    {
        /// <summary>
        /// Signature reported to the engine through IFunction.Parameters; it is built once in the
        /// constructor and never replaced.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar export: writes one value into rc and returns a byte that Evaluate treats as
        /// failure when it is zero, reading the message back from the buffer passed as error_bufer.
        /// U is passed by reference, so the native side can change the caller's copy. Null bound
        /// and shift arrays form the call without boundaries.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaBinomial_Core(out Double rc, Double n, Double alpha, Double beta, ref Double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array export: fills the caller-allocated rc with rc_len values in one call, so rc must
        /// hold at least rc_len elements. It uses the same zero-means-failure return and error
        /// buffer as the scalar export.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaBinomialArray_Core(Double[] rc, int rc_len, Double n, Double alpha, Double beta, ref Double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            Int32 idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioBetaBinomial";
        /// <summary>
        /// Number of required leading arguments; it is also the index at which U is read, and it is
        /// passed to CDistrExtendedParams with the full argument list.
        /// </summary>
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Static, so every instance of this class and every call share one buffer; its size comes
        /// from Utils.ERROR_BUFFERS_SIZE.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Declares eight parameters: three required, then five optional. ConvertEmptyValueToZero
        /// is false on each, so an empty cell is not turned into 0 before Evaluate sees it.
        /// </summary>
        public LantarioBetaBinomial()
        {
            functionParameters = new[] {
                        new ParameterInfo( Utils.p_double_NO_EMPTY, ParameterAttributes.Default) {ConvertEmptyValueToZero = false}
                        ,new ParameterInfo( Utils.p_double_NO_EMPTY, ParameterAttributes.Default) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Default) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                    };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return Utils.p_double_NO_EMPTY; } }

        /// <summary>
        /// Volatile, so the engine re-evaluates the function on every recalculation, not only when
        /// an argument changes, and the native export is called again each time.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null unless the optional tail was parsed; later, its being null selects the
            // native call without boundaries.
            CDistrExtendedParams pDistrExtParams = null;

            Double n = 0;
            // Required arguments are checked in order, and the first that cannot be coerced
            // returns a text error to the cell, so later arguments are not examined.
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";

            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            // The value sent to the native call when U is not supplied or is left empty.
            Double U = -1;
            // True once at least BaseParametersCount + 1 arguments exist, which guarantees that
            // parameters[3] can be indexed; with exactly three arguments the block is skipped and
            // U stays -1.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                // An empty U slot is skipped rather than rejected, so the tail can still be given
                // while U keeps its default.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // Needs at least five arguments in all here (Count > 4), so U alone never creates
                // a CDistrExtendedParams.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    //check bounds
                    pDistrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failure to resolve bounds returns the object's Error text with no native
                    // call. When the fixed-generator checks below both succeed, a stored value is
                    // returned directly and the native export is skipped as well.
                    if (!pDistrExtParams.ReflectDistribBounds())
                        return pDistrExtParams.Error;
                    //check if fixed twister
                    if (pDistrExtParams.IsAllowedFixedTwister())
                        if (pDistrExtParams.IsStaticValue())
                            return pDistrExtParams.GetStaticValue();
                }
            }

            int r = 1;
            int c = 1;

            // r and c receive the row and column extent of the calling range. The loops below read
            // r times c entries from an array of cell_count elements, so these counts must agree.
            // A one-cell formula takes the scalar branch and anything larger takes the array
            // branch.
            int cell_count = Utils.GetOutputCellsCount(out r, out c, ref context);

            byte recalc = 0;
            if (cell_count == 1)
            {
                Double result = 0;
                if (pDistrExtParams == null)
                {
                    // Unbounded scalar call: all four bound and shift arrays are null and
                    // idTwister is -1.
                    recalc = LantarioBetaBinomial_Core(out result, n, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                    // A zero return is checked first, because result is then not used.
                    // Double.MaxValue and Double.MinValue are tested before the general infinity
                    // check, so a result of exactly Double.MaxValue is shown as INFINITE_POSITIVE
                    // rather than as a number.
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);
                    else if (result == Double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (result == Double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(result))
                        return Utils.INFINITE_ALL;
                    else
                        return result;
                }
                else    //with boundaries
                {

                    // The shift array is sent only when UseShiftValue is set; otherwise null goes
                    // in its place, and bounds alone are applied.
                    recalc = LantarioBetaBinomial_Core(out result, n, alpha, beta, ref U, pDistrExtParams.pBoundsMode, pDistrExtParams.pMin, pDistrExtParams.pMax, pDistrExtParams.UseShiftValue ? pDistrExtParams.pShift : null, -1, error_buffer);
                    pDistrExtParams = null;
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);
                    else if (result == Double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (result == Double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(result))
                        return Utils.INFINITE_ALL;
                    else
                        return result;
                }
            }
            else
            {
                // Sized to cell_count, which is also passed as rc_len, so the native side writes
                // exactly as many values as were allocated.
                Double[] result = new Double[cell_count];
                if (pDistrExtParams == null)
                {
                    // Unbounded array call: one native call fills every cell rather than one call
                    // per cell.
                    recalc = LantarioBetaBinomialArray_Core(result, cell_count, n, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);

                    // Filled row-major: rk walks the flat result once, so with r = 2 and c = 3,
                    // entries 0 to 2 fill the first row and entries 3 to 5 fill the second.
                    CellValue[,] result_array = new CellValue[r, c];

                    int rk = 0;
                    for (int i = 0; i < r; i++)
                    {
                        for (int j = 0; j < c; j++)
                            result_array[i, j] = Utils.return_distrib_value(result[rk++]);
                    }
                    return result_array;
                }
                else    //with boundaries
                {
                    // Bounded array call, with the shift array included only when UseShiftValue is
                    // set, as in the scalar branch.
                    recalc = LantarioBetaBinomialArray_Core(result, cell_count, n, alpha, beta, ref U, pDistrExtParams.pBoundsMode, pDistrExtParams.pMin, pDistrExtParams.pMax, pDistrExtParams.UseShiftValue ? pDistrExtParams.pShift : null, -1, error_buffer);
                    pDistrExtParams = null;
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);

                    CellValue[,] result_array = new CellValue[r, c];

                    int rk = 0;
                    for (int i = 0; i < r; i++)
                    {
                        for (int j = 0; j < c; j++)
                            result_array[i, j] = Utils.return_distrib_value(result[rk++]);
                    }
                    return result_array;
                }
            }
        }

        /// <summary>
        /// Ignores the culture, so the function carries the same name in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Follows the same flow as LantarioBetaBinomial but has only two required arguments, alpha and
    /// beta, so U sits at index 2 and seven parameters are declared in all.
    /// </summary>
    public class LantarioBetaGeometric : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar export with no leading count argument; otherwise it has the same return,
        /// U-by-reference and error-buffer convention as the exports above.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaGeometric_Core(out Double rc, Double alpha, Double beta, ref Double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            Int32 idTwister = -1, byte[] error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaGeometricArray_Core(Double[] rc, int rc_len, Double alpha, Double beta, ref Double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            Int32 idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioBetaGeometric";
        /// <summary>
        /// With two required arguments, U is read once three arguments are present, and the
        /// optional tail is parsed from four arguments on.
        /// </summary>
        public static int BaseParametersCount = 2;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioBetaGeometric()
        {
            // Two required parameters followed by the same five optional slots that the other
            // classes use.
            functionParameters = new[] {
                        new ParameterInfo( Utils.p_double_NO_EMPTY, ParameterAttributes.Default) {ConvertEmptyValueToZero = false}
                       , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Default) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                    };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return Utils.p_double_NO_EMPTY; } }

        /// <summary>
        /// Volatile as well, so each recalculation triggers a fresh native call.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Remains null unless at least four arguments were passed.
            CDistrExtendedParams pDistrExtParams = null;

            // Checked in the same order as the declared parameters: alpha first, then beta, each
            // with its own error text.
            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";

            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            Double U = -1;
            // Skipped when only alpha and beta are given, which leaves U at -1 and the unbounded
            // call in use.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    //check bounds
                    pDistrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A bounds error or a static value stops evaluation here before any output
                    // size is computed.
                    if (!pDistrExtParams.ReflectDistribBounds())
                        return pDistrExtParams.Error;
                    //check if fixed twister
                    if (pDistrExtParams.IsAllowedFixedTwister())
                        if (pDistrExtParams.IsStaticValue())
                            return pDistrExtParams.GetStaticValue();
                }
            }

            int r = 1;
            int c = 1;

            // The branch depends only on cell_count; r and c are used only to shape the array
            // result.
            int cell_count = Utils.GetOutputCellsCount(out r, out c, ref context);

            byte recalc = 0;
            if (cell_count == 1)
            {
                Double result = 0;
                if (pDistrExtParams == null)
                {
                    recalc = LantarioBetaGeometric_Core(out result, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                    // Failure is tested before the sentinel mappings, which follow the same order
                    // as in LantarioBetaBinomial.
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);
                    else if (result == Double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (result == Double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(result))
                        return Utils.INFINITE_ALL;
                    else
                        return result;
                }
                else    //with boundaries
                {

                    // The shift array is passed only when UseShiftValue is set.
                    recalc = LantarioBetaGeometric_Core(out result, alpha, beta, ref U, pDistrExtParams.pBoundsMode, pDistrExtParams.pMin, pDistrExtParams.pMax, pDistrExtParams.UseShiftValue ? pDistrExtParams.pShift : null, -1, error_buffer);
                    pDistrExtParams = null;
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);
                    else if (result == Double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (result == Double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(result))
                        return Utils.INFINITE_ALL;
                    else
                        return result;
                }
            }
            else
            {
                Double[] result = new Double[cell_count];
                if (pDistrExtParams == null)
                {
                    // A single native call writes all cell_count values into result.
                    recalc = LantarioBetaGeometricArray_Core(result, cell_count, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);

                    // Filled row by row from the flat result through rk, as in
                    // LantarioBetaBinomial.
                    CellValue[,] result_array = new CellValue[r, c];

                    int rk = 0;
                    for (int i = 0; i < r; i++)
                    {
                        for (int j = 0; j < c; j++)
                            result_array[i, j] = Utils.return_distrib_value(result[rk++]);
                    }
                    return result_array;
                }
                else    //with boundaries
                {
                    // Same bounded array call, with the shift array included only when
                    // UseShiftValue is set.
                    recalc = LantarioBetaGeometricArray_Core(result, cell_count, alpha, beta, ref U, pDistrExtParams.pBoundsMode, pDistrExtParams.pMin, pDistrExtParams.pMax, pDistrExtParams.UseShiftValue ? pDistrExtParams.pShift : null, -1, error_buffer);
                    pDistrExtParams = null;
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);

                    CellValue[,] result_array = new CellValue[r, c];

                    int rk = 0;
                    for (int i = 0; i < r; i++)
                    {
                        for (int j = 0; j < c; j++)
                            result_array[i, j] = Utils.return_distrib_value(result[rk++]);
                    }
                    return result_array;
                }
            }
        }

        /// <summary>
        /// Returns the same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Follows the same flow as LantarioBetaBinomial with s in place of n as the first of three
    /// required arguments; U is at index 3 and eight parameters are declared.
    /// </summary>
    public class LantarioBetaNegBin : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar export taking s, alpha and beta; U is passed by reference and a zero return
        /// signals an error held in the buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaNegBin_Core(out Double rc, Double s, Double alpha, Double beta, ref Double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            Int32 idTwister = -1, byte[] error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaNegBinArray_Core(Double[] rc, int rc_len, Double s, Double alpha, Double beta, ref Double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            Int32 idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioBetaNegBin";
        /// <summary>
        /// Three required arguments, so U is read from the fourth and the optional tail needs at
        /// least five arguments.
        /// </summary>
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Shared by all instances of this class; it is separate from the buffers of the other two
        /// classes.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioBetaNegBin()
        {
            // Three required parameters and five optional ones, each with empty values left
            // unconverted.
            functionParameters = new[] {
                        new ParameterInfo( Utils.p_double_NO_EMPTY, ParameterAttributes.Default) {ConvertEmptyValueToZero = false}
                       , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Default) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Default) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                        , new ParameterInfo(Utils.p_double_NO_EMPTY, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
                    };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return Utils.p_double_NO_EMPTY; } }

        /// <summary>
        /// Volatile, so the native export runs on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pDistrExtParams = null;

            Double s = 0;
            // s is coerced first, and a failure returns before alpha or beta is read.
            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";

            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            // Sent to the native call unchanged whenever U is absent or empty.
            Double U = -1;
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // Requires Count > 4, so an argument list that ends at U uses the unbounded path.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    //check bounds
                    pDistrExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pDistrExtParams.ReflectDistribBounds())
                        return pDistrExtParams.Error;
                    //check if fixed twister
                    if (pDistrExtParams.IsAllowedFixedTwister())
                        if (pDistrExtParams.IsStaticValue())
                            return pDistrExtParams.GetStaticValue();
                }

            }

            int r = 1;
            int c = 1;

            // r and c must multiply out to cell_count for the fill loops below to stay within
            // result.
            int cell_count = Utils.GetOutputCellsCount(out r, out c, ref context);

            byte recalc = 0;
            if (cell_count == 1)
            {
                Double result = 0;
                if (pDistrExtParams == null)
                {
                    // Unbounded scalar call, with the error buffer supplied so that a zero return
                    // can be reported.
                    recalc = LantarioBetaNegBin_Core(out result, s, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);
                    else if (result == Double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (result == Double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(result))
                        return Utils.INFINITE_ALL;
                    else
                        return result;
                }
                else    //with boundaries
                {

                    // Bounded scalar call, with shift applied only when UseShiftValue is set.
                    recalc = LantarioBetaNegBin_Core(out result, s, alpha, beta, ref U, pDistrExtParams.pBoundsMode, pDistrExtParams.pMin, pDistrExtParams.pMax, pDistrExtParams.UseShiftValue ? pDistrExtParams.pShift : null, -1, error_buffer);
                    pDistrExtParams = null;
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);
                    else if (result == Double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (result == Double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(result))
                        return Utils.INFINITE_ALL;
                    else
                        return result;
                }
            }
            else
            {
                // Sized to cell_count and passed with that same length to the array export.
                Double[] result = new Double[cell_count];
                if (pDistrExtParams == null)
                {
                    // A zero return discards the whole array and returns only the error text.
                    recalc = LantarioBetaNegBinArray_Core(result, cell_count, s, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);

                    CellValue[,] result_array = new CellValue[r, c];

                    // rk advances once per cell across rows, so cell (i, j) takes entry i * c + j;
                    // for example, (1, 0) with c = 3 takes entry 3.
                    int rk = 0;
                    for (int i = 0; i < r; i++)
                    {
                        for (int j = 0; j < c; j++)
                            result_array[i, j] = Utils.return_distrib_value(result[rk++]);
                    }
                    return result_array;
                }
                else    //with boundaries
                {
                    // Bounded array call, with shift applied only when UseShiftValue is set.
                    recalc = LantarioBetaNegBinArray_Core(result, cell_count, s, alpha, beta, ref U, pDistrExtParams.pBoundsMode, pDistrExtParams.pMin, pDistrExtParams.pMax, pDistrExtParams.UseShiftValue ? pDistrExtParams.pShift : null, -1, error_buffer);
                    pDistrExtParams = null;
                    if (recalc == 0)
                        return Utils.ReturnErrorStr(ref error_buffer);

                    CellValue[,] result_array = new CellValue[r, c];

                    int rk = 0;
                    for (int i = 0; i < r; i++)
                    {
                        for (int j = 0; j < c; j++)
                            result_array[i, j] = Utils.return_distrib_value(result[rk++]);
                    }
                    return result_array;
                }
            }
        }

        /// <summary>
        /// Returns the same name regardless of culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
