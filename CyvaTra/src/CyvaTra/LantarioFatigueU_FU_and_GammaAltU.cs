/*
 * Exposes three spreadsheet functions that each turn a set of distribution parameters and an
 * optional U argument into sampled values by calling a native library. Each class declares its
 * argument list, and its Evaluate coerces the leading parameters to doubles. It then optionally
 * builds a CDistrExtendedParams from the trailing Min, Max, Shift and Twister arguments and asks
 * Utils how many output cells the formula fills. One cell is served by the scalar native entry
 * point, whose result is mapped to infinity markers; a larger range is served by the array entry
 * point, whose flat results are laid out row by row. When a native call returns 0, the class's
 * static error buffer becomes the returned error text.
 */
namespace CyvaTra;

using System.Collections.Generic;
using System. Runtime. InteropServices;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

using System.Globalization;


#region LantarioFatigueU
    /// <summary>
    ///  Generate random numbers from fatigue distribution 
    /// </summary>
    public class LantarioFatigueU : ICustomFunction
    {
        /// <summary>
        /// Name and GetName both return this string for every culture, so changing it changes the
        /// function name the spreadsheet sees.
        /// </summary>
        string functionName = "LantarioFatigueU";
        /// <summary>
        /// One buffer for the whole class, shared by every instance and every evaluation; each
        /// native call receives it, and Utils.ReturnErrorStr reads it back when that call returns
        /// 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Number of distribution parameters before U, so parameters[3] is U. The same count is
        /// handed to CDistrExtendedParams, so it must stay equal to the number of entries ahead of
        /// U in functionParameters.
        /// </summary>
        public static int BaseParametersCount = 3;

        readonly ParameterInfo[] functionParameters;
        public LantarioFatigueU()
        {
            // Eight entries in order: alpha, beta, gamma, U, then the optional Min, Max, Shift and
            // Twister. ConvertEmptyValueToZero is false on each, so an empty cell is not silently
            // turned into 0 and can be detected as missing.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //alpha
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //beta
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //gamma
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //Min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //Max
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //Shift
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //Twister
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        //Setting IsVolatile to false can improve performance of calculation and recalculation of workbooks, but you need to be sure that it
        //always produces exactly the same random numbers when needed
        bool IFunction.Volatile { get { return false; } } 

        //This native DLL function will:
        //return the fatigue value 
        //alpha a shape parameter (output of LantarioFatigueAlphaFromCycles can be used)
        //beta a scaling parameter (output of LantarioFatigueAlphaFromCycles can be used)
        //gamma the location parameter from the origin
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioFatigue_Core(out double rc,
            double alpha,
            double beta,
            double gamma,
            ref double U,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 0)] int[]? pBoundsMode = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 0)] double[]? pMin = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 0)] double[]? pMax = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 0)] double[]? pShiftValue = null,
            int idTwister = -1,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 11)] byte[]? error_bufer = null);

        /// <summary>
        /// Array counterpart of LantarioFatigue_Core: one native call fills rc with rc_len values
        /// instead of one call per cell, and Evaluate always passes the length of the array it
        /// allocated.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioFatigueArray_Core(double[] rc,
            int rc_len,
            double alpha,
            double beta,
            double gamma,
            ref double U,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 1)] int[]? pBoundsMode = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[]? pMin = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[]? pMax = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[]? pShiftValue = null,
            int idTwister = -1,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 12)] byte[]? error_bufer = null);

        /// <summary>
        /// Validates arguments strictly in order alpha, beta, gamma, U, then the optional tail, and
        /// returns at the first failure. For example, alpha="abc" yields "Error: alpha is not
        /// valid" even when beta is also bad.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null unless optional arguments follow U; a null value selects the native calls
            // that pass null bounds and no shift.
            CDistrExtendedParams? extra_params = null;
            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";
            double gamma = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref gamma))
                return "Error: gamma is not valid";
            // -1.0 is what reaches native code when U is omitted or blank; a supplied U replaces
            // it only after coercion succeeds.
            double U = -1.0;
            // U is declared Required, yet the count is still checked, so a shorter list leaves U
            // at -1 and skips the optional block entirely.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // A blank U keeps -1 rather than failing coercion, so an empty U is accepted while
                // a non-numeric U is an error.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Optional arguments exist only when the list runs past U, that is, with more than
                // 4 entries here; with exactly 4, extra_params stays null.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extra_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result stops evaluation before any sampling and returns the error
                    // text that CDistrExtendedParams holds.
                    if (!extra_params.ReflectDistribBounds())
                        return extra_params.Error;
                    // When both checks pass, the value from GetStaticValue is returned as is,
                    // skipping the cell count and the native call.
                    if (extra_params.IsAllowedFixedTwister() && extra_params.IsStaticValue())
                        return extra_params.GetStaticValue();
                }
            }

            int rows;
            int cols;
            // elem_count is the number of cells the formula covers, and rows and cols give its
            // shape. The fill loop below reads rows*cols values from an array of elem_count, so
            // the two must agree.
            int elem_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte res;
            // A single cell uses the scalar entry point so its result can get the explicit
            // infinity mapping; any larger range goes through the array entry point in one call.
            if (elem_count == 1)
            {
                double rc;
                if (extra_params == null)
                    res = LantarioFatigue_Core(out rc, alpha, beta, gamma, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    // Shift is forwarded only when UseShiftValue is set; otherwise null goes in
                    // its place, as in the call without options.
                    res = LantarioFatigue_Core(out rc, alpha, beta, gamma, ref U,
                        extra_params.pBoundsMode, extra_params.pMin, extra_params.pMax, extra_params.UseShiftValue ? extra_params.pShift : null, -1, error_buffer);
                    extra_params = null;
                }
                // The native byte result is tested only against 0, so any nonzero value counts as
                // success.
                if (res == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                if (rc == double.MaxValue)  //here need to take into account that C# for Infinite return double.MaxValue rather than Inf !!
                    return Utils.INFINITE_POSITIVE;
                // An rc that equals exactly MinValue gives INFINITE_NEGATIVE. Only values matching
                // neither extreme reach is_infinity, which decides the INFINITE_ALL case.
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }
            // Sized to elem_count and filled in place by the native call.
            double[] rcs = new double[elem_count];
            if (extra_params == null)
                res = LantarioFatigueArray_Core(rcs, elem_count, alpha, beta, gamma, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                res = LantarioFatigueArray_Core(rcs, elem_count, alpha, beta, gamma, ref U,
                    extra_params.pBoundsMode, extra_params.pMin, extra_params.pMax, extra_params.UseShiftValue ? extra_params.pShift : null, -1, error_buffer);
                extra_params = null;
            }
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // Flat results are laid out row-major. With rows=2 and cols=3, k runs 0 to 5, so
            // result[0,2] gets rcs[2] and result[1,0] gets rcs[3]. Each value passes through
            // return_distrib_value instead of the scalar path's explicit checks.
            CellValue[,] result = new CellValue[rows, cols];
            int k = 0;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    result[i, j] = Utils.return_distrib_value(rcs[k++]);
            return result;
        }

        #region "Runtime names for other cultures"

        /// <summary>
        /// The culture is ignored, so every locale sees the same function name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
    #endregion

