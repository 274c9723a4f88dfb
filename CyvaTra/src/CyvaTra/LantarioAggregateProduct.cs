/*
 * Provides three spreadsheet functions built on an aggregate of a frequency, an exposure and a
 * loss-fraction distribution. The sampling function turns each of these arguments into expression
 * text. It reads an optional U and the extended bound arguments, then calls a native core that
 * returns one value or fills an array covering the output range. The object function uses the same
 * arguments to build the text of a LantarioAggregateProduct formula and samples nothing. The
 * probability function sends x values and a cumulative flag to another native core, which returns
 * one number. The callers treat a zero byte from a native call as failure and return the text that
 * ReturnErrorStr reads from the class's static error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra {

    /// <summary>
    /// Draws values from the aggregate; Volatile returns true, so the engine treats every
    /// recalculation as needing a fresh evaluation.
    /// </summary>
    public class LantarioAggregateProduct : ICustomFunction {

        /// <summary>
        /// Single-value entry point: the sample comes back through rc, and a zero return byte makes
        /// the caller read the message from error_bufer. pU carries U; the bounds, min, max and
        /// shift arrays come from CDistrExtendedParams; idTwister is passed as -1 at both call
        /// sites here.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateProduct_LIBCore", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern Byte LantarioAggregateProduct_LIBCore(
            out Double rc,
            [MarshalAs(UnmanagedType.LPWStr)] String lpstrFrequency,
            [MarshalAs(UnmanagedType.LPWStr)] String lpstrExposure,
            [MarshalAs(UnmanagedType.LPWStr)] String lpstrLossFraction,
            double[] pU = null,
            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,
            int idTwister = -1,
            byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: fills rc with rc_len values, one per output cell, with the same
        /// argument meanings and failure convention as the single-value entry.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateProduct_Array_LIBCore", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern Byte LantarioAggregateProduct_Array_LIBCore(
            double[] rc, int rc_len,
            [MarshalAs(UnmanagedType.LPWStr)]string lpstrFrequency,
            [MarshalAs(UnmanagedType.LPWStr)]string lpstrExposure,
            [MarshalAs(UnmanagedType.LPWStr)]string lpstrLossFraction,
            double[] pU = null,
            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,
            int idTwister = -1,
            byte[] error_bufer = null);

        /// <summary>
        /// Seven numeric slots: frequency, exposure and loss fraction, then U at index 3, followed
        /// by the arguments that CDistrExtendedParams reads from that index on.
        /// ConvertEmptyValueToZero is off so that a blank cell reaches param_is_missing as missing
        /// and is not read as 0.
        /// </summary>
        public LantarioAggregateProduct() {

            functionParameters =
                new ParameterInfo[] {
                new ParameterInfo(ParameterType.Numeric, 0) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, 0) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, 0) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false }
    };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType {
            get { return ParameterType.Numeric; }
        }

        bool IFunction.Volatile {
            get { return true; }
        }

        /// <summary>
        /// U is read at this index, and the extended parameters are parsed starting from this same
        /// index.
        /// </summary>
        public static int BaseParametersCount = 3;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            // p stays null unless arguments follow U; a null p selects the native calls that pass
            // null for every bound array.
            CDistrExtendedParams p = null;
            String Frequency = "";
            // Each distribution argument is reduced to expression text. The first one that fails
            // ends evaluation with a message naming it, so later arguments are not checked.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out Frequency))
                return "Error: Frequency Distribution is not valid";

            String LossAmount = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out LossAmount))
                return "Error: Exposure Distribution is not valid";

            String LossFraction = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[2], out LossFraction))
                return "Error: LossFraction Distribution is not valid";

            // -1.0 is what the core receives when U is absent or blank.
            var u = -1.0;
            if (parameters.Count > BaseParametersCount) {
                // The nested if only tries the coercion when U is present. A blank U keeps -1.0,
                // and a U that is present but not numeric is an error.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref u))
                    return "Error: U is not valid";

                if (parameters.Count > BaseParametersCount + 1) {
                    // Built only when at least one argument follows U; it receives the whole
                    // argument list plus the index of U.
                    p = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!p.ReflectDistribBounds())
                        return p.Error;
                    // When a fixed twister is allowed and the parameters resolve to a static
                    // value, that value is returned at once and neither native entry is called.
                    if (p.IsAllowedFixedTwister())
                        if (p.IsStaticValue())
                            return p.GetStaticValue();
                }
            }
            
            int rows = 1, cols = 1;
            // rows and cols describe the range the formula occupies; nCountCells chooses between
            // the single-value path and the array path.
            var nCountCells = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            // U travels as a one-element array because the native signature takes it as double[].
            var args = new double[] { u};
            byte bCustomFn = 0;
            if (nCountCells == 1) {
                Double result;
                // The shift array is passed only when UseShiftValue is set; otherwise that
                // argument is null even though bounds are present.
                if (p == null)
                    bCustomFn = LantarioAggregateProduct_LIBCore(out result, Frequency, LossAmount, LossFraction, args, null, null, null, null, -1, error_buffer);
                else {
                    bCustomFn = LantarioAggregateProduct_LIBCore(out result, Frequency, LossAmount, LossFraction, args, p.pBoundsMode, p.pMin, p.pMax, p.UseShiftValue ? p.pShift : null, -1, error_buffer);
                    p = null;
                }
                // Maps sentinels: Double.MaxValue becomes INFINITE_POSITIVE, Double.MinValue
                // becomes INFINITE_NEGATIVE, any other infinite value becomes INFINITE_ALL, and a
                // finite result is returned unchanged.
                if (bCustomFn == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else if (result == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (result == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(result))
                    return Utils.INFINITE_ALL;
                else
                    return result;
            } else {
                // One slot per output cell, filled by the array entry point.
                Double[] array_of_variates = new Double[nCountCells];

                if (p == null)
                    bCustomFn = LantarioAggregateProduct_Array_LIBCore(array_of_variates, nCountCells, Frequency, LossAmount, LossFraction, args, null, null, null, null, -1, error_buffer);
                else {
                    bCustomFn = LantarioAggregateProduct_Array_LIBCore(array_of_variates, nCountCells, Frequency, LossAmount, LossFraction, args, p.pBoundsMode, p.pMin, p.pMax, p.UseShiftValue ? p.pShift : null, -1, error_buffer);
                    p = null;
                }
                if (bCustomFn == 0) {
                    return Utils.ReturnErrorStr(ref error_buffer);
                } else {
                    // Copies row by row with k running fastest. With rows 2 and cols 3, element 2
                    // goes to [0,2] and element 3 to [1,0]. Each value goes through
                    // return_distrib_value instead of the sentinel chain used for a single cell.
                    CellValue[,] distrib_values = new CellValue[rows, cols];
                    int nCell = 0;
                    for (int j = 0; j < rows; j++)
                        for (int k = 0; k < cols; k++)
                            distrib_values[j, k] = Utils.return_distrib_value(array_of_variates[nCell++]);
                    return distrib_values;
                }
            }
        }

        String IFunction.GetName(System.Globalization.CultureInfo culture) {
            return functionName;
        }

        /// <summary>
        /// Static, so every instance and every evaluation of this class shares one buffer;
        /// ReturnErrorStr reads the message from it after a zero return.
        /// </summary>
        private static byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        private String functionName = "LantarioAggregateProduct";
    }

    /// <summary>
    /// Builds the text of a LantarioAggregateProduct call from its arguments instead of sampling,
    /// so the aggregate can be stored and passed around as an object.
    /// </summary>
    public class LantarioAggregateProductObject : ICustomFunction {

        /// <summary>
        /// Declares five numeric slots; Evaluate reads the first three as distributions and passes
        /// everything from index 3 on to CDistrExtendedParams.
        /// </summary>
        public LantarioAggregateProductObject() {

            functionParameters =
             new ParameterInfo[] {
                new ParameterInfo(ParameterType.Numeric, 0) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, 0) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false }
             };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType {
            get { return ParameterType.Numeric; }
        }

        bool IFunction.Volatile {
            get { return false; }
        }

        public static int BaseParametersCount = 3;

        /// <summary>
        /// The formula text grows piece by piece: the prefix, the three distribution pieces joined
        /// by Utils.list_delimiter, any text from the extended parameters, then ")". With text
        /// arguments A, B and C, a comma delimiter and no extras, the result is
        /// LantarioAggregateProduct(A,B,C), with each piece first rewritten by
        /// ConvertDistribToObject.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            String functionStr = "LantarioAggregateProduct(";

            //First compile Frequency
            string freqFn = "";
            // Empty is tested first, so a blank argument reports "missing" and not "not valid".
            if (parameters[0].IsEmpty)
                return "Error: Frequency is missing";
            // A range argument is embedded as the reference text from makeStringReference, not as
            // its contents.
            if (parameters[0].IsRange) {
                string ret;
                Utils.makeStringReference(out ret, parameters[0]);
                functionStr += ret;
            } else {
                if (!parameters[0].IsText)
                    return "Error: Frequency Distribution is not valid";
                freqFn = parameters[0].TextValue;
                // Rewrites the text in place before it is appended.
                Utils.ConvertDistribToObject(ref freqFn);
                functionStr += freqFn;
            }
            functionStr += Utils.list_delimiter;

            //Second compile Exp
            string expFn = "";
            if (parameters[1].IsEmpty)
                return "Error: Exposure is missing";
            if (parameters[1].IsRange) {
                string ret;
                Utils.makeStringReference(out ret, parameters[1]);
                functionStr += ret;
            } else {
                if (!parameters[1].IsText)
                    return "Error: Exposure Distribution is not valid";
                expFn = parameters[1].TextValue;
                Utils.ConvertDistribToObject(ref expFn);
                functionStr += expFn;
            }
            functionStr += Utils.list_delimiter;

            //Third compile LossFraction
            string lsFn = "";
            if (parameters[2].IsEmpty)
                return "Error: LossFraction is missing";
            if (parameters[2].IsRange) {
                string ret;
                Utils.makeStringReference(out ret, parameters[2]);
                functionStr += ret;
            } else {
                if (!parameters[2].IsText)
                    return "Error: LossFraction Distribution is not valid";
                lsFn = parameters[2].TextValue;
                Utils.ConvertDistribToObject(ref lsFn);
                functionStr += lsFn;
            }
            
            // Extended arguments are parsed with the flag true here, where the sampling functions
            // pass false. The MakeString output is appended directly after the third distribution,
            // and this method adds no delimiter before it.
            if (parameters.Count > BaseParametersCount) {
                CDistrExtendedParams xparamters = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A bounds failure returns the parser's own message in place of formula text.
                if (!xparamters.ReflectDistribBounds())
                    return xparamters.Error;
                functionStr += xparamters.MakeString();
            }
            functionStr += ")";
            return functionStr;
        }

        String IFunction.GetName(System.Globalization.CultureInfo culture) {
            return functionName;
        }

        private readonly ParameterInfo[] functionParameters;
        private String functionName = "LantarioAggregateProductObject";
    }

    /// <summary>
    /// Computes one number for the aggregate at the x values by way of a native core; Volatile is
    /// false.
    /// </summary>
    public class LantarioAggregateProductProb : ICustomFunction {

        /// <summary>
        /// x arrives as an array of x_count values, and pCumulative as a one-element flag array.
        /// UseLog10 is passed as 0 at both call sites, and a zero return byte is treated as
        /// failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateProductProb_LIBCore", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern Byte LantarioAggregateProductProb_LIBCore(
            out Double rc,
            Double[] x,
            int x_count,
             [MarshalAs(UnmanagedType.LPWStr)]String lpstrFrequency,
            [MarshalAs(UnmanagedType.LPWStr)]String lpstrExposure,
            [MarshalAs(UnmanagedType.LPWStr)]String lpstrLossFraction,
            Int32[] pCumulative = null,
            Int32[] pBoundsMode = null,
            Double[] pMin = null,
            Double[] pMax = null,
            Double[] pShiftValue = null,
            Byte[] error_bufer = null,
            Int32 UseLog10 = 0);

        /// <summary>
        /// The first slot is declared as Reference so that x can be a cell range. The three
        /// distributions follow, then the cumulative flag at index 4 and the extended arguments.
        /// </summary>
        public LantarioAggregateProductProb() {

            functionParameters =
             new ParameterInfo[] {
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Numeric, 0) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Numeric, 0) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false }, //cumulative                
            new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Numeric, ParameterAttributes.OneOrMore) { ConvertEmptyValueToZero = false }};
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType {
            get { return ParameterType.Numeric; }
        }

        bool IFunction.Volatile {
            get { return false; }
        }

        /// <summary>
        /// Set to four because x comes before the three distributions; the cumulative flag is read
        /// at this index.
        /// </summary>
        public static int BaseParametersCount = 4;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            CDistrExtendedParams p = null;

            Double[] x;
            int x_count;
            // Flattens x into a one-dimensional array and its count; if this fails, evaluation
            // stops before any distribution is read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) {
                return "Error: x is not valid";
            }

            String Frequency = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out Frequency))
                return "Error: Frequency Distribution is not valid";

            String Exposure = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[2], out Exposure))
                return "Error: Exposure Distribution is not valid";

            String LossFraction = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[3], out LossFraction))
                return "Error: LossFraction Distribution is not valid";

            var iCumulative = 0;
            if (parameters.Count > BaseParametersCount) {
                Boolean bCumulative = false;
                // A value that GetDefaultArgBool rejects gives the Cumulative error; an accepted
                // one becomes 1 or 0 for the native flag array.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                iCumulative = bCumulative ? 1 : 0;
                if (parameters.Count > BaseParametersCount + 1) {
                    // Built only when arguments follow the cumulative flag, and started at the
                    // flag's own index, just as the sampling function starts at U.
                    p = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!p.ReflectDistribBounds())
                        return p.Error;
                }
            }
            Int32[] args_int32 = new Int32[] { iCumulative };
            byte bCustomFn = 0;
            Double result = 0.0;
            // The shift array is passed only when UseShiftValue is set. The result is returned as
            // is, with no infinity-sentinel mapping.
            if (p == null)
                bCustomFn = LantarioAggregateProductProb_LIBCore(out result, x, x_count, Frequency, Exposure, LossFraction, args_int32, null, null, null, null, error_buffer, 0);
            else {
                bCustomFn = LantarioAggregateProductProb_LIBCore(out result, x, x_count, Frequency, Exposure, LossFraction, args_int32, p.pBoundsMode, p.pMin, p.pMax, p.UseShiftValue ? p.pShift : null, error_buffer, 0);
                p = null;
            }
            if (bCustomFn == 0) {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return result;
        }

        String IFunction.GetName(System.Globalization.CultureInfo culture) {
            return functionName;
        }
        /// <summary>
        /// This class has its own static buffer, shared by all of its instances and evaluations.
        /// </summary>
        private static byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        private String functionName = "LantarioAggregateProductProb";
    }
}
