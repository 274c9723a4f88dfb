/*
 * Provides the LantarioBetaU spreadsheet function for DevExpress. It takes alpha, beta, an
 * optional U and optional extended arguments, validates them in managed code, and passes the
 * computation to a native library. Evaluate coerces the arguments first, then lets
 * CDistrExtendedParams check bounds and possibly supply a static value. It then sizes the output
 * from the calling context and makes either the single-cell or the array native call. Errors are
 * returned as text, from a fixed message or from the error buffer that all calls of this class
 * share.
 */
using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioBetaU : ICustomFunction
    {
        /// <summary>
        /// Evaluate treats a return of 0 as failure and reads error_bufer; any other value counts
        /// as success and rc is used. Evaluate passes null arrays and an idTwister of -1 when no
        /// extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBeta_Core(out Double rc, Double alpha, Double beta, ref Double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Fills rc_len entries of rc; Evaluate sizes rc to outSize and passes outSize as rc_len.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioBetaArray_Core")]
        public static extern byte LantarioBetaArray_Core(double[] rc, int rc_len, Double alpha, Double beta, ref Double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Static, so every instance and every call of this class shares it. The native code writes
        /// error text here and Utils.ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of leading distribution arguments (alpha, beta). It is also the index of U and
        /// the offset handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBetaU";

        public LantarioBetaU()
        {
            // Three required slots (alpha, beta, U) are followed by four optional slots for the
            // extended arguments. ConvertEmptyValueToZero is off, so empty cells are not turned
            // into 0.
            functionParameters = new ParameterInfo[]
            {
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
            // change.
            get { return false; }
        }

        /// <summary>
        /// Argument checks all run before any native call, so a value that fails coercion never
        /// reaches the library.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParams = null;

            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";
            // The native call receives -1 for U when the argument is absent or left empty.
            Double U = -1;
            // With fewer than three arguments, U keeps -1 and no extended arguments are parsed.
            if (parameters.Count >= 3)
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
                    // Built only with four or more arguments, meaning something follows U;
                    // otherwise extendedParams stays null. A bounds error returns here. When the
                    // fixed-twister check and IsStaticValue both hold, GetStaticValue is returned
                    // without any native call.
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

            // outSize is the number of cells the calling formula fills, and rowsCount and
            // colsCount get its shape, overwriting their initial values of 1.
            int outSize = Utils.GetOutputCellsCount(out rowsCount, out colsCount, ref context);
            byte out_value = 0;

            // Only a one-cell target uses the scalar native call.
            if (outSize == 1)
            {	// non A-A call, distribution returns a single value
                Double ret_val = 0;
                if (extendedParams == null)
                {
                    out_value = LantarioBeta_Core(out ret_val, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift values are passed only when UseShiftValue is set; otherwise
                    // pShiftValue is null.
                    out_value = LantarioBeta_Core(out ret_val, alpha, beta, ref U, 
                        extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                    extendedParams = null;
                }
                // A zero return sends back the buffered native message. On success,
                // double.MaxValue and double.MinValue are sentinels mapped to INFINITE_POSITIVE
                // and INFINITE_NEGATIVE, a real infinity maps to INFINITE_ALL, and other values
                // pass through.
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
            // One native call fills every entry of result.
            if (extendedParams == null)
            {
                out_value = LantarioBetaArray_Core(result, outSize, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                out_value = LantarioBetaArray_Core(result, outSize, alpha, beta, ref U,
                    extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                extendedParams = null;
            }
            // A failed array call returns one error text for the whole range.
            if (out_value == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Fills the grid in row-major order. In a 2 by 3 range, result[5] lands in
            // values[1,2], since 1 * 3 + 2 = 5. The loop reads rowsCount * colsCount entries, so
            // outSize must cover them. Each entry goes through return_distrib_value instead of the
            // scalar path's sentinel checks.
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
        /// Returns the same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
