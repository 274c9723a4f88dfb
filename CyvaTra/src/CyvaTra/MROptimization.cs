/*
 * Registers three DevExpress spreadsheet functions, one per class, that check their numeric
 * arguments and fill one cell or a block of cells with values computed by a native core library.
 * Each Evaluate runs the same pipeline. It coerces the required parameters, reads an optional U,
 * and, when more arguments follow, builds a CDistrExtendedParams that may end the call early with
 * an error or a static value. It then sizes the output range and calls either the scalar or the
 * array import. A zero byte from the core means failure, and the message is read from that class's
 * static error buffer.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    #region LantarioLogistic

    /// <summary>
    /// Spreadsheet function taking two required numbers, an optional U and up to four further
    /// optional numbers that CDistrExtendedParams reads as bounds and/or a shift value.
    /// </summary>
    public class LantarioLogistic : ICustomFunction
    {
        /// <summary>
        /// Seven slots: the first two are required and the remaining five optional.
        /// ConvertEmptyValueToZero is false on every slot, so an empty cell reaches Evaluate as an
        /// empty value rather than as 0, which lets Utils.param_is_missing tell it apart.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioLogistic";
        /// <summary>
        /// Count of required arguments. It is also the index of U (position 2) and the offset
        /// handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioLogistic()
        {
            // Slot order here must match the indexes Evaluate reads: 0 alpha, 1 beta, 2 U, then
            // the extended bound/shift arguments.
            this.functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
                };
        }

        /// <summary>
        /// Returns the same string as GetName, whatever the culture.
        /// </summary>
        public string Name { get { return this.functionName; } }


        #region Core Dll

        /// <summary>
        /// Shared by every call of this class and sized to match the SizeConst of both imports.
        /// It is only read when the core returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        /// <summary>
        /// Scalar entry point. It writes one value to rc and returns a byte where 0 signals
        /// failure, with the message placed in the error buffer. The four array arguments default
        /// to null, which is how Evaluate asks for no bounds and no shift. Every call in this class
        /// passes -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioLogistic_Core")]
        public static extern byte LantarioLogistic_Core(
                        out double rc,
                        double alpha,
                        double beta,
                        ref double U,
                        [In] int[] pBoundsMode = null,
                        [In] double[] pMin = null,
                        [In] double[] pMax = null,
                        [In] double[] pShiftValue = null,
                        [In] int idTwister = -1,
                        [MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE), In, Out] byte[] error_bufer = null
                        );

        /// <summary>
        /// Array entry point. It fills the first rc_len entries of rc, and Evaluate copies them row
        /// by row into the output range. Its arguments and return convention otherwise match the
        /// scalar import.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioLogisticArray_Core")]
        public static extern byte LantarioLogisticArray_Core(
                        [MarshalAs(UnmanagedType.LPArray, SizeConst = 4), In, Out] double[] rc,
                        int rc_len,
                        double alpha,
                        double beta,
                        ref double U,
                        [In] int[] pBoundsMode = null,
                        [In] double[] pMin = null,
                        [In] double[] pMax = null,
                        [In] double[] pShiftValue = null,
                        [In] int idTwister = -1,
                        [MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE), In, Out] byte[] error_bufer = null
                        );


        #endregion


        /// <summary>
        /// DevExpress reads this list to check argument counts and types before calling Evaluate.
        /// </summary>
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        /// <summary>
        /// Volatile makes the spreadsheet re-evaluate the cell on every recalculation, not only
        /// when an argument changes.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Every failure is returned as a string, so it appears as text in the cell and no
        /// exception is thrown. With exactly two arguments, the optional block is skipped, U stays
        /// -1 and distExtendedParam stays null. The core is then called without bounds or shift.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distExtendedParam = null;
            double alpha = 0;
            // alpha is validated before beta, so when both are bad only the alpha message is
            // shown.
            if (Utils.coerce_to_double(parameters[0], ref alpha) == false) return "Error: alpha is not valid";
            double beta = 0;
            if (Utils.coerce_to_double(parameters[1], ref beta) == false) return "Error: beta is not valid";


            // -1 is what the core receives when no U is supplied or the U argument is missing.
            double U = -1;

            // Needs at least three arguments, so that index 2 (U) exists.
            if (parameters.Count >= LantarioLogistic.BaseParametersCount + 1)
            {
                ParameterValue v = parameters[LantarioLogistic.BaseParametersCount];
                // A skipped or empty U leaves -1 in place. A present but non-numeric U is
                // rejected.
                if (Utils.param_is_missing(v) == false)
                {
                    if (Utils.coerce_to_double(v, ref U) == false) return "Error: U is not valid";
                }

                // More than three arguments means at least one value after U, so the bound/shift
                // parser is built. For example, =LantarioLogistic(1,2,,0) skips U and still
                // reaches this branch.
                if (parameters.Count > LantarioLogistic.BaseParametersCount + 1)//distributions bounds and/or shift value
                {
                    distExtendedParam = new CDistrExtendedParams(parameters, LantarioLogistic.BaseParametersCount, false);
                    // A failed bound check returns the parser's own error text before any native
                    // call is made.
                    if (distExtendedParam.ReflectDistribBounds() == false) return distExtendedParam.Error;

                    // Only when both checks pass does the function return the parser's static
                    // value and skip the core entirely.
                    if (distExtendedParam.IsAllowedFixedTwister() == true)
                        if (distExtendedParam.IsStaticValue() == true) return distExtendedParam.GetStaticValue();
                }
            }//end of if (parameters.Count >= LantarioLogistic.BaseParametersCount + 1)


            int rowCount = 1;
            int colCount = 1;
            // cell_count picks the scalar or array path. The copy loop below reads rowCount ×
            // colCount entries of rc2, so it relies on cell_count covering that many.
            int cell_count = Utils.GetOutputCellsCount(out rowCount, out colCount, ref context);
            byte ret = 0;

            // A single-cell target goes through the scalar import and the sentinel mapping below.
            if (cell_count == 1)//scalar
            {
                double rc2 = 0;
                if (distExtendedParam == null)//No Bounds & No Shift Value
                {
                    // All four array pointers are null here, so the core works without bounds or
                    // shift.
                    ret = LantarioLogistic_Core(out rc2, alpha, beta, ref  U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is passed only when UseShiftValue is set. Otherwise null is sent, the
                    // same as in the no-extras call.
                    ret = LantarioLogistic_Core(out rc2, alpha, beta, ref  U,
                                     distExtendedParam.pBoundsMode,
                                     distExtendedParam.pMin,
                                     distExtendedParam.pMax,
                                     distExtendedParam.UseShiftValue ? distExtendedParam.pShift : null, -1, error_buffer);
                    // Drops the local reference once its arrays have been handed to the core.
                    // Nothing below reads it.
                    distExtendedParam = null;
                }
                // A zero return means the core wrote a message into error_buffer, which is turned
                // into the cell's error string.
                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The exact double.MaxValue and double.MinValue results are checked before the
                // general infinity test, so each keeps its own marker. For example,
                // 1.7976931348623157E+308 becomes INFINITE_POSITIVE. Any other value that
                // is_infinity accepts becomes INFINITE_ALL.
                if (rc2 == double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc2 == double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc2)) return Utils.INFINITE_ALL;

                return rc2;
            }
            else//array
            {
                // The buffer has one slot per output cell, and its length is passed as rc_len.
                double[] rc2 = new double[cell_count];

                if (distExtendedParam == null)//No Bounds & No Shift Value
                {
                    ret = LantarioLogisticArray_Core(rc2, cell_count, alpha, beta, ref  U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioLogisticArray_Core(rc2, cell_count, alpha, beta, ref  U,
                                     distExtendedParam.pBoundsMode,
                                     distExtendedParam.pMin,
                                     distExtendedParam.pMax,
                                     distExtendedParam.UseShiftValue ? distExtendedParam.pShift : null, -1, error_buffer);
                    distExtendedParam = null;
                }
                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Row-major copy: for a 2×3 range, q = 0..2 fills row 0 and q = 3..5 fills row 1.
                // Each value goes through return_distrib_value rather than the scalar sentinel
                // checks.
                var data = new CellValue[rowCount, colCount];
                int q = 0;
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < colCount; j++) data[i, j] = Utils.return_distrib_value(rc2[q++]);
                }
                return data;
            }
        }

        /// <summary>
        /// Culture is ignored, so the function has one name in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    #endregion

    #region LantarioLogLaplace

    /// <summary>
    /// Three required numbers (alpha, beta, delta), then an optional U at index 3 and up to four
    /// bound/shift arguments.
    /// </summary>
    public class LantarioLogLaplace : ICustomFunction
    {
        /// <summary>
        /// Eight slots: three required and five optional, all with ConvertEmptyValueToZero off so
        /// that empty cells count as missing.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioLogLaplace";
        /// <summary>
        /// Set to 3, so U is read from index 3 and CDistrExtendedParams starts from that offset.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioLogLaplace()
        {
            this.functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
                };
        }

        public string Name { get { return this.functionName; } }


        #region Core Dll

        /// <summary>
        /// Separate from the buffers of the other two classes, but shared by every instance and
        /// call of this class. It is read only after a zero return.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        /// <summary>
        /// Same shape as the scalar logistic import, with delta inserted after beta. The argument
        /// order must match the native export.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioLogLaplace_Core")]
        public static extern byte LantarioLogLaplace_Core(
                        out double rc,
                        double alpha,
                        double beta,
                        double delta,
                        ref double U,
                        [In] int[] pBoundsMode = null,
                        [In] double[] pMin = null,
                        [In] double[] pMax = null,
                        [In] double[] pShiftValue = null,
                        [In] int idTwister = -1,
                        [MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE), In, Out] byte[] error_bufer = null
                        );

        /// <summary>
        /// Array form. It fills rc_len entries of rc, and delta sits between beta and U.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioLogLaplaceArray_Core")]
        public static extern byte LantarioLogLaplaceArray_Core(
                        [MarshalAs(UnmanagedType.LPArray, SizeConst = 4), In, Out] double[] rc,
                        int rc_len,
                        double alpha,
                        double beta,
                        double delta,
                        ref double U,
                        [In] int[] pBoundsMode = null,
                        [In] double[] pMin = null,
                        [In] double[] pMax = null,
                        [In] double[] pShiftValue = null,
                        [In] int idTwister = -1,
                        [MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE), In, Out] byte[] error_bufer = null
                        );


        #endregion


        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        /// <summary>
        /// Recalculated on every spreadsheet recalculation, like the other two functions.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Same flow as LantarioLogistic.Evaluate, with a third required parameter, delta. Any
        /// input that cannot be coerced returns an error string.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distExtendedParam = null;
            double alpha = 0;
            if (Utils.coerce_to_double(parameters[0], ref alpha) == false) return "Error: alpha is not valid";
            double beta = 0;
            if (Utils.coerce_to_double(parameters[1], ref beta) == false) return "Error: beta is not valid";
            double delta = 0;
            // delta is checked last, so an invalid alpha or beta is reported first.
            if (Utils.coerce_to_double(parameters[2], ref delta) == false) return "Error: delta is not valid";


            // Stays -1 unless a usable U is found at index 3.
            double U = -1;

            // Needs at least four arguments, so that index 3 exists.
            if (parameters.Count >= LantarioLogLaplace.BaseParametersCount + 1)
            {
                ParameterValue v = parameters[LantarioLogLaplace.BaseParametersCount];
                if (Utils.param_is_missing(v) == false)
                {
                    if (Utils.coerce_to_double(v, ref U) == false) return "Error: U is not valid";
                }

                // Five or more arguments mean bound/shift values follow U.
                if (parameters.Count > LantarioLogLaplace.BaseParametersCount + 1)//distributions bounds and/or shift value
                {
                    distExtendedParam = new CDistrExtendedParams(parameters, LantarioLogLaplace.BaseParametersCount, false);
                    if (distExtendedParam.ReflectDistribBounds() == false) return distExtendedParam.Error;

                    // A static value is returned without calling the core only when both checks
                    // succeed.
                    if (distExtendedParam.IsAllowedFixedTwister() == true)
                        if (distExtendedParam.IsStaticValue() == true) return distExtendedParam.GetStaticValue();
                }
            }//end of if (parameters.Count >= LantarioLogLaplace.BaseParametersCount + 1)


            int rowCount = 1;
            int colCount = 1;
            // Output size decides scalar versus array, and the rowCount × colCount loop below
            // depends on it.
            int cell_count = Utils.GetOutputCellsCount(out rowCount, out colCount, ref context);
            byte ret = 0;

            if (cell_count == 1)//scalar
            {
                double rc2 = 0;
                if (distExtendedParam == null)//No Bounds & No Shift Value
                {
                    // No extended parameters were supplied, so all bound and shift pointers are
                    // null.
                    ret = LantarioLogLaplace_Core(out rc2, alpha, beta, delta, ref  U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is sent only when UseShiftValue is true, otherwise null.
                    ret = LantarioLogLaplace_Core(out rc2, alpha, beta, delta, ref  U,
                                     distExtendedParam.pBoundsMode,
                                     distExtendedParam.pMin,
                                     distExtendedParam.pMax,
                                     distExtendedParam.UseShiftValue ? distExtendedParam.pShift : null, -1, error_buffer);
                    distExtendedParam = null;
                }
                if (ret == 0)
                {
                    // The message comes from this class's own static buffer, filled by the failed
                    // call.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Sentinel results map to the infinity markers in the same order as in
                // LantarioLogistic.
                if (rc2 == double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc2 == double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc2)) return Utils.INFINITE_ALL;

                return rc2;
            }
            else//array
            {
                // One slot per target cell, matching the rc_len argument.
                double[] rc2 = new double[cell_count];

                if (distExtendedParam == null)//No Bounds & No Shift Value
                {
                    ret = LantarioLogLaplaceArray_Core(rc2, cell_count, alpha, beta, delta, ref  U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioLogLaplaceArray_Core(rc2, cell_count, alpha, beta, delta, ref  U,
                                     distExtendedParam.pBoundsMode,
                                     distExtendedParam.pMin,
                                     distExtendedParam.pMax,
                                     distExtendedParam.UseShiftValue ? distExtendedParam.pShift : null, -1, error_buffer);
                    distExtendedParam = null;
                }
                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Copies results row by row, converting each with return_distrib_value.
                var data = new CellValue[rowCount, colCount];
                int q = 0;
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < colCount; j++) data[i, j] = Utils.return_distrib_value(rc2[q++]);
                }
                return data;
            }
        }

        /// <summary>
        /// Same name in every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    #endregion

    #region LantarioLogLogistic

    /// <summary>
    /// Two required numbers, an optional U at index 2 and up to four bound/shift arguments, routed
    /// to the log-logistic core.
    /// </summary>
    public class LantarioLogLogistic : ICustomFunction
    {
        /// <summary>
        /// Same seven-slot layout as LantarioLogistic: two required and five optional, with empty
        /// cells kept as missing.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioLogLogistic";
        /// <summary>
        /// U sits at index 2, and extended arguments are parsed from this offset.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioLogLogistic()
        {
            this.functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
                };
        }

        public string Name { get { return this.functionName; } }


        #region Core Dll

        /// <summary>
        /// Static buffer shared by all calls of this class. Its size matches the SizeConst of both
        /// imports below.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        /// <summary>
        /// Scalar import. A zero return means failure, with the text in the error buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioLogLogistic_Core")]
        public static extern byte LantarioLogLogistic_Core(
                        out double rc,
                        double alpha,
                        double beta,
                        ref double U,
                        [In] int[] pBoundsMode = null,
                        [In] double[] pMin = null,
                        [In] double[] pMax = null,
                        [In] double[] pShiftValue = null,
                        [In] int idTwister = -1,
                        [MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE), In, Out] byte[] error_bufer = null
                        );

        /// <summary>
        /// Array import that fills rc_len values into rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioLogLogisticArray_Core")]
        public static extern byte LantarioLogLogisticArray_Core(
                        [MarshalAs(UnmanagedType.LPArray, SizeConst = 4), In, Out] double[] rc,
                        int rc_len,
                        double alpha,
                        double beta,
                        ref double U,
                        [In] int[] pBoundsMode = null,
                        [In] double[] pMin = null,
                        [In] double[] pMax = null,
                        [In] double[] pShiftValue = null,
                        [In] int idTwister = -1,
                        [MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE), In, Out] byte[] error_bufer = null
                        );


        #endregion


        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        /// <summary>
        /// Volatile, so it is re-evaluated on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Same flow as LantarioLogistic.Evaluate, calling the log-logistic core.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distExtendedParam = null;
            double alpha = 0;
            if (Utils.coerce_to_double(parameters[0], ref alpha) == false) return "Error: alpha is not valid";
            double beta = 0;
            if (Utils.coerce_to_double(parameters[1], ref beta) == false) return "Error: beta is not valid";


            // -1 is sent to the core when no U is given.
            double U = -1;

            if (parameters.Count >= LantarioLogLogistic.BaseParametersCount + 1)
            {
                ParameterValue v = parameters[LantarioLogLogistic.BaseParametersCount];
                if (Utils.param_is_missing(v) == false)
                {
                    if (Utils.coerce_to_double(v, ref U) == false) return "Error: U is not valid";
                }

                // Any argument after U makes the parser run.
                if (parameters.Count > LantarioLogLogistic.BaseParametersCount + 1)//distributions bounds and/or shift value
                {
                    distExtendedParam = new CDistrExtendedParams(parameters, LantarioLogLogistic.BaseParametersCount, false);
                    if (distExtendedParam.ReflectDistribBounds() == false) return distExtendedParam.Error;

                    // The native call is skipped only when both the fixed-twister and static-value
                    // checks pass.
                    if (distExtendedParam.IsAllowedFixedTwister() == true)
                        if (distExtendedParam.IsStaticValue() == true) return distExtendedParam.GetStaticValue();
                }
            }//end of if (parameters.Count >= LantarioLogLogistic.BaseParametersCount + 1)


            int rowCount = 1;
            int colCount = 1;
            // Chooses between the scalar and array paths, and the copy loop reads rowCount ×
            // colCount results.
            int cell_count = Utils.GetOutputCellsCount(out rowCount, out colCount, ref context);
            byte ret = 0;

            if (cell_count == 1)//scalar
            {
                double rc2 = 0;
                if (distExtendedParam == null)//No Bounds & No Shift Value
                {
                    ret = LantarioLogLogistic_Core(out rc2, alpha, beta, ref  U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioLogLogistic_Core(out rc2, alpha, beta, ref  U,
                                     distExtendedParam.pBoundsMode,
                                     distExtendedParam.pMin,
                                     distExtendedParam.pMax,
                                     distExtendedParam.UseShiftValue ? distExtendedParam.pShift : null, -1, error_buffer);
                    distExtendedParam = null;
                }
                // On failure the error buffer is converted into the returned string.
                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // double.MaxValue and double.MinValue get their own markers before the general
                // infinity test.
                if (rc2 == double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc2 == double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc2)) return Utils.INFINITE_ALL;

                return rc2;
            }
            else//array
            {
                double[] rc2 = new double[cell_count];

                if (distExtendedParam == null)//No Bounds & No Shift Value
                {
                    ret = LantarioLogLogisticArray_Core(rc2, cell_count, alpha, beta, ref  U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift is passed only when UseShiftValue is set.
                    ret = LantarioLogLogisticArray_Core(rc2, cell_count, alpha, beta, ref  U,
                                     distExtendedParam.pBoundsMode,
                                     distExtendedParam.pMin,
                                     distExtendedParam.pMax,
                                     distExtendedParam.UseShiftValue ? distExtendedParam.pShift : null, -1, error_buffer);
                    distExtendedParam = null;
                }
                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Fills the output block row-major from rc2, converting each entry with
                // return_distrib_value.
                var data = new CellValue[rowCount, colCount];
                int q = 0;
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < colCount; j++) data[i, j] = Utils.return_distrib_value(rc2[q++]);
                }
                return data;
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    #endregion
}