#region LantarioFU
    /// <summary>
    ///  Generate random numbers from F distribution 
    /// </summary>
    public class LantarioFU : ICustomFunction
    {
        /// <summary>
        /// Returned unchanged by both Name and GetName, so this is the only place the F function's
        /// spreadsheet name is set.
        /// </summary>
        string functionName = "LantarioFU";
        /// <summary>
        /// Shared by all LantarioFU instances and evaluations; it is passed to each native call and
        /// decoded by Utils.ReturnErrorStr only when a call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// nu1 and nu2 come first, so U is parameters[2] and the optional tail begins at index 3.
        /// </summary>
        public static int BaseParametersCount = 2;

        readonly ParameterInfo[] functionParameters;
        public LantarioFU()
        {
            // Seven entries: nu1, nu2, U, then the optional Min, Max, Shift and Twister. Keeping
            // ConvertEmptyValueToZero false lets a blank argument be treated as missing rather
            // than as 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //nu1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //nu2
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //Min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //Max
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //Shift
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //Twister
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        //Setting IsVolatile to false can improve performance of calculation and recalculation of workbooks, but you need to be sure that it
        //always produces exactly the same random numbers when needed
        bool IFunction.Volatile { get { return false; } } 

        //This native DLL function will:
        //return the F value 
        //nu1 is the first degree of freedom > 0
        //nu2 is the second degree of freedom > 0
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioF_Core(out double rc,
            double nu1,
            double nu2,
            ref double U,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 0)] int[]? pBoundsMode = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 0)] double[]? pMin = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 0)] double[]? pMax = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 0)] double[]? pShiftValue = null,
            int idTwister = -1,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 9)] byte[]? error_bufer = null);

        /// <summary>
        /// Fills rc with rc_len F values in one native call; Evaluate uses it whenever the formula
        /// covers more than one cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioFArray_Core(double[] rc,
            int rc_len,
            double nu1,
            double nu2,
            ref double U,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 1)] int[]? pBoundsMode = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[]? pMin = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[]? pMax = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[]? pShiftValue = null,
            int idTwister = -1,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 10)] byte[]? error_bufer = null);

        /// <summary>
        /// Coerces nu1, nu2 and U in that order and returns the first failure's message, so a bad
        /// nu2 is only reported once nu1 has parsed.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? extra_params = null;
            double nu1 = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref nu1))
                return "Error: nu1 is not valid";
            double nu2 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref nu2))
                return "Error: nu2 is not valid";
            // Left at -1 when U is blank or absent; only a successful coercion changes it.
            double U = -1.0;
            // The count check lets a list that stops after nu2 run with U at -1 and no optional
            // arguments.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // With 3 or fewer entries there are no bounds, shift or twister, and extra_params
                // remains null.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extra_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extra_params.ReflectDistribBounds())
                        return extra_params.Error;
                    // Returns the static value at once, skipping both native entry points.
                    if (extra_params.IsAllowedFixedTwister() && extra_params.IsStaticValue())
                        return extra_params.GetStaticValue(); 
                }
            }

            int rows;
            int cols;
            // rows*cols must match elem_count, because the fill loop reads that many entries from
            // rcs.
            int elem_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte res;
            if (elem_count == 1)
            {
                double rc;
                if (extra_params == null)
                    res = LantarioF_Core(out rc, nu1, nu2, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    // The twister id passed here is always -1 and Shift is sent only when
                    // UseShiftValue is true.
                    res = LantarioF_Core(out rc, nu1, nu2, ref U,
                        extra_params.pBoundsMode, extra_params.pMin, extra_params.pMax, extra_params.UseShiftValue ? extra_params.pShift : null, -1, error_buffer);
                    extra_params = null;
                }
                // A zero byte means the native call failed, and the message comes from the shared
                // error_buffer.
                if (res == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                if (rc == double.MaxValue)  //here need to take into account that C# for Infinite return double.MaxValue rather than Inf !!
                    return Utils.INFINITE_POSITIVE;
                // Checked after MaxValue; any other infinite value falls through to is_infinity.
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }
            // One slot per output cell, written by LantarioFArray_Core.
            double[] rcs = new double[elem_count];
            if (extra_params == null)
                res = LantarioFArray_Core(rcs, elem_count, nu1, nu2, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                res = LantarioFArray_Core(rcs, elem_count, nu1, nu2, ref U,
                    extra_params.pBoundsMode, extra_params.pMin, extra_params.pMax, extra_params.UseShiftValue ? extra_params.pShift : null, -1, error_buffer);
                extra_params = null;
            }
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // Row-major fill: for a 3x1 range, rcs[0], rcs[1] and rcs[2] go to rows 0, 1 and 2 of
            // column 0.
            CellValue[,] result = new CellValue[rows, cols];
            int k = 0;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    result[i, j] = Utils.return_distrib_value(rcs[k++]);
            return result;
        }

        #region "Runtime names for other cultures"

        /// <summary>
        /// Returns the same name for any culture argument.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
    #endregion

