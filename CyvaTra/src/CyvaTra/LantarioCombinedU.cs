/*
 * Spreadsheet custom function that draws values from a weighted mix of distributions, using an
 * optional U value and optional extended parameters. Evaluate checks the distributions, weights
 * and names, requires all three to have the same length, then reads U. When a fixed twister is
 * allowed and the extended parameters hold a static value, that value is returned without calling
 * native code. Otherwise the size of the calling range decides between the scalar native entry and
 * the array entry. The array entry's flat results are laid out row by row into a grid. Native
 * error text passes through one static buffer that all instances share.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioCombinedU : ICustomFunction
    {
        #region Fields

        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioCombinedU";
        /// <summary>
        /// Static and shared across instances; the native calls fill it on failure, and
        /// Utils.ReturnErrorStr reads it.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index of the U argument; extended parameters follow it.
        /// </summary>
        public static int BaseParametersCount = 3;
        #endregion Fields

        #region External methods
        /// <summary>
        /// Scalar entry: writes one value to rc and returns 0 on failure; U goes in as a
        /// one-element array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioCombined_LIBCore(
        out double rc,
        // we support only simplified INPUT - WITHOUT string input (namess)
        string[] lpstrDistributionArray,
        double[] Weights,
        int DistributionsCount,
        double[] pU = null,
        int idTwister = -1,
        Byte[] error_bufer = null);

        /// <summary>
        /// Array entry: the caller allocates rc with rc_len slots, and the native code fills them.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioCombined_Array_LIBCore(double[] rc, int rc_len,
        string[] lpstrDistributionArray,
        double[] Weights,
        int DistributionsCount,
        double[] pU = null,
        int idTwister = -1,
        Byte[] error_bufer = null);
        #endregion External methods

        public LantarioCombinedU()
        {
            // Slots 0 to 2 are the distributions, weights and names arrays; slot 3 is U; slots 4
            // to 6 are optional extended values.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            string[] distributions;
            if (!Utils.GetDistributionsArrayOnly(parameters[0], out distributions))
                return "Error: Distributions array is not valid";
            if (distributions == null)
                return "Error: Distributions array is not valid";
            int distributionsCount = distributions.Length;

            int weightsCount = 0;
            double[] weights;
            if (!CDigitsArray.InitArray(parameters[1], out weights, out weightsCount, false))
                return "Error: {Weights} array not valid";

            // Names are required here, but they are only used for the length check.
            string[] names;
            if (!Utils.coerce_to_string_array(parameters[2], out names))
                return "Error: Namess array is not valid";
            if (names == null)
                return "Error: Namess array is not valid";
            int namesCount = names.Length;

            if (distributionsCount != namesCount || distributionsCount != weightsCount)
                return "Error: Arrays Distribution, Weights and Names must be of same size";

            // Stays -1 when U is absent or missing, and -1 is passed to the native core unchanged.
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
                    // A static value short-circuits evaluation before any native call.
                    if (extParams.IsAllowedFixedTwister())
                        if (extParams.IsStaticValue())
                            return extParams.GetStaticValue();
                }
            }

            int rows = 1;
            int cols = 1;
            // Reports how many cells the calling formula occupies, and their shape in rows and
            // cols.
            int cellsCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            double[] pU = new double[] { u };
            Byte result = 0;
            // A single-cell caller gets one scalar from the scalar entry; a larger range gets one
            // value per cell.
            if (cellsCount == 1)
            {
                double rc = 0d;
                result = LantarioCombined_LIBCore(out rc, distributions, weights, distributionsCount, pU, -1, error_buffer);
                pU = null;
                if (result == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                // Extreme values are mapped to sheet constants: double.MaxValue becomes
                // INFINITE_POSITIVE, double.MinValue becomes INFINITE_NEGATIVE, and any other
                // infinity becomes INFINITE_ALL.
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
                // Sized to cellsCount, which is the same rc_len the native core is told to fill.
                double[] values = new double[cellsCount];
                result = LantarioCombined_Array_LIBCore(values, cellsCount, distributions, weights, distributionsCount, pU, -1, error_buffer);
                pU = null;
                if (result == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                // Filled row-major: in a 2×3 range, values[0..2] fill row 0 and values[3..5] fill
                // row 1. This relies on rows × cols equalling cellsCount.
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
