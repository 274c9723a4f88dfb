/*
 * Registers four DevExpress custom spreadsheet functions. Three of them parse cell arguments into
 * distribution text and numeric values, call entry points in the native ModelRisk_CoreForLIB.dll,
 * and turn the returned status byte and double into a cell value; the fourth only assembles
 * formula text. Each evaluating Evaluate runs in the same order: read the required arguments, read
 * the optional ones, build CDistrExtendedParams when enough trailing arguments exist, call the
 * native entry point with or without bounds arrays, then map a zero status to the text held in
 * that class's static error buffer. Two of the functions choose a scalar or an array entry point
 * by the size of the output block and fill a row-major CellValue grid when several cells are
 * requested. Optional scalars such as U, r, p and the cumulative flag are sent as one-element
 * arrays to match the pointer-typed native parameters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Evaluates an aggregate over paired frequency and severity distributions at the points in x
    /// through the native LantarioAggregateMultiFFTProb_LIBCore entry point, and returns one number
    /// through rc.
    /// </summary>
    public class LantarioAggregateMultiFFTProb10 : ICustomFunction
    {
        /// <summary>
        /// Argument schema reported to the spreadsheet: x as an array, frequency and severity as
        /// references or arrays, then four optional values. ConvertEmptyValueToZero is false, so
        /// blank cells arrive as empty rather than as 0, which lets the optional-argument checks
        /// tell them apart.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Static, so one buffer is shared by every evaluation of this class. It is passed to the
        /// native call and, when the status is 0, Utils.ReturnErrorStr reads it back as the message
        /// text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Returns a status byte that Evaluate treats as failure when 0; the numeric result comes
        /// back through rc. The optional arrays default to null, so a call can leave out the
        /// cumulative flag, the bounds arrays or the shift values.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioAggregateMultiFFTProb_LIBCore")]
        public static extern byte LantarioAggregateMultiFFTProb_LIBCore(out double rc, double[] x, int x_count,
            string[] lpstrFrequencyArray, string[] lpstrSeverityArray, int PairsCount,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            byte[] error_bufer = null, int UseLog10 = 0);

        private string functionName = "LantarioAggregateMultiFFTProb10";
        /// <summary>
        /// Count of leading arguments (x, frequency, severity). Index 3 therefore holds Cumulative,
        /// and CDistrExtendedParams is also given index 3 as its start.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioAggregateMultiFFTProb10()
        {
            // Seven slots: three required and four optional, so a formula can pass at most four
            // trailing arguments.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType => ParameterType.Value;

        /// <summary>
        /// Marked non-volatile, so the spreadsheet recalculates this function only when its inputs
        /// change.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Validates x and both distribution arrays, reads Cumulative and any extended bounds, then
        /// makes a single native call. Every validation failure returns an error string before the
        /// native side is reached.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extend = null;
            double[] x;
            int x_count;

            // x must convert to a single-dimension array; x_count carries its length to the native
            // call alongside the array.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count) == false)
                return "Error: x is not valid";

            string[] lpstrFrequencyArray;
            // Frequency and severity are each converted to an array of distribution strings. A
            // null array is rejected with the same message as a failed conversion.
            if (!Utils.GetDistributionsArrayOnly(parameters[1], out lpstrFrequencyArray))
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");

            if (lpstrFrequencyArray == null)
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");

            string[] lpstrSeverityArray;
            if (!Utils.GetDistributionsArrayOnly(parameters[2], out lpstrSeverityArray))
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");

            if (lpstrSeverityArray == null)
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");

            // Each frequency is paired with the severity at the same index, so the counts must
            // match. For example, three frequencies with two severities is rejected here, and with
            // equal counts iPairsCount is that shared length.
            if (lpstrFrequencyArray.Length != lpstrSeverityArray.Length)
                return "Error: frequency and severity distributions numbers must be equal";

            int iPairsCount = lpstrFrequencyArray.Length;

            // Cumulative defaults to false when the formula stops after the severity argument.
            bool bCumulative = false;

            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                // Extended bounds are built only when at least one argument follows Cumulative.
                // With exactly four arguments, extend stays null and the first native branch runs.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    extend = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extend.ReflectDistribBounds())
                        return extend.Error;
                }
            }

            // The flag is sent as a one-element int array holding 1 for cumulative and 0
            // otherwise.
            int[] iNumUseCumulative = new int[] { (bCumulative == false) ? 0 : 1 };

            byte res = 0;
            double rc = 0;

            if (extend == null)
            {
                // No extended arguments, so the bounds-mode, min, max and shift pointers are all
                // null. The final 1 is passed as UseLog10.
                res = LantarioAggregateMultiFFTProb_LIBCore(out rc,
                    x, x_count,
                    lpstrFrequencyArray,
                    lpstrSeverityArray,
                    iPairsCount,
                    iNumUseCumulative, null, null, null, null,
                    error_buffer, 1);
            }
            else
            {
                // Bounds mode, min and max come from extend. Shift values are passed only when
                // extend.UseShiftValue is set; otherwise that pointer is null.
                res = LantarioAggregateMultiFFTProb_LIBCore(out rc,
                    x, x_count,
                    lpstrFrequencyArray,
                    lpstrSeverityArray,
                    iPairsCount,
                    iNumUseCumulative, extend.pBoundsMode, extend.pMin, extend.pMax, extend.UseShiftValue ? extend.pShift : null,
                    error_buffer, 1);

                extend = null;
            }

            // Status 0 means failure, and the message is built from error_buffer. On success, an
            // rc equal to the sentinel Utils.EVALUATE_RET_ZERO_PROB is returned as Utils.szero;
            // any other rc is returned as a number.
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            else
            {
                if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                    return Utils.szero;
                else
                    return rc;
            }
        }

        /// <summary>
        /// Returns the same name for every culture, so the function name is not localized.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Evaluates an aggregate over paired frequency and severity distributions through native entry
    /// points. It returns one value for a single output cell or a block of values for several
    /// cells, and passes an optional U and a twister index along.
    /// </summary>
    public class LantarioAggregateMultiFFTU : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Static buffer shared by every evaluation of this class, used by both the scalar and the
        /// array entry points. It is read back only when a call returns status 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Scalar entry point: the single result comes back through rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioAggregateMultiFFT_LIBCore")]
        public static extern byte LantarioAggregateMultiFFT_LIBCore(out double rc,
            string[] lpstrFrequencyArray, string[] lpstrSeverityArray, int PairsCount,
            double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: the caller allocates rc with rc_len entries and reads them after the
        /// call; the other arguments match the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioAggregateMultiFFT_Array_LIBCore")]
        public static extern byte LantarioAggregateMultiFFT_Array_LIBCore(double[] rc, int rc_len,
            string[] lpstrFrequencyArray, string[] lpstrSeverityArray, int PairsCount,
            double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioAggregateMultiFFTU";
        /// <summary>
        /// Two leading arguments (frequency, severity). Index 2 holds U, and CDistrExtendedParams
        /// is given that same index as its start.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioAggregateMultiFFTU()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType => ParameterType.Value;

        /// <summary>
        /// Marked non-volatile, like the FFT probability function above.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Validates both distribution arrays and reads U and the extended parameters. It may
        /// return a static value early; otherwise it calls the scalar or array native entry point
        /// depending on how many output cells the formula covers.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extend = null;
            string[] lpstrFrequencyArray;
            if (!Utils.GetDistributionsArrayOnly(parameters[0], out lpstrFrequencyArray))
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");

            if (lpstrFrequencyArray == null)
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");

            string[] lpstrSeverityArray;
            if (!Utils.GetDistributionsArrayOnly(parameters[1], out lpstrSeverityArray))
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");

            if (lpstrSeverityArray == null)
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");

            // Pairs are matched by index, so unequal frequency and severity counts are rejected
            // before any native call.
            if (lpstrFrequencyArray.Length != lpstrSeverityArray.Length)
                return "Error: frequency and severity distributions numbers must be equal";

            int iPairsCount = lpstrFrequencyArray.Length;

            // U stays -1 when the argument is omitted or passed as a missing placeholder, and that
            // -1 is what the native side receives.
            double U = -1;
            if (parameters.Count > BaseParametersCount)
            {
                // A missing placeholder is skipped rather than coerced, so an empty U slot keeps
                // -1 instead of producing the error.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extended arguments are read only when something follows U. With just three
                // arguments, extend stays null and the branches below pass null bounds.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    extend = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extend.ReflectDistribBounds())
                        return extend.Error;

                    // When the extended parameters allow a fixed twister and also report a static
                    // value, that value is returned directly and no native call is made.
                    if (extend.IsAllowedFixedTwister())
                        if (extend.IsStaticValue())
                            return extend.GetStaticValue();
                }
            }

            // Always -1 here; no argument of this function sets the twister index.
            int iTwisterIndex = -1;

            int RowsCount = 1;
            int ColumnsCount = 1;
            // StocksCount selects the scalar or the array entry point and sizes rc. The fill loop
            // below reads RowsCount × ColumnsCount entries from rc, so those three values must
            // agree.
            int StocksCount = Utils.GetOutputCellsCount(out RowsCount, out ColumnsCount, ref context);

            // U is wrapped in a one-element array to match the pointer-typed pU parameter.
            double[] pU = new double[] { U };

            byte res = 0;

            if (StocksCount == 1)
            {
                double rc = 0;
                if (extend == null)
                {
                    res = LantarioAggregateMultiFFT_LIBCore(out rc,
                        lpstrFrequencyArray,
                        lpstrSeverityArray,
                        iPairsCount,
                        pU, null, null, null, null,
                        iTwisterIndex, error_buffer);
                }
                else
                {
                    res = LantarioAggregateMultiFFT_LIBCore(out rc,
                        lpstrFrequencyArray,
                        lpstrSeverityArray,
                        iPairsCount,
                        pU, extend.pBoundsMode, extend.pMin, extend.pMax, extend.UseShiftValue ? extend.pShift : null,
                        iTwisterIndex, error_buffer);

                    extend = null;
                }


                pU = null;

                if (res == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // Extreme doubles become marker values: exactly Double.MaxValue gives
                    // INFINITE_POSITIVE, exactly Double.MinValue gives INFINITE_NEGATIVE, and an
                    // infinity gives INFINITE_ALL. The exact comparisons run first, so
                    // Double.MaxValue is reported as INFINITE_POSITIVE and not as INFINITE_ALL.
                    if (rc == Double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (rc == Double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(rc))
                        return Utils.INFINITE_ALL;
                    else
                        return rc;
                }
            }
            else
            {
                // rc is allocated here with StocksCount entries and handed to the native array
                // call together with that length.
                double[] rc = new double[StocksCount];
                if (extend == null)
                {
                    res = LantarioAggregateMultiFFT_Array_LIBCore(rc, StocksCount,
                        lpstrFrequencyArray,
                        lpstrSeverityArray,
                        iPairsCount,
                        pU, null, null, null, null,
                        iTwisterIndex, error_buffer);
                }
                else
                {
                    res = LantarioAggregateMultiFFT_Array_LIBCore(rc, StocksCount,
                        lpstrFrequencyArray,
                        lpstrSeverityArray,
                        iPairsCount,
                        pU, extend.pBoundsMode, extend.pMin, extend.pMax, extend.UseShiftValue ? extend.pShift : null,
                        iTwisterIndex, error_buffer);

                    extend = null;
                }

                pU = null;

                if (res == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // Results are laid out row-major. For a 2×3 block, rc[0..2] fill row 0 and
                    // rc[3..5] fill row 1. Each value goes through Utils.return_distrib_value
                    // instead of the explicit infinity checks used in the scalar branch.
                    CellValue[,] cellsValue = new CellValue[RowsCount, ColumnsCount];

                    int iIndex = 0;
                    for (int i = 0; i < RowsCount; i++)
                    {
                        for (int j = 0; j < ColumnsCount; j++)
                            cellsValue[i, j] = Utils.return_distrib_value(rc[iIndex++]);
                    }

                    return cellsValue;
                }
            }

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Evaluates an aggregate of one frequency and one severity distribution, each given as a
    /// single expression, through the native Panjer entry points. It takes optional r, p and U, and
    /// returns a single value or a block of values as LantarioAggregateMultiFFTU does.
    /// </summary>
    public class LantarioAggregatePanjer : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Static buffer shared by every evaluation of this class and read back only after a zero
        /// status.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Takes single distribution strings rather than arrays and has no pair count. r and p are
        /// sent as one-element arrays alongside U.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioAggregatePanjer_LIBCore")]
        public static extern byte LantarioAggregatePanjer_LIBCore(out double rc,
            string lpstrFrequency, string lpstrSeverity,
            int[] pR = null, double[] pP = null, double[] pU = null, int[] pBoundsMode = null, 
            double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, 
            int idTwister = -1, byte[] error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioAggregatePanjer_Array_LIBCore")]
        public static extern byte LantarioAggregatePanjer_Array_LIBCore(double[] rc, int rc_len,
            string lpstrFrequency, string lpstrSeverity,
            int[] pR = null, double[] pP = null, double[] pU = null, int[] pBoundsMode = null, 
            double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, 
            int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioAggregatePanjer";
        /// <summary>
        /// Four leading arguments: frequency, severity, r and p. U sits at index 4, and
        /// CDistrExtendedParams is given that same index as its start.
        /// </summary>
        public static int BaseParametersCount = 4;

        public LantarioAggregatePanjer()
        {
            // Nine slots: two required, then seven optional (r, p, U and the extended arguments).
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType => ParameterType.Value;

        /// <summary>
        /// Volatile, unlike the other three functions in this file, so the spreadsheet reevaluates
        /// it on every recalculation even when its inputs are unchanged.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the two distribution expressions, r, p, U and the extended bounds, then calls the
        /// scalar or array Panjer entry point depending on how many cells the formula covers.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extend = null;
            string lpstrFrequency = "";
            // Each distribution must convert to a single expression string; the array conversion
            // used by the multi-pair functions is not used here.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out lpstrFrequency))
                return "Error: Frequency Distribution is not valid";
            
            string lpstrSeverity = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out lpstrSeverity))
                return "Error: Severity Distribution is not valid";

            // r defaults to -1 when the argument is omitted or missing. Only a present value that
            // fails integer coercion returns an error.
            int[] R = new int[] { -1 };
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                    if (!Utils.coerce_to_int(parameters[2], ref R[0]))
                        return "Error: \"r\" is not valid";

            }

            // p follows the same rule as r: a missing value keeps -1, and only a present,
            // non-numeric value fails.
            double[] P = new double[] { -1 };
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                    if (!Utils.coerce_to_double(parameters[3], ref P[0]))
                        return "Error: p is not valid";
            }

            double U = -1;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    extend = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extend.ReflectDistribBounds())
                        return extend.Error;

                    // Same shortcut as in LantarioAggregateMultiFFTU: a fixed-twister static value
                    // is returned without calling the native library.
                    if (extend.IsAllowedFixedTwister())
                        if (extend.IsStaticValue())
                            return extend.GetStaticValue();
                }
            }

            // Always -1 here; none of this function's arguments sets the twister index.
            int iTwisterIndex = -1;

            int RowsCount = 1;
            int ColumnsCount = 1;
            // As in LantarioAggregateMultiFFTU, StocksCount must equal RowsCount × ColumnsCount
            // for the fill loop to stay within rc.
            int StocksCount = Utils.GetOutputCellsCount(out RowsCount, out ColumnsCount, ref context);

            double[] pU = new double[] { U };

            byte res = 0;

            if (StocksCount == 1)
            {
                double result = 0;
                if (extend == null)
                {
                    res = LantarioAggregatePanjer_LIBCore(out result,
                        lpstrFrequency,
                        lpstrSeverity,
                        R, P, pU, null, null, null, null,
                        iTwisterIndex, error_buffer);
                }
                else
                {
                    res = LantarioAggregatePanjer_LIBCore(out result,
                        lpstrFrequency,
                        lpstrSeverity,
                        R, P, pU, extend.pBoundsMode, extend.pMin, extend.pMax, extend.UseShiftValue ? extend.pShift : null,
                        iTwisterIndex, error_buffer);

                    extend = null;
                }

                pU = null;

                if (res == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // Same mapping of Double.MaxValue, Double.MinValue and infinity to marker
                    // values as the scalar branch of LantarioAggregateMultiFFTU.
                    if (result == Double.MaxValue)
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
                double[] rc = new double[StocksCount];
                if (extend == null)
                {
                    res = LantarioAggregatePanjer_Array_LIBCore(rc, StocksCount,
                        lpstrFrequency,
                        lpstrSeverity,
                        R, P, pU, null, null, null, null,
                        iTwisterIndex, error_buffer);
                }
                else
                {
                    res = LantarioAggregatePanjer_Array_LIBCore(rc, StocksCount,
                        lpstrFrequency,
                        lpstrSeverity,
                        R, P, pU, extend.pBoundsMode, extend.pMin, extend.pMax, extend.UseShiftValue ? extend.pShift : null,
                        iTwisterIndex, error_buffer);

                    extend = null;
                }

                pU = null;

                if (res == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // Filled row-major from rc, with each entry passed through
                    // Utils.return_distrib_value.
                    CellValue[,] cellsValue = new CellValue[RowsCount, ColumnsCount];

                    int iIndex = 0;
                    for (int i = 0; i < RowsCount; i++)
                    {
                        for (int j = 0; j < ColumnsCount; j++)
                            cellsValue[i, j] = Utils.return_distrib_value(rc[iIndex++]);
                    }

                    return cellsValue;
                }
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Builds the text of a LantarioAggregatePanjer call from the arguments instead of computing a
    /// value; the native library is not called.
    /// </summary>
    public class LantarioAggregatePanjerObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        private string functionName = "LantarioAggregatePanjerObject";
        /// <summary>
        /// Frequency, severity, Intervals and MaxP. Any argument past index 3 is handed to
        /// CDistrExtendedParams, which produces its own text.
        /// </summary>
        public static int BaseParametersCount = 4;

        public LantarioAggregatePanjerObject()
        {
            // Six slots: two required, then Intervals, MaxP and two optional extended arguments.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Default | ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType => ParameterType.Value;

        /// <summary>
        /// Marked non-volatile, so the call text is rebuilt only when an argument changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Validates each argument in order and returns an error string at the first bad one.
        /// Otherwise it returns the assembled call text, not a computed number.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // The result is assembled piece by piece, separated by the sheet's list delimiter; an
            // omitted argument leaves an empty slot, e.g. "LantarioAggregatePanjer(A1,B1,,)".
            string result = "LantarioAggregatePanjer(";
            string sTmp = "";

            CDistrExtendedParams extend = null;

            // Empty is checked before the range test, so a blank frequency returns the "missing"
            // message rather than "not valid".
            if (parameters[0].IsEmpty)
                return "Error: Frequency is missing";
            // A range argument is written as its reference text, so the built call points at the
            // same cells. Otherwise only text is accepted, and it is passed through
            // Utils.ConvertDistribToObject before being appended.
            if (parameters[0].IsRange)
            {
                string Freq_ref;
                Utils.makeStringReference(out Freq_ref, parameters[0]);
                result += Freq_ref;
            }
            else
            {
                if (!parameters[0].IsText)
                    return "Error: Frequency Distribution is not valid";

                sTmp = parameters[0].TextValue;
                Utils.ConvertDistribToObject(ref sTmp);

                result += sTmp;
            }

            // The delimiter is appended even when a later slot ends up empty, which keeps every
            // argument in a fixed position.
            result += Utils.list_delimiter;

            // Same rules as for frequency: empty is rejected first, then a range becomes reference
            // text, and anything other than text is rejected.
            if (parameters[1].IsEmpty)
                return "Error: Severity is missing";
            if (parameters[1].IsRange)
            {
                string Sev_ref;
                Utils.makeStringReference(out Sev_ref, parameters[1]);
                result += Sev_ref;
            }
            else
            {
                if (!parameters[1].IsText)
                    return "Error: Severity Distribution is not valid";

                sTmp = parameters[1].TextValue;
                Utils.ConvertDistribToObject(ref sTmp);

                result += sTmp;
            }

            result += Utils.list_delimiter;

            // Intervals is coerced to a double and written by dbl_to_str_no_lastzeros with 15
            // passed as the digit argument. When the argument is omitted or missing, sTmp stays
            // empty and only the delimiter is appended.
            double Intervals = 0;
            sTmp = "";
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    if (!Utils.coerce_to_double(parameters[2], ref Intervals))
                        return "Error: Intervals must be a value";

                    Utils.dbl_to_str_no_lastzeros(ref sTmp, Intervals, 15);
                    sTmp.Trim();
                }
            }

            result += sTmp;
            result += Utils.list_delimiter;

            // MaxP is handled like Intervals, but no delimiter is appended after it here.
            double MaxP = 0;
            sTmp = "";
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.coerce_to_double(parameters[3], ref MaxP))
                        return "Error: MaxP must be a value";

                    Utils.dbl_to_str_no_lastzeros(ref sTmp, MaxP, 15);
                    sTmp.Trim();
                }
            }

            result += sTmp;


            // Extended arguments are read whenever more than four arguments exist. The final
            // constructor argument is true here, unlike in the three evaluating functions, and the
            // text from MakeString is appended right after the MaxP slot.
            if (parameters.Count > BaseParametersCount)
            {
                extend = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extend.ReflectDistribBounds())
                    return extend.Error;

                result += extend.MakeString();
            }


            result += ")";
            return result;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