#region LantarioGammaAltU
    /// <summary>
    ///  Generate random numbers from GammaAlt distribution 
    /// </summary>
    public class LantarioGammaAltU : ICustomFunction
    {
        /// <summary>
        /// The single source of this function's name, returned by both Name and GetName.
        /// </summary>
        string functionName = "LantarioGammaAltU";
        /// <summary>
        /// Class-wide buffer reused by every call of either native entry point and read back only
        /// after a 0 result.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Six leading parameters, three value and probability pairs, put U at parameters[6] and
        /// the optional Min, Max, Shift and Twister at index 7 onward.
        /// </summary>
        public static int BaseParametersCount = 6;

        readonly ParameterInfo[] functionParameters;
        public LantarioGammaAltU()
        {
            // Eleven entries: value1, probability1, value2, probability2, value3, probability3, U,
            // then four optional ones. The order here must match the parameter indexes Evaluate
            // reads.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //value1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //probability1
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //value2
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //probability2
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //value3
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //probability3
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //Min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //Max
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //Shift
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //Twister
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        //Setting IsVolatile to false can improve performance of calculation and recalculation of workbooks, but you need to be sure that it
        //always produces exactly the same random numbers when needed
        bool IFunction.Volatile { get { return false; } } 

        //This native DLL function will:
        //return the GammaAlt value 
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGammaAlt_Core(out double rc,
            double value1,
            double probability1,
            double value2,
            double probability2,
            double value3,
            double probability3,
            ref double U,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 0)] int[]? pBoundsMode = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 0)] double[]? pMin = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 0)] double[]? pMax = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 0)] double[]? pShiftValue = null,
            int idTwister = -1,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 13)] byte[]? error_bufer = null);

        /// <summary>
        /// Array form of LantarioGammaAlt_Core, filling rc_len results in a single native call for
        /// multi-cell formulas.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGammaAltArray_Core(double[] rc,
            int rc_len,
            double value1,
            double probability1,
            double value2,
            double probability2,
            double value3,
            double probability3,
            ref double U,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 1)] int[]? pBoundsMode = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[]? pMin = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[]? pMax = null,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[]? pShiftValue = null,
            int idTwister = -1,
            [In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 14)] byte[]? error_bufer = null);

        /// <summary>
        /// Coerces the six pair arguments in declaration order, then U, and returns the message for
        /// the first one that fails, before any native call is made.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? extra_params = null;
            double value1 = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref value1))
                return "Error: value1 is not valid";
            double probability1 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref probability1))
                return "Error: probability1 is not valid";
            double value2 = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref value2))
                return "Error: value2 is not valid";
            double probability2 = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref probability2))
                return "Error: probability2 is not valid";
            double value3 = 0.0;
            if (!Utils.coerce_to_double(parameters[4], ref value3))
                return "Error: value3 is not valid";
            double probability3 = 0.0;
            if (!Utils.coerce_to_double(parameters[5], ref probability3))
                return "Error: probability3 is not valid";
            // -1.0 reaches native code whenever U is blank or beyond the supplied arguments.
            double U = -1.0;
            // Even with U declared Required, a list of six entries skips this block and keeps U at
            // -1.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extra arguments are present only when more than 7 entries were supplied.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extra_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // On false, the CDistrExtendedParams error text is returned and nothing is
                    // sampled.
                    if (!extra_params.ReflectDistribBounds())
                        return extra_params.Error;
                    // Both conditions must hold; then GetStaticValue is returned without
                    // consulting the output range.
                    if (extra_params.IsAllowedFixedTwister() && extra_params.IsStaticValue())
                        return extra_params.GetStaticValue(); 
                }
            }

            int rows;
            int cols;
            // Output shape from the calling context; a single cell selects the scalar path below.
            int elem_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte res;
            if (elem_count == 1)
            {
                double rc;
                if (extra_params == null)
                    res = LantarioGammaAlt_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    // Bounds arrays are always forwarded when extra_params exists, while Shift is
                    // forwarded only if UseShiftValue is set.
                    res = LantarioGammaAlt_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U,
                        extra_params.pBoundsMode, extra_params.pMin, extra_params.pMax, extra_params.UseShiftValue ? extra_params.pShift : null, -1, error_buffer);
                    extra_params = null;
                }
                // Failure is signalled by 0 alone, and the text is pulled from error_buffer.
                if (res == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                if (rc == double.MaxValue)  //here need to take into account that C# for Infinite return double.MaxValue rather than Inf !!
                    return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                // Reached only when rc matched neither MaxValue nor MinValue.
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }
            // Holds elem_count results written directly by LantarioGammaAltArray_Core.
            double[] rcs = new double[elem_count];
            if (extra_params == null)
                res = LantarioGammaAltArray_Core(rcs, elem_count, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                res = LantarioGammaAltArray_Core(rcs, elem_count, value1, probability1, value2, probability2, value3, probability3, ref U,
                    extra_params.pBoundsMode, extra_params.pMin, extra_params.pMax, extra_params.UseShiftValue ? extra_params.pShift : null, -1, error_buffer);
                extra_params = null;
            }
            // The same zero-means-failure rule as the scalar path; the whole range is replaced by
            // one error result.
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // k walks rcs sequentially while i and j walk rows then columns, so for a 2x2 range
            // result[1,1] receives rcs[3].
            CellValue[,] result = new CellValue[rows, cols];
            int k = 0;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    result[i, j] = Utils.return_distrib_value(rcs[k++]);
            return result;
        }

        #region "Runtime names for other cultures"

        /// <summary>
        /// The culture is not consulted, so the name is identical in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
    #endregion
