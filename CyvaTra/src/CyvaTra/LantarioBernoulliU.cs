/*
 * Exposes a spreadsheet custom function that reads p, an optional U and up to four more arguments,
 * then asks a native routine for one value or a block of values. Evaluate coerces the arguments
 * and hands everything after U to CDistrExtendedParams. It then chooses the scalar or the array
 * native call from the size of the output range. A native call signals failure with a zero return
 * byte and writes text into the shared error_buffer, which Utils turns into the returned error
 * string.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// The spreadsheet engine finds this function by Name, reads Parameters, ReturnType and
    /// Volatile, and calls Evaluate to get the cell result.
    /// </summary>
    public class LantarioBernoulliU : ICustomFunction
    {
        /// <summary>
        /// Six numeric slots: p and U, then four optional ones for CDistrExtendedParams;
        /// ConvertEmptyValueToZero is off so an empty cell arrives as missing rather than 0, which
        /// lets param_is_missing keep U at its default.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBernoulliU";

        /// <summary>
        /// Count of leading distribution arguments and also the index where U is read, so with 1
        /// here U is parameters[1] and the extended block starts right after it.
        /// </summary>
        public static int BaseParametersCount = 1;

        public LantarioBernoulliU()
        {
            // Initializing parameters array
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                 // extended parameters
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
        /// Scalar entry point: a return byte of 0 means failure, and the result comes back through
        /// rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBernoulli_Core(out double rc, double p, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: fills the first rc_len slots of rc in one call with the same
        /// arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBernoulliArray_Core(double[] rc, int rc_len, double p, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// A single 400-byte buffer shared by every call in this class; each native call gets it to
        /// write error text, which Utils.ReturnErrorStr reads back when the call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[50 * 8]; // assume error string can afford being this many chars




        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }



        /// <summary>
        /// False, so the engine recomputes this cell only when its inputs change, not on every
        /// recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }



        /// <summary>
        /// Returns an error string at the first argument that fails, an early static value from the
        /// extended arguments, or the native result as a number or as an array.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            double p = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref p))
                return "Error: p is not valid";

            // -1.0 is the value the native call receives whenever U is not supplied or its cell is
            // empty.
            double U = -1.0;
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
                    // Built only when at least one argument follows U, that is with three or more
                    // arguments here; the base count tells it where the extended block begins.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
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
            // Reads the size of the formula's output range; a single-cell formula gives 1 and
            // takes the scalar path, and a larger range takes the array path.
            int cellsCount = Utils.GetOutputCellsCount(out rows, out columns, ref context);
            byte success = 0;

            if (cellsCount == 1)
            {
                double rc = 0.0;
                if (extParams == null)
                    success = LantarioBernoulli_Core(out rc, p, ref U, null, null, null, null, -1, error_buffer);
                else
                    success = LantarioBernoulli_Core(out rc, p, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);

                if (success == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                // The two extreme doubles are tested first so each gets its own Utils marker; only
                // other values reach the is_infinity test.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }

            double[] values = new double[cellsCount];
            if (extParams == null)
                success = LantarioBernoulliArray_Core(values, cellsCount, p, ref U, null, null, null, null, -1, error_buffer);
            else
                success = LantarioBernoulliArray_Core(values, cellsCount, p, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);

            if (success == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            CellValue[,] result = new CellValue[rows, columns];
            int index = 0;
            // values is read in row-major order: for a 2 by 3 range, values[0..2] fill row 0 and
            // values[3..5] fill row 1, each passed through return_distrib_value.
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
