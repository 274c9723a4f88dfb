/*
 * Provides the LantarioBinomialU spreadsheet function for DevExpress. It takes n, p, an optional U
 * and optional extended arguments, checks them in managed code, and computes through a native
 * library. Evaluate coerces the arguments and lets CDistrExtendedParams validate bounds or supply
 * a static value. It then asks Utils for the output size and makes either the single-cell call or
 * the array call that fills the whole range. Failures return text, either a fixed message naming
 * the argument or the native message from the error buffer that all calls of this class share.
 */
using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioBinomialU : ICustomFunction
    {
        /// <summary>
        /// Evaluate treats a return of 0 as failure and reads error_bufer; any other value counts
        /// as success and rc is used. Evaluate passes null arrays and an idTwister of -1 when there
        /// are no extended arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBinomial_Core(out Double rc, Double n, Double p, ref Double U, 
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Writes rc_len values into rc; Evaluate allocates rc with outSize entries and passes the
        /// same count.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioBinomialArray_Core")]
        public static extern byte LantarioBinomialArray_Core(double[] rc, int rc_len, Double n, Double p, ref Double U,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Static, so every instance and every call of this class shares it. The native code writes
        /// its message here and Utils.ReturnErrorStr reads it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of leading distribution arguments (n, p). It is also the index of U and the
        /// offset passed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;

        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBinomialU";

        public LantarioBinomialU()
        {
            // Three required slots (n, p, U) are followed by four optional slots for extended
            // arguments. ConvertEmptyValueToZero is off, so empty cells arrive unconverted instead
            // of as 0.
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
        /// n and p are checked as doubles only; any further limits on them are left to the native
        /// call, whose failure comes back through the error buffer.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParams = null;

            Double n = 0;
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";
            Double p = 0;
            if (!Utils.coerce_to_double(parameters[1], ref p))
                return "Error: p is not valid";
            // The native call receives -1 for U when U is absent or its cell is empty.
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
                    // Built only with four or more arguments; otherwise extendedParams stays null
                    // and the native calls get null arrays. A bounds error returns here. When the
                    // fixed-twister check and IsStaticValue both hold, GetStaticValue is returned
                    // and the native library is skipped.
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

            // outSize counts the cells the formula covers, and rowsCount and colsCount receive its
            // shape, replacing their initial values of 1.
            int outSize = Utils.GetOutputCellsCount(out rowsCount, out colsCount, ref context);
            byte out_value = 0;

            // Only a one-cell target takes the scalar path.
            if (outSize == 1)
            {	// non A-A call, distribution returns a single value
                Double ret_val = 0;

                if (extendedParams == null)
                {
                    out_value = LantarioBinomial_Core(out ret_val, n, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShiftValue is non-null only when UseShiftValue is set.
                    out_value = LantarioBinomial_Core(out ret_val, n, p, ref U,
                        extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                    extendedParams = null;
                }
                // A zero return gives back the buffered native message. On success,
                // double.MaxValue and double.MinValue map to INFINITE_POSITIVE and
                // INFINITE_NEGATIVE, a real infinity maps to INFINITE_ALL, and any other value is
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
                out_value = LantarioBinomialArray_Core(result, outSize, n, p, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                out_value = LantarioBinomialArray_Core(result, outSize, n, p, ref U,
                    extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax, extendedParams.UseShiftValue ? extendedParams.pShift : null, -1, error_buffer);
                extendedParams = null;
            }
            // A failed array call returns one error text for the entire range.
            if (out_value == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Copies result row by row with i moving across columns. For a 3 by 2 range, result[4]
            // fills values[2,0], since 2 * 2 + 0 = 4. The loop reads rowsCount * colsCount
            // entries, so outSize must be at least that. Entries go through return_distrib_value,
            // not the scalar sentinel checks.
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
