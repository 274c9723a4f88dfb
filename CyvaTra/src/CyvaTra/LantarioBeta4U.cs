/*
 * Exposes a spreadsheet custom function that takes alpha, beta, minimum and maximum, an optional U
 * and up to four more arguments, and gets one value or a block of values from a native routine.
 * Evaluate checks the four leading numbers in order, reads U, and passes any later arguments to
 * CDistrExtendedParams, which can reject them or supply a static value before any native call. The
 * output range decides between the scalar and the array native entry point. Both report failure
 * through a zero byte and the shared error_buffer, and their results come back as a number or as a
 * rows by columns array.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioBeta4U : ICustomFunction
    {
        /// <summary>
        /// Nine numeric slots: the four distribution values, U, then four optional extended ones;
        /// empty cells are not turned into 0, so a blank U cell counts as missing.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBeta4U";

        /// <summary>
        /// Doubles as the index of U, so U is parameters[4] and extended arguments start at index
        /// 5; changing it moves both.
        /// </summary>
        public static int BaseParametersCount = 4;

        public LantarioBeta4U()
        {
            // Initializing parameters array
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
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
        /// The four values must be passed in the same order Evaluate reads them; every call here
        /// also passes all trailing arguments explicitly, with -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBeta4_Core(out double rc, double alpha, double beta, double minimum, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Same argument list as the scalar form, preceded by the output array and the number of
        /// slots to fill.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBeta4Array_Core(double[] rc, int rc_len, double alpha, double beta, double minimum, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// A 400-byte buffer shared by every instance and call of this class; native calls write
        /// error text into it, and it is only read after a call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[50 * 8]; // assume error string can afford being this many chars


        

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        

        /// <summary>
        /// Not volatile: the cell is recalculated only when one of its arguments changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }



        /// <summary>
        /// Checks run in argument order and stop at the first failure, so if alpha and maximum are
        /// both invalid, only the alpha message is returned.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            double minimum = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref minimum))
                return "Error: minimum is not valid";

            double maximum = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref maximum))
                return "Error: maximum is not valid";

            // Stays at -1.0 unless a fifth argument is present and not empty.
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
                    // Created only with six or more arguments, one beyond U; with exactly five,
                    // the native calls receive null bound and shift arrays.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A rejected bounds setup ends evaluation and returns the object's own Error
                    // text.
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
            // rows and columns come back as the output range's shape; a one-cell range takes the
            // scalar branch.
            int cellsCount = Utils.GetOutputCellsCount(out rows, out columns, ref context);
            byte success = 0;

            if (cellsCount == 1)
            {
                double rc = 0.0;
                if (extParams == null)
                    success = LantarioBeta4_Core(out rc, alpha, beta, minimum, maximum, ref U, null, null, null, null, -1, error_buffer);
                else
                    success = LantarioBeta4_Core(out rc, alpha, beta, minimum, maximum, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);

                // A zero byte means the native call failed; the message is read from error_buffer.
                if (success == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                // MaxValue and MinValue are checked before the general infinity test, so each maps
                // to its own Utils marker.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }

            // Array branch: one native call fills cellsCount values using the same arguments and
            // U.
            double[] values = new double[cellsCount];
            if (extParams == null)
                success = LantarioBeta4Array_Core(values, cellsCount, alpha, beta, minimum, maximum, ref U, null, null, null, null, -1, error_buffer);
            else
                success = LantarioBeta4Array_Core(values, cellsCount, alpha, beta, minimum, maximum, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);

            if (success == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            CellValue[,] result = new CellValue[rows, columns];
            int index = 0;
            // Copies values row by row: with 3 rows and 2 columns, values[2] lands in result[1,0];
            // each cell goes through return_distrib_value instead of the scalar checks.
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
