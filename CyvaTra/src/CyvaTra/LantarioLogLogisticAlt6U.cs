/*
 * Computes a spreadsheet result from three value/probability pairs by calling a native routine in
 * ModelRisk_CoreForLIB.dll. The DevExpress engine calls Evaluate, which works in a fixed order. It
 * reads the six base arguments as doubles, then an optional U, and then, if more arguments follow,
 * a CDistrExtendedParams object that supplies bounds and a shift or a ready static value. Evaluate
 * then asks Utils how many cells the formula fills. It calls the single-value core for one cell
 * and the array core otherwise. Both cores report failures through one static error buffer that
 * every instance of the class shares.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Registered with the spreadsheet as a custom function. Apart from the static error buffer,
    /// every value used in a call is read fresh in Evaluate.
    /// </summary>
    public class LantarioLogLogisticAlt6U : ICustomFunction
    {
        #region Constructor
        /// <summary>
        /// Builds the argument list once; the engine reads it through IFunction.Parameters. The
        /// first seven of the eleven entries are declared without Optional and the last four with
        /// it; Evaluate treats index 6 as U and the entries after it as extended parameters.
        /// </summary>
        public LantarioLogLogisticAlt6U()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo (ParameterType.Double, ParameterAttributes.None)
                {
                    // Keeps an empty argument from being turned into 0 before Evaluate sees it, so
                    // a blank cell is not passed on as a valid zero.
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo (ParameterType.Double, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo (ParameterType.Double, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo (ParameterType.Double, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo (ParameterType.Double, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo (ParameterType.Double, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo (ParameterType.Double, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo (ParameterType.Double, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo (ParameterType.Double, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo (ParameterType.Double, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo (ParameterType.Double, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                }
            };
        }
        #endregion Constructor

        #region extern "C"

        /// <summary>
        /// Single-value core. The caller treats a return of 0 as failure and any other value as
        /// success, with the result in rc. U goes by reference, so the native side may change it.
        /// When no extended parameters exist, Evaluate passes null for the four arrays and -1 for
        /// idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioLogLogisticAlt6_Core(out double rc,
                                          double value1,
                                          double probability1,
                                          double value2,
                                          double probability2,
                                          double value3,
                                          double probability3,
                                          ref double U,
                                          int[] pBoundsMode = null,
                                          double[] pMin = null,
                                          double[] pMax = null,
                                          double[] pShiftValue = null,
                                          int idTwister = -1,
                                          byte[] error_bufer = null);

        /// <summary>
        /// Array core. It fills rc with rc_len results in one call; Evaluate always passes a buffer
        /// allocated with exactly rc_len elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioLogLogisticAlt6Array_Core(double[] rc,
                                          int rc_len,
                                          double value1,
                                          double probability1,
                                          double value2,
                                          double probability2,
                                          double value3,
                                          double probability3,
                                          ref double U,
                                          int[] pBoundsMode = null,
                                          double[] pMin = null,
                                          double[] pMax = null,
                                          double[] pShiftValue = null,
                                          int idTwister = -1,
                                          byte[] error_bufer = null);

        #endregion extern "C"

        #region Fields
        /// <summary>
        /// Name under which the function is registered; both Name and GetName return it.
        /// </summary>
        string functionName = "LantarioLogLogisticAlt6U";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static, so all instances and all calls of this class share one buffer.
        /// Utils.ReturnErrorStr reads it only after a core call has returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Count of leading base arguments. It is also the index of the U argument and the offset
        /// handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 6;
        #endregion Fields

        #region IFunction members
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }
        
        /// <summary>
        /// Non-volatile, so the engine recalculates the formula only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Returns an error string at the first argument that fails to coerce. Otherwise it returns
        /// either a scalar or a CellValue grid shaped like the calling range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams paramsEx = null;   // necessary to support external controls
            double value1 = 0;
            // coerce_to_double writes into the ref variable and returns false on failure; each
            // base argument follows this pattern.
            if (!parameters[0].coerce_to_double(ref value1))
                return "Error: value1 is not valid";
            double probability1 = 0;
            if (!parameters[1].coerce_to_double(ref probability1))
                return "Error: probability1 is not valid";
            double value2 = 0;
            if (!parameters[2].coerce_to_double(ref value2))
                return "Error: value2 is not valid";
            double probability2 = 0;
            if (!parameters[3].coerce_to_double(ref probability2))
                return "Error: probability2 is not valid";
            double value3 = 0;
            if (!parameters[4].coerce_to_double(ref value3))
                return "Error: value3 is not valid";
            double probability3 = 0;
            if (!parameters[5].coerce_to_double(ref probability3))
                return "Error: probability3 is not valid";
            // -1.0 is what the core receives when U is omitted or left empty.
            double U = -1.0;
            // With exactly six arguments this block is skipped and paramsEx stays null. With
            // seven, only U is read. With eight or more, the extended parameters are parsed as
            // well.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // An empty U keeps the -1.0 default; a non-empty U that fails coercion ends the
                // call with an error.
                if (!parameters[BaseParametersCount].param_is_missing())
                {
                    if (!parameters[BaseParametersCount].coerce_to_double(ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    paramsEx = new CDistrExtendedParams(parameters, BaseParametersCount, false); // NO Constant
                    // A false return ends evaluation with the error text the extended-parameter
                    // object holds.
                    if (!paramsEx.ReflectDistribBounds())
                        return paramsEx.Error;
                    // Both checks must pass before the static value is returned; in that case the
                    // native code is never called.
                    if (paramsEx.IsAllowedFixedTwister())
                        if (paramsEx.IsStaticValue())
                            return paramsEx.GetStaticValue(); // no need to calc stochastic distrib
                }
            }
            int rowsCount = 1, colsCount = 1;
            // rowsCount and colsCount shape the array result below, and totalCellsCount selects
            // the path.
            int totalCellsCount = Utils.GetOutputCellsCount(out rowsCount, out colsCount, ref context);
            byte result = 0;
            // One cell gets a plain double; any other count takes the array path.
            if (totalCellsCount == 1)
            {
                double rc;
                if (paramsEx == null)
                {
                    // Without extended parameters, the bound, limit and shift arrays are all null.
                    result = LantarioLogLogisticAlt6_Core(out rc,
                        value1, probability1, value2, probability2, value3, probability3, ref U,
                        null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is passed only when UseShiftValue is set; otherwise the core receives
                    // null for the shift.
                    result = LantarioLogLogisticAlt6_Core(out rc,
                    value1, probability1, value2, probability2, value3, probability3, ref U,
                         paramsEx.pBoundsMode, paramsEx.pMin, paramsEx.pMax, paramsEx.UseShiftValue ? paramsEx.pShift : null, -1, error_buffer);
                    paramsEx = null;
                }
                // The core signals failure with 0, and the message comes from the shared buffer.
                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // MaxValue and MinValue are tested before the generic infinity check. They map to
                // the signed markers, and only other infinite results become INFINITE_ALL.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;

                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;

                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }

            // return an array result
            double[] pResults = new double[totalCellsCount];
            // pResults holds exactly totalCellsCount slots, which matches the rc_len given to the
            // array core.
            if (paramsEx == null)
            {
                result = LantarioLogLogisticAlt6Array_Core(pResults, totalCellsCount,
                    value1, probability1, value2, probability2, value3, probability3, ref U,
                    null, null, null, null, -1, error_buffer);
            }
            else
            {
                result = LantarioLogLogisticAlt6Array_Core(pResults, totalCellsCount,
                value1, probability1, value2, probability2, value3, probability3, ref U,
                     paramsEx.pBoundsMode, paramsEx.pMin, paramsEx.pMax, paramsEx.UseShiftValue ? paramsEx.pShift : null, -1, error_buffer);
                paramsEx = null;
            }
            // The same failure rule as the scalar path applies, and no partial array is returned.
            if (result == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // Cells are filled in row-major order from one running index. With 2 rows and 3
            // columns, cell [1,0] takes pResults[3] and cell [1,2] takes pResults[5], so the
            // rows-by-columns product must not exceed totalCellsCount.
            var values = new CellValue[rowsCount, colsCount];
            int resultCellNo = 0;
            for (int i = 0; i < rowsCount; i++)
            {
                // Array elements go through Utils.return_distrib_value, while the scalar path
                // applies its own MaxValue, MinValue and infinity checks.
                for (int j = 0; j < colsCount; j++)
                    values[i, j] = Utils.return_distrib_value(pResults[resultCellNo++]);
            }
            return values;
        }
        
        /// <summary>
        /// Ignores the culture and returns the same name for every locale.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion IFunction members
    }

}
