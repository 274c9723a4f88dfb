/*
 * Returns a spreadsheet result computed by a native routine from alpha and beta. Evaluate coerces
 * both base arguments and then reads an optional U. When arguments follow U, it builds a
 * CDistrExtendedParams object that can supply bounds, a shift or a static value that skips the
 * native call. The cell count reported by Utils picks either the scalar core or the array core.
 * Failures from either core are read from a static error buffer that all instances share.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Custom function whose inputs all come from the argument list given to Evaluate.
    /// </summary>
    public class LantarioLogLogisticU : ICustomFunction
    {
        #region Constructor
        /// <summary>
        /// Seven entries: three declared without Optional and four with it. Index 2 is U, and later
        /// indices go to CDistrExtendedParams.
        /// </summary>
        public LantarioLogLogisticU()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo (ParameterType.Double, ParameterAttributes.None)
                {
                    // Empty arguments are not turned into 0, which lets an empty U keep its
                    // default.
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
        /// Scalar core. A 0 return is treated as failure. U is passed by reference, and the bound
        /// and shift arrays are null when no extended parameters exist.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioLogLogistic_Core(out double rc,
                                          double alpha,
                                          double beta,
                                          ref double U,
                                          int[] pBoundsMode = null,
                                          double[] pMin = null,
                                          double[] pMax = null,
                                          double[] pShiftValue = null,
                                          int idTwister = -1,
                                          byte[] error_bufer = null);

        /// <summary>
        /// Array core. It fills rc_len results into rc in one call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioLogLogisticArray_Core(double[] rc,
                                          int rc_len,
                                          double alpha,
                                          double beta,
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
        /// Name reported by both Name and GetName.
        /// </summary>
        string functionName = "LantarioLogLogisticU";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One buffer serves every call of this class; it is read only after a core returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two base arguments, so U sits at index 2 and extended parameters start from there.
        /// </summary>
        public static int BaseParametersCount = 2;
        #endregion Fields

        #region IFunction members
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }
        
        /// <summary>
        /// Non-volatile: the formula recalculates only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Reads alpha and beta, then U and the extended arguments, and returns an error string at
        /// the first invalid argument.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams paramsEx = null;   // necessary to support external controls
            double alpha = 0;
            // coerce_to_double returns false when the argument is not numeric; alpha and beta are
            // checked in that order.
            if (!parameters[0].coerce_to_double(ref alpha))
                return "Error: alpha is not valid";
            double beta = 0;
            if (!parameters[1].coerce_to_double(ref beta))
                return "Error: beta is not valid";
            // Passed to the core as -1.0 whenever U is absent or empty.
            double U = -1.0;
            // Two arguments skip this block. Three set only U, and four or more also create
            // paramsEx.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!parameters[BaseParametersCount].param_is_missing())
                {
                    // A supplied but non-numeric U is rejected instead of defaulting.
                    if (!parameters[BaseParametersCount].coerce_to_double(ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    paramsEx = new CDistrExtendedParams(parameters, BaseParametersCount, false); // NO Constant
                    // If the bounds cannot be applied, the error text is returned.
                    if (!paramsEx.ReflectDistribBounds())
                        return paramsEx.Error;
                    // A static value short-circuits the calculation only when a fixed twister is
                    // allowed.
                    if (paramsEx.IsAllowedFixedTwister())
                        if (paramsEx.IsStaticValue())
                            return paramsEx.GetStaticValue(); // no need to calc stochastic distrib
                }
            }
            int rowsCount = 1, colsCount = 1;
            // Supplies the row and column counts used to shape an array result.
            int totalCellsCount = Utils.GetOutputCellsCount(out rowsCount, out colsCount, ref context);
            byte result = 0;
            // A single output cell takes the scalar path.
            if (totalCellsCount == 1)
            {
                double rc;
                if (paramsEx == null)
                {
                    result = LantarioLogLogistic_Core(out rc,
                        alpha, beta, ref U,
                        null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is true.
                    result = LantarioLogLogistic_Core(out rc,
                    alpha, beta, ref U,
                         paramsEx.pBoundsMode, paramsEx.pMin, paramsEx.pMax, paramsEx.UseShiftValue ? paramsEx.pShift : null, -1, error_buffer);
                    paramsEx = null;
                }
                // 0 from the core means failure, and the message is taken from the shared buffer.
                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Exact MaxValue and MinValue map to signed markers before the general infinity
                // test.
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
            // pResults was sized to totalCellsCount, the same length given as rc_len.
            if (paramsEx == null)
            {
                result = LantarioLogLogisticArray_Core(pResults, totalCellsCount,
                    alpha, beta, ref U,
                    null, null, null, null, -1, error_buffer);
            }
            else
            {
                result = LantarioLogLogisticArray_Core(pResults, totalCellsCount,
                alpha, beta, ref U,
                     paramsEx.pBoundsMode, paramsEx.pMin, paramsEx.pMax, paramsEx.UseShiftValue ? paramsEx.pShift : null, -1, error_buffer);
                paramsEx = null;
            }
            // Failure returns only the error text.
            if (result == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // Filled row-major from one running index. With 2 rows and 2 columns, cell [1,1] reads
            // pResults[3].
            var values = new CellValue[rowsCount, colsCount];
            int resultCellNo = 0;
            for (int i = 0; i < rowsCount; i++)
            {
                // Each value is converted through Utils.return_distrib_value.
                for (int j = 0; j < colsCount; j++)
                    values[i, j] = Utils.return_distrib_value(pResults[resultCellNo++]);
            }
            return values;
        }
        
        /// <summary>
        /// Returns the same name regardless of culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion IFunction members
    }

}
