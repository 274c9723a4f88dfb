/*
 * Spreadsheet custom function that applies a deductible, a maximum limit and a Zeros flag to one
 * distribution expression through the native LantarioDeduct cores. Each numeric option is wrapped
 * in a one-element array for the native call and defaults to 0 when omitted. U and the extended
 * parameters are read the same way as in LantarioCombinedU, including the early return of a static
 * value. When extended parameters exist, their bounds mode, minimum, maximum and optional shift
 * are passed to the native call; otherwise those arguments are null. The function is volatile, so
 * the sheet recalculates it on every pass.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Model risk function LantarioDeduct
    /// </summary>
    public class LantarioDeduct : ICustomFunction
    {
        #region Fields

        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioDeduct";
        /// <summary>
        /// Static buffer shared by all instances; the native calls write error text into it when
        /// they return 0.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index of U; slots after it are extended parameters.
        /// </summary>
        public static int BaseParametersCount = 4;
        #endregion Fields

        #region External methods
        /// <summary>
        /// Scalar entry: pBoundsMode, pMin, pMax and pShiftValue may be null when no extended
        /// parameters are given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioDeduct_LIBCore(
        out double rc,
         string Distr,
		 double[] Deductible, double[] MaxLimit,
         int[] Zeros,
         double[] pU = null,
         int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
         double[] pShiftValue = null,
         int idTwister = -1,
         Byte[] error_bufer = null);
        /// <summary>
        /// Array entry: fills rc_len caller-allocated values.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioDeduct_Array_LIBCore(double[] rc, int rc_len,
        string Distr,
        double[] Deductible, double[] MaxLimit,
        int[] Zeros,
        double[] pU = null,
        int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null,
        double[] pShiftValue = null,
        int idTwister = -1,
        Byte[] error_bufer = null);
        #endregion External methods

        public LantarioDeduct()
        {
            // Nine slots: the required distribution, then Deductible, MaxLimit, Zeros, U, and four
            // optional extended values from index 5.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            // Volatile, unlike LantarioDeductObject, so the result is recomputed on every
            // recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            string distribution = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out distribution))
                return "Error: Distribution is not valid";

            // Left at 0 when the argument is absent or missing.
            double[] deductible = new double[1];
            // A count of at least 2 guarantees that parameters[1] exists.
            if (parameters.Count >= 2)
            {
                if (!Utils.param_is_missing(parameters[1]))
                    if (!Utils.coerce_to_double(parameters[1], ref deductible[0]))
                        return "Error: Deductible is not valid";
            }

            // Also defaults to 0 when MaxLimit is absent or missing.
            double[] maxLimit = new double[1];
            if (parameters.Count >= 3)
            {
                if (!Utils.param_is_missing(parameters[2]))
                    if (!Utils.coerce_to_double(parameters[2], ref maxLimit[0]))
                        return "Error: MaxLimit is not valid";
            }

            // Becomes 1 only when the Zeros argument converts to true; otherwise it stays 0.
            int[] zeros = new int[1];
            if (parameters.Count >= 4)
            {
                bool zerosValue = false;
                if (!Utils.GetDefaultArgBool(parameters[3], ref zerosValue))
                    return "Error: Zeros is not valid";
                zeros[0] = zerosValue ? 1 : 0;
            }

            // Passed to native code as -1 when U is omitted.
            double u = -1d;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref u))
                        return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;
                    // A static value is returned before any native call is made.
                    if (extParams.IsAllowedFixedTwister())
                        if (extParams.IsStaticValue())
                            return extParams.GetStaticValue();
                }
            }

            int rows = 1;
            int cols = 1;
            // The size of the calling range selects the scalar or the array entry below.
            int cellsCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            double[] pU = new double[] { u };
            Byte result = 0;
            if (cellsCount == 1)
            {
                double rc = 0d;
                // Without extended parameters, the bounds and shift arguments go to native code as
                // null.
                if (extParams == null)
                {
                    result = LantarioDeduct_LIBCore(out rc, distribution, deductible, maxLimit, zeros, pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise it is
                    // null.
                    result = LantarioDeduct_LIBCore(out rc, distribution, deductible, maxLimit, zeros, pU, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }
                pU = null;
                if (result == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                // Same mapping as in LantarioCombinedU: MaxValue and MinValue become the sheet's
                // positive and negative infinity, and other infinities become INFINITE_ALL.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }
            else
            {
                // Holds exactly cellsCount results, matching the rc_len passed to the native core.
                double[] values = new double[cellsCount];
                if (extParams == null)
                {
                    result = LantarioDeduct_Array_LIBCore(values, cellsCount, distribution, deductible, maxLimit, zeros, pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result = LantarioDeduct_Array_LIBCore(values, cellsCount, distribution, deductible, maxLimit, zeros, pU, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }
                pU = null;
                if (result == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                // The flat result is spread across the range row by row, in the same order as
                // LantarioCombinedU.
                CellValue[,] cells = new CellValue[rows, cols];
                int index = 0;
                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < cols; col++)
                        cells[row, col] = Utils.return_distrib_value(values[index++]);
                }
                return cells;
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
