/*
 * Evaluates a spreadsheet custom function that takes five numeric inputs, a U value and up to four
 * further optional arguments, and passes them to a native library. The library returns either one
 * number or a block of numbers for the caller's output range. Evaluate coerces each input to
 * double and returns an error string at the first one that fails. It builds CDistrExtendedParams
 * only when arguments follow the U slot, and the output cell count from the evaluation context
 * chooses the single-value or the array entry point. Both entry points report failure by returning
 * 0 and writing a message into a static byte buffer that every instance and call of this class
 * shares.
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
    public class LantarioTriangleAltU : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Shared by every instance and every Evaluate call. The native call is handed this buffer,
        /// and when it returns 0, Utils.ReturnErrorStr turns the buffer's contents into the
        /// returned error.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioTriangleAltU";
        /// <summary>
        /// Index of the U argument. The five required inputs occupy slots 0 to 4, so parameters[5]
        /// is U and anything after it goes to CDistrExtendedParams. This is public, static and
        /// writable, so changing it moves U for every instance.
        /// </summary>
        public static int BaseParametersCount = 5;

        public LantarioTriangleAltU()
        {
            // Ten slots: the five required inputs, U at 5, and four optional slots at 6 to 9.
            // ConvertEmptyValueToZero is false throughout, so an empty cell is not turned into 0
            // before Evaluate coerces it.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //0
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //1
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //2
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //3
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //4
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },  //5 - U
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //6
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //7
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //8
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //9
            };
        }
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false; } }

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioTriangleAlt_Core(out double rc, double low, double mode, double high, double lowP, double highP, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioTriangleAltArray_Core(double[] rc, int rc_len, double low, double mode, double high, double lowP, double highP, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams oExtended_Params = null;

            double low = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref low)) return "Error: low is not valid";
            double mode = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref mode)) return "Error: mode is not valid";
            double high = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref high)) return "Error: high is not valid";
            double lowP = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref lowP)) return "Error: lowP is not valid";
            double highP = 0.0;
            if (!Utils.coerce_to_double(parameters[4], ref highP)) return "Error: highP is not valid";

            // Stays at -1.0 and is passed as-is when the U slot is absent or missing. A U that is
            // present but not numeric is an error, not a fallback to -1.0.
            double U = -1.0;
            // A count of at least 6 means the U slot exists. A count above 6 means at least one
            // optional argument follows it.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when an argument past U exists. A bounds failure returns its
                    // error text. When a fixed twister is allowed and the value is static, that
                    // value is returned and no native call is made.
                    oExtended_Params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!oExtended_Params.ReflectDistribBounds()) return oExtended_Params.Error;
                    if (oExtended_Params.IsAllowedFixedTwister()) if (oExtended_Params.IsStaticValue()) return oExtended_Params.GetStaticValue();
                }

            }

            int cols_count = 1;
            int rows_count = 1;
            // rows_count and cols_count are overwritten through out. A cells_count of 1 takes the
            // single-value path, and any other count takes the array path.
            int cells_count = Utils.GetOutputCellsCount(out rows_count, out cols_count, ref context);

            // single cell function
            if (cells_count == 1)
            {
                byte check = 0;
                double rc = 0.0;
                if (oExtended_Params == null)
                {
                    // Only the error buffer is named here, so bounds mode, min, max and shift go
                    // as null and idTwister keeps its default of -1.
                    check = LantarioTriangleAlt_Core(out rc, low, mode, high, lowP, highP, ref U, error_bufer: error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise that
                    // argument is null.
                    check = LantarioTriangleAlt_Core(out rc, low, mode, high, lowP, highP, ref U, oExtended_Params.pBoundsMode, oExtended_Params.pMin, oExtended_Params.pMax, oExtended_Params.UseShiftValue ? oExtended_Params.pShift : null, -1, error_buffer);
                    oExtended_Params = null;
                }

                // double.MaxValue and double.MinValue map to the positive and negative infinity
                // markers before the general is_infinity test. Because of that order, those two
                // values never reach INFINITE_ALL.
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
                // Sized to the whole output range and passed with cells_count as its length.
                double[] preresult = new double[cells_count];
                byte check = 0;
                if (oExtended_Params == null)
                {
                    check = LantarioTriangleAltArray_Core(preresult, cells_count, low, mode, high, lowP, highP, ref U, error_bufer: error_buffer);
                }
                else
                {
                    check = LantarioTriangleAltArray_Core(preresult, cells_count, low, mode, high, lowP, highP, ref U, oExtended_Params.pBoundsMode, oExtended_Params.pMin, oExtended_Params.pMax, oExtended_Params.UseShiftValue ? oExtended_Params.pShift : null, -1, error_buffer);
                    oExtended_Params = null;
                }

                if (check == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The result is indexed by row, then column, and filled row by row from the flat
                // engine output. For 2 rows and 3 columns, preresult[0..2] fill row 0 and [3..5]
                // fill row 1.
                CellValue[,] result = new CellValue[rows_count, cols_count];
                // pre_pos walks preresult once, in order. Each cell goes through
                // Utils.return_distrib_value instead of the single-value sentinel checks above.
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
