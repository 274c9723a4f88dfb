/*
 * Exposes a DevExpress spreadsheet function that draws values from a native core library, given
 * two value/probability pairs and a minimum. Evaluate coerces the five required arguments to
 * doubles and reads an optional U from the slot at BaseParametersCount. Any further arguments go
 * to CDistrExtendedParams, which may return a fixed value before any native call is made. It then
 * asks the evaluation context how many output cells to fill: one cell uses the scalar native entry
 * and maps sentinel results to infinity markers, while several cells use the array entry and are
 * laid out row by row. When a native call fails, the error text is read from the static
 * error_buffer that both entries write into.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// The spreadsheet uses an instance of this class; each instance builds its own parameter list,
    /// but error_buffer and BaseParametersCount are static and shared by every instance.
    /// </summary>
    public class LantarioLogLogisticAlt : ICustomFunction   
    {
        #region Fields
        /// <summary>
        /// Built once in the constructor and returned by IFunction.Parameters; its order fixes
        /// which index Evaluate reads for each argument.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioLogLogisticAlt";
        /// <summary>
        /// Static, so every instance and every call hands this same buffer to the native entries;
        /// ReturnErrorStr reads it only right after a call has returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of required arguments, and also the index of the optional U argument: with 5, U
        /// is parameters[5]. It is also the offset given to CDistrExtendedParams, and it is public
        /// and not readonly, so changing it moves both.
        /// </summary>
        public static int BaseParametersCount = 5;
        #endregion

        #region Core Function
        /// <summary>
        /// Scalar native entry: writes one result into rc and returns a byte where 0 means failure,
        /// with the message left in the supplied buffer; null arrays mean no bounds and no shift,
        /// and every call here passes idTwister -1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogLogisticAlt_Core(out double rc,
                                                        double value1, // no shift, must be >= 0
                                                        double probability1, // 0 < p1 < 1
                                                        double value2, // no shift, must be >= 0
                                                        double probability2, // 0 < p2 < 1
                                                        double minimum, // no shift, must be >= 0
                                                        ref double U, // output, change to NaN if no U passed on
                                                        int[]? pBoundsMode = null,
                                                        double[]? pMin = null,
                                                        double[]? pMax = null,
                                                        double[]? pShiftValue = null,
                                                        int idTwister = -1,
                                                        byte[]? error_bufer = null);
        /// <summary>
        /// Array native entry: fills rc with rc_len results in one call, so the caller must
        /// allocate rc with at least rc_len elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogLogisticAltArray_Core(double[] rc,
                                                        int rc_len,
                                                        double value1, // no shift, must be >= 0
                                                        double probability1, // 0 < p1 < 1
                                                        double value2, // no shift, must be >= 0
                                                        double probability2, // 0 < p2 < 1
                                                        double minimum, // no shift, must be >= 0
                                                        ref double U, // output, change to NaN if no U passed on
                                                        int[]? pBoundsMode = null,
                                                        double[]? pMin = null,
                                                        double[]? pMax = null,
                                                        double[]? pShiftValue = null,
                                                        int idTwister = -1,
                                                        byte[]? error_bufer = null);

        #endregion

        #region Public Methods
        /// <summary>
        /// Declares ten scalar arguments: five required (value1, probability1, value2,
        /// probability2, minimum) and five optional ones, the first read as U and the rest handed
        /// to CDistrExtendedParams.
        /// </summary>
        public LantarioLogLogisticAlt()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None)
                {
                    // With this false, an empty cell is not passed in as 0, so a blank argument is
                    // not read as a valid zero.
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
            };
        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        /// <summary>
        /// Declared scalar, yet Evaluate returns a CellValue[,] when the formula covers more than
        /// one cell.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Scalar; }
        }
        /// <summary>
        /// Volatile, so the spreadsheet recalculates this function on every recalculation and calls
        /// the native entries again instead of reusing a cached value.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Checks arguments in positional order and returns an error string at the first one that
        /// cannot be coerced, so later arguments are not examined after a failure.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            // Stays null unless at least one argument follows U; later null checks use it to
            // choose the native call that passes no bounds or shift arrays.
            CDistrExtendedParams distrParams = null;

            double value1 = 0;
            if (!Utils.coerce_to_double(parameters[0], ref value1)) // doesn't need to check for NaN as if value is less than zero it will be picked up as an error
                return "Error: value1 is not valid";

            double probability1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref probability1))
                return "Error: probability1 is not valid";

            double value2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref value2)) // doesn't need to check for NaN as if value is less than zero it will be picked up as an error
                return "Error: value2 is not valid";

            double probability2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref probability2))
                return "Error: probability2 is not valid";

            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[4], ref minimum)) // doesn't need to check for NaN as if value is less than zero it will be picked up as an error
                return "Error: minimum is not valid";

            // u check
            double U = -1;
            // True when there are at least 6 arguments. With exactly 5, U keeps its initial -1 and
            // no extended settings are built; with 6, only U is read; a present but missing U slot
            // also leaves U at -1.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when 7 or more arguments are given, that is, when something
                    // follows the U slot.
                    distrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result ends evaluation and returns the error text that the settings
                    // object holds.
                    if (!distrParams.ReflectDistribBounds())
                        return distrParams.Error;

                    // When a fixed generator is allowed and the settings describe a static value,
                    // that value is returned and neither native entry is called.
                    if (distrParams.IsAllowedFixedTwister())
                        if (distrParams.IsStaticValue())
                            return distrParams.GetStaticValue();
                }
            }

            // GetOutputCellsCount reports the size of the range the formula fills and sets hRows
            // and hCols, which later shape the array result; a 2x3 range yields 6 results.
            int hRows, hCols;
            // might need to return an array
            int arrayCount = Utils.GetOutputCellsCount(out hRows, out hCols, ref context);
            byte success = 0;
            // A single cell takes the scalar path, the only path that checks for sentinel values
            // itself; a range relies on return_distrib_value for each element.
            if (arrayCount == 1)
            {
                double rc;

                if (distrParams == null)
                {
                    success = LantarioLogLogisticAlt_Core(out rc, value1, probability1, value2, probability2, minimum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is forwarded only when UseShiftValue is set; otherwise the native
                    // side gets null for the shift, as in the call without extended settings.
                    success = LantarioLogLogisticAlt_Core(out rc, value1, probability1, value2, probability2, minimum, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    // Nothing below reads distrParams, so dropping the reference here does not
                    // affect rc.
                    distrParams = null;
                }

                // A zero byte is the native failure signal, and rc is not inspected then. The
                // exact MaxValue and MinValue comparisons come before is_infinity, so those two
                // sentinels get their one-sided markers.
                if (success == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                else if (rc == Double.MaxValue) // meaning the distribution result is positive infinite (no negative values)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == Double.MinValue) // meaning the distribution result is negative infinite (no positive values)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc)) // meaning the distribution result could be positive or negative infinite)
                    return Utils.INFINITE_ALL;
                else
                    return rc;
            }
            else // an array
            {
                // Sized to arrayCount, which is also passed as rc_len, so the native entry writes
                // as many values as the loop reads, provided arrayCount equals hRows*hCols.
                double[] results = new double[arrayCount];

                if (distrParams == null)
                {
                    success = LantarioLogLogisticAltArray_Core(results, arrayCount, value1, probability1, value2, probability2, minimum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    success = LantarioLogLogisticAltArray_Core(results, arrayCount, value1, probability1, value2, probability2, minimum, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    distrParams = null;
                }

                if (success == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Filled row by row: for a 2x3 range, results[0..2] go into row 0 and
                    // results[3..5] into row 1, each one passed through return_distrib_value.
                    CellValue[,] returnArray = new CellValue[hRows, hCols];
                    int arrayPos = 0;
                    for (int hRow = 0; hRow < hRows; hRow++)
                    {
                        for (int hCol = 0; hCol < hCols; hCol++)
                            returnArray[hRow, hCol] = Utils.return_distrib_value(results[arrayPos++]);
                    }                       
                    return returnArray;
                }
            }
        }

        /// <summary>
        /// Returns the same name for every culture, so the function name is not localized.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return (functionName);
        }
        #endregion
    }
}
