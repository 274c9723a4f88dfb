/*
 * Provides the LantarioBetaSubjU spreadsheet function for DevExpress. It takes mode, mean, minimum
 * and maximum, an optional U, and optional extended arguments. It checks them in managed code and
 * then calls a native library, once for a single cell or once for a whole array-formula range.
 * Evaluate fixes the order: it coerces each argument, then parses bounds and shift settings with
 * CDistrExtendedParams, then asks Utils for the output size, and only then makes the native call.
 * Every failure returns text, either a fixed message naming the argument or the native message
 * left in the error buffer that all calls of this class share.
 */
using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioBetaSubjU : ICustomFunction
    {
        /// <summary>
        /// Evaluate treats a return of 0 as failure and reads the message from error_bufer; any
        /// other value means rc holds the result. Evaluate passes null arrays and an idTwister of
        /// -1 when no extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaSubj_Core(out Double rc, Double mode, Double mean, Double minimum, Double maximum, ref Double U,
                                                    int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Writes rc_len values into rc. Evaluate allocates rc with exactly outSize entries and
        /// passes the same outSize as rc_len.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioBetaSubjArray_Core")]
        public static extern byte LantarioBetaSubjArray_Core(double[] rc, int rc_len, Double mode, Double mean, Double minimum, Double maximum, ref Double U,
                                                            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Static, so every instance and every call of this class shares it. The native functions
        /// write their message here and Utils.ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of leading distribution arguments (mode, mean, minimum, maximum). It is also the
        /// index of U, and it is passed to CDistrExtendedParams with the whole argument list.
        /// </summary>
        public static int BaseParametersCount = 4;

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBetaSubjU";

        public LantarioBetaSubjU()
        {
            // Five required slots (mode, mean, minimum, maximum, U) are followed by four optional
            // slots for the extended arguments. ConvertEmptyValueToZero is off, so empty cells are
            // not turned into 0 before Evaluate checks them.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
        /// All four leading arguments are checked in order, and the first that fails coercion ends
        /// the call with its own message, before any native code runs.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParams = null;

            Double mode = 0;
            if (!Utils.coerce_to_double(parameters[0], ref mode))
                return "Error: mode is not valid";
            Double mean = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mean))
                return "Error: mean is not valid";
            Double minimum = 0;
            if (!Utils.coerce_to_double(parameters[2], ref minimum))
                return "Error: minimum is not valid";
            Double maximum = 0;
            if (!Utils.coerce_to_double(parameters[3], ref maximum))
                return "Error: maximum is not valid";
            // The native call receives -1 for U when U is not given or its cell is empty.
            Double U = -1;
            // With fewer than five arguments, U keeps -1 and no extended arguments are parsed.
            if (parameters.Count >= 5)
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
                    // Built only when at least one argument follows U, that is, with six or more
                    // arguments; otherwise extendedParams stays null. A bounds error returns here.
                    // When the fixed-twister check and IsStaticValue both hold, GetStaticValue
                    // short-circuits the native call entirely.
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

            // outSize counts the cells the calling formula occupies, and rowsCount and colsCount
            // receive its shape. The out parameters replace their initial values of 1.
            int outSize = Utils.GetOutputCellsCount(out rowsCount, out colsCount, ref context);
            byte out_value = 0;

            // A single target cell takes the scalar path; a multi-cell range falls through to the
            // array path.
            if (outSize == 1)
            {	// non A-A call, distribution returns a single value
                Double ret_val = 0;
                if (extendedParams == null)
                {
                    out_value = LantarioBetaSubj_Core(out ret_val, mode, mean, minimum, maximum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShiftValue is non-null only when UseShiftValue is set. Otherwise the native
                    // call sees the same null as when no extended arguments exist.
                    out_value = LantarioBetaSubj_Core(out ret_val, mode, mean, minimum, maximum, ref U,
                        extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                    extendedParams = null;
                }
                // A return of 0 sends back the buffered native message. On success, the sentinels
                // double.MaxValue and double.MinValue become INFINITE_POSITIVE and
                // INFINITE_NEGATIVE, an actual infinity becomes INFINITE_ALL, and anything else is
                // returned as the number.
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
            // A single native call fills the whole result buffer.
            if (extendedParams == null)
            {
                out_value = LantarioBetaSubjArray_Core(result, outSize, mode, mean, minimum, maximum, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                out_value = LantarioBetaSubjArray_Core(result, outSize, mode, mean, minimum, maximum, ref U,
                    extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                extendedParams = null;
            }
            // If the array call fails, no grid is returned; the whole range gets the one error
            // text.
            if (out_value == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Fills the grid row by row with i running across columns. For a 3 by 2 range,
            // result[3] goes to values[1,1], since 1 * 2 + 1 = 3. The loop reads rowsCount *
            // colsCount entries, so outSize must be at least that. Values go through
            // return_distrib_value rather than the sentinel mapping used for a single cell.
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
        /// Ignores the culture and returns the same name as Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
