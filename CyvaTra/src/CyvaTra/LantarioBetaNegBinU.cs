/*
 * Provides the LantarioBetaNegBinU spreadsheet function for DevExpress. It checks its cell
 * arguments in managed code and passes the numeric work to a native library through two P/Invoke
 * entry points: one fills a single cell and one fills a whole array-formula range. Evaluate reads
 * s, alpha, beta and an optional U. When more arguments follow, it also reads bounds and shift
 * settings through CDistrExtendedParams. It then asks Utils how many cells the calling formula
 * covers and picks the scalar or the array call. Errors come back as text, either a fixed message
 * naming the bad argument or the native message held in the class-wide error buffer.
 */
using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioBetaNegBinU : ICustomFunction
    {
        /// <summary>
        /// Evaluate treats a return of 0 as failure and reads the message from error_bufer; any
        /// other value counts as success and rc is used. Evaluate passes null bounds, min, max and
        /// shift arrays and an idTwister of -1 when no extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaNegBin_Core(out Double rc, Double s, Double alpha, Double beta, ref Double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Fills rc_len entries of rc in one native call; Evaluate passes outSize both as the
        /// length of rc and as rc_len, so the two always agree.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioBetaNegBinArray_Core")]
        public static extern byte LantarioBetaNegBinArray_Core(double[] rc, int rc_len, Double s, Double alpha, Double beta, ref Double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Static, so every instance and every call of this class shares it. The native functions
        /// write their message here and Utils.ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of leading distribution arguments (s, alpha, beta). It is also the index of U,
        /// and it is handed to CDistrExtendedParams together with the full argument list.
        /// </summary>
        public static int BaseParametersCount = 3;

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBetaNegBinU";

        public LantarioBetaNegBinU()
        {
            // Four required slots (s, alpha, beta, U) are followed by four optional slots for the
            // extended arguments. ConvertEmptyValueToZero is off, so an empty cell is not turned
            // into 0 before Evaluate's own checks see it.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },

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
            // Non-volatile, so the spreadsheet recalculates the function only when its inputs
            // change, not on every recalculation.
            get { return false; }
        }

        /// <summary>
        /// Every argument check returns before any native call, so an argument that fails coercion
        /// never reaches the library.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParams = null;

            Double s = 0;
            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";
            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";
            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";
            // The native call receives -1 for U when the argument is absent or left empty; a
            // supplied value replaces it.
            Double U = -1;
            // With fewer than four arguments, U keeps -1 and no extended arguments are parsed.
            if (parameters.Count >= 4)
            {
                // U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // LHRs
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when at least one argument follows U, that is, with five or more
                    // arguments. With exactly four, extendedParams stays null and the native calls
                    // get null arrays. A bounds error returns at once. When the fixed-twister
                    // check and IsStaticValue both hold, GetStaticValue is returned and the native
                    // library is never called.
                    extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // ens the min, max defined bounds are valid float type
                    if (!extendedParams.ReflectDistribBounds())
                        return extendedParams.Error;
                    // optimalization for fixed twister numbers
                    if (extendedParams.IsAllowedFixedTwister())
                        if (extendedParams.IsStaticValue())
                            return extendedParams.GetStaticValue();
                }
                // end LHRs
            }

            int rowsCount = 1;
            int colsCount = 1;

            // outSize is the number of cells the calling formula must fill, and rowsCount and
            // colsCount give the shape of the grid. The out parameters overwrite their initial
            // values of 1.
            int outSize = Utils.GetOutputCellsCount(out rowsCount, out colsCount, ref context);
            byte out_value = 0;

            // Only a one-cell target takes the scalar path; any larger range goes to the array
            // call below.
            if (outSize == 1)
            {	// non A-A call, distribution returns a single value
                Double ret_val = 0;
                if (extendedParams == null)
                {
                    out_value = LantarioBetaNegBin_Core(out ret_val, s, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift values are passed only when UseShiftValue is set. Otherwise
                    // pShiftValue is null, just as when there are no extended arguments.
                    out_value = LantarioBetaNegBin_Core(out ret_val, s, alpha, beta, ref U,
                        extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                    extendedParams = null;
                }
                // A zero result means failure, so the buffered message is returned instead of
                // ret_val. Otherwise double.MaxValue and double.MinValue act as sentinels that map
                // to INFINITE_POSITIVE and INFINITE_NEGATIVE. A true infinity maps to
                // INFINITE_ALL, and any other value is returned as the number.
                if (out_value == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (ret_val == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (ret_val == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(ret_val))
                    return Utils.INFINITE_ALL;
                else
                    return ret_val;
            }

            // array formula call, replicate U
            double[] result = new double[outSize];
            // One native call fills all outSize entries of result at once, rather than one call
            // per cell.
            if (extendedParams == null)
            {
                out_value = LantarioBetaNegBinArray_Core(result, outSize, s, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                out_value = LantarioBetaNegBinArray_Core(result, outSize, s, alpha, beta, ref U,
                    extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                extendedParams = null;
            }
            // On failure no cell values are built; the whole formula gets the single error text.
            if (out_value == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Copies result in row-major order: i moves across columns first. In a 2 by 3 range,
            // result[4] lands in values[1,1], since 1 * 3 + 1 = 4. The loop reads rowsCount *
            // colsCount entries, so outSize must cover that many. Each entry goes through
            // return_distrib_value instead of the sentinel checks used on the scalar path.
            CellValue[,] values = new CellValue[rowsCount, colsCount];
            int i = 0;
            for (int row = 0; row < rowsCount; row++)
            {
                for (int col = 0; col < colsCount; col++)
                    values[row, col] = Utils.return_distrib_value(result[i++]);
            }

            return values;
        }

        /// <summary>
        /// Returns the same name for every culture, matching Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
