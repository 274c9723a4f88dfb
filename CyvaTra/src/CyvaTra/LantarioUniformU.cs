/*
 * Evaluates a spreadsheet custom function that takes a minimum and a maximum, a U value and up to
 * four optional arguments, with the result computed by a native library. Evaluate turns each input
 * into a double and returns an error string as soon as one fails. When arguments follow U, it
 * builds CDistrExtendedParams, which may end the call early with a bounds error or a static value.
 * The output cell count selects between the scalar and the array native calls. Each native call
 * returns 0 on failure and leaves its message in a static buffer that every instance and call of
 * the class shares.
 */
using DevExpress.ClipboardSource.SpreadsheetML;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioUniformU : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Common to all instances and calls. Native calls write into it, and Utils.ReturnErrorStr
        /// reads it after a 0 return.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioUniformU";
        /// <summary>
        /// The two required inputs fill slots 0 and 1, so U is parameters[2] and optional arguments
        /// begin at 3. The field is static and writable, so a change here moves U for all
        /// instances.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioUniformU()
        {
            // Seven slots: minimum, maximum, U at 2, and four optional at 3 to 6. Keeping empty
            // values unconverted means a blank cell is not read as 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //0
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //1
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //2 - U
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //3
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //4
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //5
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //6

            };
        }
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false; } }

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioUniform_Core(out double rc, double minimum, double maximum, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioUniformArray_Core(double[] rc, int rc_len, double minimum, double maximum, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams oExtended_Params = null;

            double minimum = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref minimum)) return "Error: minimum is not valid";
            double maximum = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref maximum)) return "Error: maximum is not valid";

            // Passed unchanged as -1.0 if the U slot is absent or missing. A U that is present but
            // invalid yields an error string.
            double U = -1.0;
            // A count of at least 3 includes U. A count above 3 means at least one optional
            // argument exists.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Returns early on a bounds error. It also returns early with the static value
                    // when a fixed twister is allowed and the value is static, skipping the native
                    // library.
                    oExtended_Params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!oExtended_Params.ReflectDistribBounds()) return oExtended_Params.Error;
                    if (oExtended_Params.IsAllowedFixedTwister()) if (oExtended_Params.IsStaticValue()) return oExtended_Params.GetStaticValue();
                }

            }

            int cols_count = 1;
            int rows_count = 1;
            // The out parameters overwrite the 1 defaults. Exactly one cell uses the scalar call,
            // and any other count uses the array call.
            int cells_count = Utils.GetOutputCellsCount(out rows_count, out cols_count, ref context);

            // single cell function
            if (cells_count == 1)
            {
                byte check = 0;
                double rc = 0.0;
                if (oExtended_Params == null)
                {
                    // With no extended params, the optional arrays stay null and idTwister stays
                    // -1.
                    check = LantarioUniform_Core(out rc, minimum, maximum, ref U, error_bufer: error_buffer);
                }
                else
                {
                    // The shift array is included only when UseShiftValue is true.
                    check = LantarioUniform_Core(out rc, minimum, maximum, ref U, oExtended_Params.pBoundsMode, oExtended_Params.pMin, oExtended_Params.pMax, oExtended_Params.UseShiftValue ? oExtended_Params.pShift : null, -1, error_buffer);
                    oExtended_Params = null;
                }

                // The finite extremes double.MaxValue and double.MinValue become signed infinity
                // markers before the general infinity check, which returns INFINITE_ALL.
                if (check == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                else return rc;
            }
            // array function
            else
            {
                // Holds every output cell, and its length is passed as rc_len.
                double[] preresult = new double[cells_count];
                byte check = 0;
                if (oExtended_Params == null)
                {
                    check = LantarioUniformArray_Core(preresult, cells_count, minimum, maximum, ref U, error_bufer: error_buffer);
                }
                else
                {
                    check = LantarioUniformArray_Core(preresult, cells_count, minimum, maximum, ref U, oExtended_Params.pBoundsMode, oExtended_Params.pMin, oExtended_Params.pMax, oExtended_Params.UseShiftValue ? oExtended_Params.pShift : null, -1, error_buffer);
                    oExtended_Params = null;
                }

                if (check == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Laid out row-first, matching the order the flat engine output is read. With 1 row
                // and 3 columns, preresult[0], [1] and [2] go to columns 0, 1 and 2.
                CellValue[,] result = new CellValue[rows_count, cols_count];
                // pre_pos advances once per cell across rows and columns. Values are converted by
                // Utils.return_distrib_value rather than by the scalar sentinel checks.
                int pre_pos = 0;
                for (int j = 0; j < rows_count; j++)
                {
                    for (int i = 0; i < cols_count; i++)
                        result[j, i] = Utils.return_distrib_value(preresult[pre_pos++]);
                }

                return result;
            }

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
