/*
 * Exposes a spreadsheet function that takes min and max values, paired values and probabilities
 * arrays, an array U and optional bound settings, and has the native CumulDArrayU_Core routine
 * fill either one result or a whole output range. Evaluate checks the arguments in positional
 * order and returns a text error at the first bad one, so nothing after a failure is read.
 * Extended bound arguments are examined only when U is supplied, and a precomputed static value
 * can end evaluation before any native call. A static error buffer is shared by every call: the
 * native routine receives it on each call, and Utils.ReturnErrorStr turns it into the returned
 * text when the routine reports failure.
 */
using System;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public partial class LantarioCumulDArrayU : ICustomFunction
    {
        /// <summary>
        /// Ten positional arguments: four required, U at index 4, then five optional ones.
        /// ConvertEmptyValueToZero set to false keeps an empty cell distinct from 0, so Evaluate
        /// can treat it as missing.
        /// </summary>
        readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //min 0
			new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //max 1
			new ParameterInfo(ParameterType.Array) {  ConvertEmptyValueToZero = false }, //values 2 
			new ParameterInfo(ParameterType.Array) {  ConvertEmptyValueToZero = false }, //probabilities 3
			new ParameterInfo(ParameterType.Scalar) {  ConvertEmptyValueToZero = false }, //Array U 4
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //pBoundsMode 5
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 6
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 7
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 8
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false } //anyOptional 9
		};

        string functionName = "LantarioCumulDArrayU";
        /// <summary>
        /// Shared by all instances and calls. It is passed to every native call and read back only
        /// when that call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioCumulDArrayU()
        {
        }

        #region ICustomFunction Members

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
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// Not volatile, so the host recalculates the cell only when an input changes, not on every
        /// recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        #region DLL Import Functions
        /// <summary>
        /// Fills rc with rc_len values and returns a byte that Evaluate treats as failure when it
        /// is 0. Every call here passes -1 for idTwister and the shared error buffer.
        /// </summary>
        [DllImport(InitDLLib.DllName, CharSet = CharSet.Unicode)]
        public static extern byte CumulDArrayU_Core(double[] rc, int rc_len, double min, double max, double[] values, int values_count, double[] probabilities, int probabilities_count, double[] U, int pArrayU_count, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        #region Cummul
        /// <summary>
        /// Index of U in the argument list; extended arguments start one position after it.
        /// </summary>
        public static int BaseParametersCount = 4;

        //
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ExtParams = null;

            double min = 0.0;
            // Scalars are coerced in order, and the first one that fails ends evaluation with a
            // text error instead of a number.
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: min is not valid";

            double max = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref max))
                return "Error: max is not valid";

            //values
            double[] values;
            int values_count;
            // InitArray yields a flat double array plus its element count, and the native routine
            // receives them as a pair.
            if (!CDigitsArray.InitArray(parameters[2], out values, out values_count, false))
            {
                return "Error: values is not valid";
            }
            
            //probabilities
            double[] probabilities;
            int probabilities_count;
            if (!CDigitsArray.InitArray(parameters[3], out probabilities, out probabilities_count, false))
            {
                return "Error: values is not valid";
            }

            // Values and probabilities are paired by position, so unequal counts are rejected
            // before any native call; for example, 3 values with 4 probabilities returns this
            // error.
            if (values_count != probabilities_count)
                return "Error: Values and Probabilities arrays must be same size";

            ArrayValue U;
            // These stay null and 0 when U is missing, so the native routine then receives no U
            // data.
            double[] U_Array = null;
            int U_Array_Count = 0;
            // A missing U skips both the array conversion and the whole extended-argument block,
            // so bounds or shift given without U have no effect.
            if (!Utils.param_is_missing(parameters[BaseParametersCount])) //Array U
            {
                // U is handled in two steps: it is first coerced to an ArrayValue and then
                // flattened like values and probabilities.
                if (!Utils.coerce_to_Array(parameters[BaseParametersCount], out U))
                    return "Error: U is not valid";
                if (!CDigitsArray.InitArray(U, out U_Array, out U_Array_Count, false))
                {
                    return "Error: U is not valid";
                }

                // Extended parsing happens only when more than five arguments were passed, that
                // is, when something follows U.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount + 1, false);
                    // ReflectDistribBounds must succeed before the bound arrays are used; if it
                    // fails, its own Error text becomes the result.
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;

                    // When both checks pass, the static value is returned at once, skipping output
                    // sizing and the native call.
                    if (ExtParams.IsAllowedFixedTwister())
                        if (ExtParams.IsStaticValue())
                            return ExtParams.GetStaticValue();
                }
            }

            int columns_count = 1,
                rows_count = 1;
            // The evaluation context supplies the cell count and the output shape. A count of 1
            // takes the single-value path; any other count builds a row-by-column grid.
            int output_cells_count = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);
            byte rc = 0;

            if (output_cells_count == 1)
            {
                // Only the array form of the native routine exists, so a one-element buffer
                // receives the single result.
                double[] TempArray1 = new double[1];
                if (ExtParams == null)
                {
                    rc = CumulDArrayU_Core(TempArray1, output_cells_count, min, max, values, values_count, probabilities, probabilities_count,
                                                U_Array, U_Array_Count, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // UseShiftValue decides whether the shift array is sent; otherwise null is
                    // passed in its place.
                    rc = CumulDArrayU_Core(TempArray1, output_cells_count, min, max, values, values_count, probabilities, probabilities_count,
                                                U_Array, U_Array_Count, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, -1, error_buffer);
                    ExtParams = null;
                }

                // A zero return means failure, and the shared buffer then holds the message
                // returned as text.
                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                double ResVal = TempArray1[0];
                // Double.MaxValue and Double.MinValue are finite, so they are matched first and
                // mapped to the positive and negative infinity results. A true infinity of either
                // sign maps to INFINITE_ALL.
                if (ResVal == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (ResVal == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(ResVal))
                    return Utils.INFINITE_ALL;

                return ResVal;
            }
            else //Report
            {
                // Sized from the context count. The copy loop below reads rows_count ×
                // columns_count entries, so this count must be at least that product.
                double[] Report = new double[output_cells_count];

                if (ExtParams == null)
                {
                    rc = CumulDArrayU_Core(Report, output_cells_count, min, max, values, values_count, probabilities, probabilities_count,
                                                U_Array, U_Array_Count, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = CumulDArrayU_Core(Report, output_cells_count, min, max, values, values_count, probabilities, probabilities_count,
                                                U_Array, U_Array_Count, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, -1, error_buffer);
                    ExtParams = null;
                }

                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                var CResult = new CellValue[rows_count, columns_count];
                int pos = 0;
                // The copy is row-major: cell (r, c) takes Report[r * columns_count + c]. For a
                // 2×3 range, cell (1, 2) takes Report[5].
                for (int r = 0; r < rows_count; r++)
                    for (int c = 0; c < columns_count; c++)
                        CResult[r, c] = Utils.return_distrib_value(Report[pos++]); //double (empty/text)
                return CResult;
            }
        }

        /// <summary>
        /// The culture is ignored, so every locale sees the same name that Name returns.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
        #endregion
    }
}
