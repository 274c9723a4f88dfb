/*
 * Exposes a DevExpress spreadsheet function that draws values from a native core library, given
 * three value/probability pairs. Evaluate coerces the six required arguments to doubles, then
 * reads an optional U from the slot at BaseParametersCount. Any arguments after U are handed to
 * CDistrExtendedParams, which can reject them or supply a static value without any native call.
 * The evaluation context decides the output shape: one cell uses the scalar native entry and maps
 * sentinel results to infinity markers, while a range uses the array entry and is filled row by
 * row. Native failures are reported from a static error buffer that both entries write into.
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
    /// Each instance owns its parameter list, but error_buffer and BaseParametersCount are static
    /// and so shared by every instance of this class.
    /// </summary>
    public class LantarioLogLogisticAlt6 : ICustomFunction   
    {
        #region Fields
        /// <summary>
        /// Set in the constructor and returned unchanged by IFunction.Parameters; Evaluate reads
        /// arguments by index in the same order.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioLogLogisticAlt6";
        /// <summary>
        /// Shared by all calls and instances; the native entries write their failure text here, and
        /// ReturnErrorStr reads it only right after a call has returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Six required arguments, so U sits at parameters[6], and 6 is also the offset given to
        /// CDistrExtendedParams; because the field is public and mutable, changing it shifts both
        /// positions at once.
        /// </summary>
        public static int BaseParametersCount = 6;
        #endregion

        #region Core Function
        /// <summary>
        /// Scalar native entry taking three value/probability pairs: it stores one result in rc and
        /// returns 0 on failure. Passing null for the four arrays means no bounds and no shift, and
        /// idTwister is always -1 in the calls below.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogLogisticAlt6_Core(out double rc,
                                                        double value1, // no shift, must be >= 0
                                                        double probability1, // 0 < p1 < 1
                                                        double value2, // no shift, must be >= 0
                                                        double probability2, // 0 < p2 < 1
                                                        double value3, // no shift, must be >= 0
                                                        double probability3, // 0 < p3 < 1
                                                        ref double U, // output, change to NaN if no U passed on
                                                        int[]? pBoundsMode = null,
                                                        double[]? pMin = null,
                                                        double[]? pMax = null,
                                                        double[]? pShiftValue = null,
                                                        int idTwister = -1,
                                                        byte[]? error_bufer = null);
        /// <summary>
        /// Array native entry: writes rc_len results into the caller's rc array in one call, so rc
        /// must hold at least rc_len elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogLogisticAlt6Array_Core(double[] rc,
                                                        int rc_len,
                                                        double value1, // no shift, must be >= 0
                                                        double probability1, // 0 < p1 < 1
                                                        double value2, // no shift, must be >= 0
                                                        double probability2, // 0 < p2 < 1
                                                        double value3, // no shift, must be >= 0
                                                        double probability3, // 0 < p3 < 1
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
        /// Declares eleven scalar arguments: six required (three value/probability pairs) followed
        /// by five optional ones, the first taken as U and the others used as extended distribution
        /// settings.
        /// </summary>
        public LantarioLogLogisticAlt6()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None)
                {
                    // Keeps empty cells from being turned into 0, so a blank argument is not read
                    // as a real zero.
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
        /// Reported as scalar although Evaluate returns a CellValue[,] when the formula spans
        /// several cells.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Scalar; }
        }
        /// <summary>
        /// Marked volatile, so every recalculation of the sheet calls Evaluate again and the native
        /// entries run again rather than a stored value being reused.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Each required argument is coerced in turn, and the first failure returns its own error
        /// string before any later argument is looked at.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            // Remains null when no argument follows U, and that null is what later selects the
            // native calls that pass null bounds and shift arrays.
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

            double value3 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref value3)) // doesn't need to check for NaN as if value is less than zero it will be picked up as an error
                return "Error: value3 is not valid";

            double probability3 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref probability3))
                return "Error: probability3 is not valid";

            // u check
            double U = -1;
            // Entered when at least 7 arguments are given. With exactly 6, U stays -1; with 7,
            // only U is read; a missing U slot leaves it at -1 too, and that value still goes to
            // the native call by reference.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Constructed only for 8 or more arguments, once at least one argument follows
                    // U.
                    distrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds cannot be applied, the error text held by the settings object
                    // becomes the cell result.
                    if (!distrParams.ReflectDistribBounds())
                        return distrParams.Error;

                    // A static value is returned before any native call only when a fixed
                    // generator is allowed as well; otherwise sampling continues.
                    if (distrParams.IsAllowedFixedTwister())
                        if (distrParams.IsStaticValue())
                            return distrParams.GetStaticValue();
                }
            }

            // hRows and hCols receive the dimensions of the range the formula fills, and the
            // returned count decides between the scalar and array paths; a 3x1 range gives 3.
            int hRows, hCols;
            // might need to return an array
            int arrayCount = Utils.GetOutputCellsCount(out hRows, out hCols, ref context);
            byte success = 0;
            // A count of 1 means a single cell, and only this path tests rc against the sentinel
            // values itself.
            if (arrayCount == 1)
            {
                double rc;

                if (distrParams == null)
                {
                    success = LantarioLogLogisticAlt6_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is true; otherwise null is
                    // sent, as in the call without extended settings.
                    success = LantarioLogLogisticAlt6_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    // distrParams is not read after this point, so clearing it leaves rc and the
                    // return value unchanged.
                    distrParams = null;
                }

                // Zero means the native call failed, so rc is ignored. Otherwise the exact
                // comparisons with Double.MaxValue and Double.MinValue run before is_infinity, so
                // those sentinels keep their one-sided markers instead of the general one.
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
                // Length equals arrayCount, which is also passed as rc_len; the loops below read
                // hRows*hCols entries, so the two counts must agree.
                double[] results = new double[arrayCount];

                if (distrParams == null)
                {
                    success = LantarioLogLogisticAlt6Array_Core(results, arrayCount, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    success = LantarioLogLogisticAlt6Array_Core(results, arrayCount, value1, probability1, value2, probability2, value3, probability3, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    distrParams = null;
                }

                if (success == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Values are placed row by row: for a 3x1 range, results[0], results[1] and
                    // results[2] become rows 0, 1 and 2, each converted by return_distrib_value.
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
        /// The culture is ignored, so every locale sees the same function name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return (functionName);
        }
        #endregion
    }
}
