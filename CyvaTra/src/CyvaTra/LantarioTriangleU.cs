/*
 * Evaluates a spreadsheet custom function built on three numeric inputs (minimum, mode and
 * maximum), a U value and up to four optional extra arguments, with the computation done by a
 * native library. Evaluate converts each input to double, stopping with an error string at the
 * first bad one. It creates CDistrExtendedParams only when arguments follow U, and that object can
 * end evaluation early with an error or a static value. The output range size from the context
 * decides whether the single-value or the array native function is called. A 0 return from either
 * one means failure, and its message is read from a static buffer shared across all instances and
 * calls.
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
    public class LantarioTriangleU : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One buffer for the whole class. Each native call receives it, and Utils.ReturnErrorStr
        /// reads it back whenever a call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioTriangleU";
        /// <summary>
        /// Three required inputs occupy slots 0 to 2, so U sits at parameters[3] and optional
        /// arguments start at 4. The field is static and writable, so changing it affects every
        /// instance.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioTriangleU()
        {
            // Eight slots: three required, U at 3, and four optional at 4 to 7. Empty cells are
            // not converted to zero, so Evaluate sees them as they are.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //0
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //1
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //2
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //3 - U
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //4
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //5
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //6
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //7
            };
        }
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false; } }

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioTriangle_Core(out double rc, double minimum, double mode, double maximum, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioTriangleArray_Core(double[] rc, int rc_len, double minimum, double mode, double maximum, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams oExtended_Params = null;


            double minimum = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref minimum)) return "Error: minimum is not valid";
            double mode = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref mode)) return "Error: mode is not valid";
            double maximum = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref maximum)) return "Error: maximum is not valid";

            // -1.0 is what reaches the native call when U is absent or missing. A non-numeric U
            // returns an error instead.
            double U = -1.0;
            // A count of at least 4 means U is present. A count above 4 means optional arguments
            // follow.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // A bounds failure returns its error text. A static value is returned
                    // directly, without any native call, but only when a fixed twister is also
                    // allowed.
                    oExtended_Params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!oExtended_Params.ReflectDistribBounds()) return oExtended_Params.Error;
                    if (oExtended_Params.IsAllowedFixedTwister()) if (oExtended_Params.IsStaticValue()) return oExtended_Params.GetStaticValue();
                }

            }

            int cols_count = 1;
            int rows_count = 1;
            // The initial values of 1 are replaced through out. A count of exactly 1 selects the
            // scalar branch, and anything else selects the array branch.
            int cells_count = Utils.GetOutputCellsCount(out rows_count, out cols_count, ref context);

            // single cell function
            if (cells_count == 1)
            {
                byte check = 0;
                double rc = 0.0;
                if (oExtended_Params == null)
                {
                    // Named-argument form, so bounds mode, min, max and shift are null and
                    // idTwister defaults to -1.
                    check = LantarioTriangle_Core(out rc, minimum, mode, maximum, ref U, error_bufer: error_buffer);
                }
                else
                {
                    // pShift is sent only if UseShiftValue is true, and null otherwise.
                    check = LantarioTriangle_Core(out rc, minimum, mode, maximum, ref U, oExtended_Params.pBoundsMode, oExtended_Params.pMin, oExtended_Params.pMax, oExtended_Params.UseShiftValue ? oExtended_Params.pShift : null, -1, error_buffer);
                    oExtended_Params = null;
                }

                // Extreme-value mapping: MaxValue maps to INFINITE_POSITIVE and MinValue to
                // INFINITE_NEGATIVE, and each is checked before the broader is_infinity test.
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
                // One slot per output cell, with cells_count passed alongside as the length.
                double[] preresult = new double[cells_count];
                byte check = 0;
                if (oExtended_Params == null)
                {
                    check = LantarioTriangleArray_Core(preresult, cells_count, minimum, mode, maximum, ref U, error_bufer: error_buffer);
                }
                else
                {
                    check = LantarioTriangleArray_Core(preresult, cells_count, minimum, mode, maximum, ref U, oExtended_Params.pBoundsMode, oExtended_Params.pMin, oExtended_Params.pMax, oExtended_Params.UseShiftValue ? oExtended_Params.pShift : null, -1, error_buffer);
                    oExtended_Params = null;
                }

                if (check == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Filled row by row in the same order as the flat engine output, with the first
                // index being the row.
                CellValue[,] result = new CellValue[rows_count, cols_count];
                // Each value is read once in sequence and converted by Utils.return_distrib_value,
                // so the scalar sentinel checks do not apply here.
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
