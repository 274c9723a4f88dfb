/*
 * Exposes a spreadsheet custom function that takes n, alpha and beta, an optional U and up to four
 * more arguments, and returns native-computed values for one cell or a block of cells. Evaluate
 * coerces the three leading numbers, reads U when present, and lets CDistrExtendedParams validate
 * the remaining arguments or end evaluation early with a static value. Depending on the output
 * range size it calls the scalar or the array native routine, both of which share one static
 * error_buffer for failure text. A single result has extreme values mapped to Utils infinity
 * markers, and multiple results are laid out row-major into a CellValue grid.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioBetaBinomialU : ICustomFunction
    {
        /// <summary>
        /// Eight numeric slots: n, alpha, beta, U, then four optional ones; ConvertEmptyValueToZero
        /// is false so that blank cells can be told apart from 0.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBetaBinomialU";

        /// <summary>
        /// Both the count of leading arguments and the index of U: U is parameters[3] and extended
        /// arguments begin at parameters[4].
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioBetaBinomialU()
        {
            // Initializing parameters array
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 // extended parameters
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        #region ICustomFunction Members

        public string Name
        {
            get { return functionName; }
        }

        #endregion // ICustomFunction Members

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Returns 0 on failure after writing text to error_bufer; on success the value is in rc,
        /// and U is passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaBinomial_Core(out double rc, double n, double alpha, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Fills the first rc_len slots of rc from the same arguments in one call; rc must have at
        /// least that many slots.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaBinomialArray_Core(double[] rc, int rc_len, double n, double alpha, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// One 400-byte error buffer shared by every call of this class and passed to each native
        /// call.
        /// </summary>
        private static byte[] error_buffer = new byte[50 * 8]; // assume error string can afford being this many chars




        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }



        /// <summary>
        /// False: the engine recomputes the cell only when its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }



        /// <summary>
        /// The first invalid argument wins: n is checked before alpha and beta, and only its
        /// message is returned.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            double n = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";

            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            // The native side gets -1.0 for U unless a fourth argument is supplied and non-empty.
            double U = -1.0;
            // True once the U slot exists, that is with four or more arguments; with three, U and
            // the extended block are skipped.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // U is mostly missing in any case
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // process extended parameters (greater only by some parameters than at the start)
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Needs at least five arguments, one past U; given the base count, it reads
                    // the extended block that follows U.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Bounds that fail validation stop evaluation here and return extParams.Error.
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;
                    // stop computation if the fixed twister mode is requested and not possible
                    if (extParams.IsAllowedFixedTwister())
                        if (extParams.IsStaticValue())
                            return extParams.GetStaticValue();
                }
            }

            int rows = 1;
            int columns = 1;
            // Sets rows and columns from the formula's output range and returns the cell count
            // that picks the path below.
            int cellsCount = Utils.GetOutputCellsCount(out rows, out columns, ref context);
            byte success = 0;

            if (cellsCount == 1)
            {
                double rc = 0.0;
                if (extParams == null)
                    success = LantarioBetaBinomial_Core(out rc, n, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                else
                    success = LantarioBetaBinomial_Core(out rc, n, alpha, beta, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);

                // A zero return byte means the native call failed, so its message is read from
                // error_buffer.
                if (success == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                // Extreme doubles are tested before is_infinity so that each gets its own marker;
                // any other value reaching is_infinity is reported as INFINITE_ALL.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }

            // The whole range is produced in one native call into values, which is sized to
            // cellsCount.
            double[] values = new double[cellsCount];
            if (extParams == null)
                success = LantarioBetaBinomialArray_Core(values, cellsCount, n, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
            else
                success = LantarioBetaBinomialArray_Core(values, cellsCount, n, alpha, beta, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);

            // A failure here discards any partial values and returns only the error text.
            if (success == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            CellValue[,] result = new CellValue[rows, columns];
            int index = 0;
            // Fills the grid row-major, so with 2 rows and 2 columns, values[2] goes to
            // result[1,0] and values[3] to result[1,1].
            for (int row = 0; row < rows; row++)
                for (int column = 0; column < columns; column++)
                    result[row, column] = Utils.return_distrib_value(values[index++]);
            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion // IFunction Members
    }
}
