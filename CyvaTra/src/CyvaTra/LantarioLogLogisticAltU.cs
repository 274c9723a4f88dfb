/*
 * Returns a spreadsheet result computed natively from two value/probability pairs and a minimum.
 * Evaluate coerces the five base arguments in order and stops at the first failure. It then reads
 * an optional U and, when more arguments follow, a CDistrExtendedParams object that can supply
 * bounds, a shift or a static value. The number of cells the formula covers, taken from Utils,
 * decides between the single-value and the array core. Both cores report failures through a static
 * buffer that all instances share.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Custom spreadsheet function whose per-call inputs all come from Evaluate's argument list.
    /// </summary>
    public class LantarioLogLogisticAltU : ICustomFunction
    {
        #region Constructor
        /// <summary>
        /// Ten entries: six declared without Optional and four with it. Index 5 is read as U, and
        /// later indices are read by CDistrExtendedParams.
        /// </summary>
        public LantarioLogLogisticAltU()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo (ParameterType.Double, ParameterAttributes.None)
                {
                    // An empty argument is not converted to 0, so a blank minimum or U stays
                    // distinguishable from zero.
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
        /// Scalar core. Evaluate treats a 0 return as failure. U is passed by reference, and the
        /// four trailing arrays are null unless extended parameters were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioLogLogisticAlt_Core(out double rc,
                                          double value1,
                                          double probability1,
                                          double value2,
                                          double probability2,
                                          double minimum,
                                          ref double U,
                                          int[] pBoundsMode = null,
                                          double[] pMin = null,
                                          double[] pMax = null,
                                          double[] pShiftValue = null,
                                          int idTwister = -1,
                                          byte[] error_bufer = null);

        /// <summary>
        /// Array variant. It writes rc_len results into rc, which Evaluate sizes to exactly that
        /// length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioLogLogisticAltArray_Core(double[] rc,
                                          int rc_len,
                                          double value1,
                                          double probability1,
                                          double value2,
                                          double probability2,
                                          double minimum,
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
        /// Registered function name, returned by Name and GetName alike.
        /// </summary>
        string functionName = "LantarioLogLogisticAltU";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Shared by every call of this class. It is read through Utils.ReturnErrorStr only when a
        /// core returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Five base arguments; the same number serves as U's index and as the offset for
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 5;
        #endregion Fields

        #region IFunction members
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }
        
        /// <summary>
        /// Not volatile, so the engine does not recalculate it on every pass.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Argument order is value1, probability1, value2, probability2, minimum, then U and the
        /// extended arguments. Any coercion failure returns a message naming the argument.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams paramsEx = null;   // necessary to support external controls
            double value1 = 0;
            // A false return from coerce_to_double means the argument could not be read as a
            // number.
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
            double minimum = 0;
            if (!parameters[4].coerce_to_double(ref minimum))
                return "Error: minimum is not valid";
            // Stays at -1.0 unless a non-empty U is supplied.
            double U = -1.0;
            // Six arguments mean only U is present. Seven or more also create paramsEx, and five
            // leave both U and paramsEx untouched.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!parameters[BaseParametersCount].param_is_missing())
                {
                    // A non-empty U that cannot be coerced is an error rather than falling back to
                    // -1.0.
                    if (!parameters[BaseParametersCount].coerce_to_double(ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    paramsEx = new CDistrExtendedParams(parameters, BaseParametersCount, false); // NO Constant
                    // Bounds that fail to apply end the call with the object's error text.
                    if (!paramsEx.ReflectDistribBounds())
                        return paramsEx.Error;
                    // A static value is returned directly only when both checks hold; the native
                    // code is then never reached.
                    if (paramsEx.IsAllowedFixedTwister())
                        if (paramsEx.IsStaticValue())
                            return paramsEx.GetStaticValue(); // no need to calc stochastic distrib
                }
            }
            int rowsCount = 1, colsCount = 1;
            // Utils supplies the range size; row and column counts are used only on the array
            // path.
            int totalCellsCount = Utils.GetOutputCellsCount(out rowsCount, out colsCount, ref context);
            byte result = 0;
            // Exactly one cell returns a scalar.
            if (totalCellsCount == 1)
            {
                double rc;
                if (paramsEx == null)
                {
                    result = LantarioLogLogisticAlt_Core(out rc,
                        value1, probability1, value2, probability2, minimum, ref U,
                        null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is included only when UseShiftValue is true.
                    result = LantarioLogLogisticAlt_Core(out rc,
                    value1, probability1, value2, probability2, minimum, ref U,
                         paramsEx.pBoundsMode, paramsEx.pMin, paramsEx.pMax, paramsEx.UseShiftValue ? paramsEx.pShift : null, -1, error_buffer);
                    paramsEx = null;
                }
                // 0 signals failure; the text comes from the shared buffer.
                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The exact MaxValue and MinValue checks come first, so only other infinite values
                // reach the INFINITE_ALL case.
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
            // The result buffer length equals the rc_len argument, so the core writes into exactly
            // totalCellsCount slots.
            if (paramsEx == null)
            {
                result = LantarioLogLogisticAltArray_Core(pResults, totalCellsCount,
                    value1, probability1, value2, probability2, minimum, ref U,
                    null, null, null, null, -1, error_buffer);
            }
            else
            {
                result = LantarioLogLogisticAltArray_Core(pResults, totalCellsCount,
                value1, probability1, value2, probability2, minimum, ref U,
                     paramsEx.pBoundsMode, paramsEx.pMin, paramsEx.pMax, paramsEx.UseShiftValue ? paramsEx.pShift : null, -1, error_buffer);
                paramsEx = null;
            }
            // A failed array call returns only the error text, with no partial grid.
            if (result == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // Fills the grid row by row from a single index. For 3 rows and 2 columns, cell [2,1]
            // reads pResults[5], so rows times columns must stay within totalCellsCount.
            var values = new CellValue[rowsCount, colsCount];
            int resultCellNo = 0;
            for (int i = 0; i < rowsCount; i++)
            {
                // Each element passes through Utils.return_distrib_value instead of the scalar
                // path's explicit infinity checks.
                for (int j = 0; j < colsCount; j++)
                    values[i, j] = Utils.return_distrib_value(pResults[resultCellNo++]);
            }
            return values;
        }
        
        /// <summary>
        /// The name does not depend on the culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion IFunction members
    }

}
