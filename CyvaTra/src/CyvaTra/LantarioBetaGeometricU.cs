/*
 * Exposes a spreadsheet custom function that takes alpha and beta, an optional U and up to four
 * more arguments, and returns values computed by a native routine for one cell or a whole output
 * range. Evaluate validates the two leading numbers, takes U only when it is supplied and not
 * empty, and hands any later arguments to CDistrExtendedParams for bounds, shift or an early
 * static result. The output range size decides between the single-value and the array native entry
 * point. Both signal failure with a zero byte and text in the class-wide error_buffer, which Utils
 * converts into the returned error string.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioBetaGeometricU : ICustomFunction
    {
        /// <summary>
        /// Seven numeric slots: alpha, beta, U and four optional extended ones; none converts an
        /// empty cell to 0, so a blank U stays missing.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBetaGeometricU";

        /// <summary>
        /// Also serves as the index of U, so U is parameters[2] and the extended block starts at
        /// parameters[3].
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioBetaGeometricU()
        {
            // Initializing parameters array
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 // extended parameters
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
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
        /// Scalar native routine: 0 in the return byte means failure with text in error_bufer,
        /// otherwise the value is written to rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaGeometric_Core(out double rc, double alpha, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Array form with the same parameters, preceded by the output array and how many slots to
        /// fill.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaGeometricArray_Core(double[] rc, int rc_len, double alpha, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// A 400-byte buffer shared across all calls of this class; it is read only after a native
        /// call reports failure.
        /// </summary>
        private static byte[] error_buffer = new byte[50 * 8]; // assume error string can afford being this many chars




        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }



        /// <summary>
        /// Returns false, so the engine recalculates the cell only when its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }



        /// <summary>
        /// Alpha is checked before beta, so an error in both reports only alpha.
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

            // -1.0 is what the native calls receive when U is absent or empty.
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
                    // Only reached with four or more arguments, at least one past U; the base
                    // count tells the object where that block starts.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Invalid bounds end evaluation with the object's own Error text.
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
            // Gives the output range's shape; a single-cell formula returns 1 and takes the scalar
            // branch.
            int cellsCount = Utils.GetOutputCellsCount(out rows, out columns, ref context);
            byte success = 0;

            if (cellsCount == 1)
            {
                double rc = 0.0;
                if (extParams == null)
                    success = LantarioBetaGeometric_Core(out rc, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                else
                    success = LantarioBetaGeometric_Core(out rc, alpha, beta, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);

                // The native call returned 0, so the message written into error_buffer is returned
                // instead of a value.
                if (success == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                // Extreme doubles are tested before the general infinity check, so each gets its
                // own Utils marker.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }

            // The array branch makes one native call that fills cellsCount values from the same
            // arguments.
            double[] values = new double[cellsCount];
            if (extParams == null)
                success = LantarioBetaGeometricArray_Core(values, cellsCount, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
            else
                success = LantarioBetaGeometricArray_Core(values, cellsCount, alpha, beta, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);

            if (success == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            CellValue[,] result = new CellValue[rows, columns];
            int index = 0;
            // Copies values in row-major order: for 2 rows and 3 columns, values[5] ends in
            // result[1,2], each passed through return_distrib_value.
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
