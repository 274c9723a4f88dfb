/*
 * Exposes a spreadsheet function that takes min and max values, paired values and probabilities
 * arrays, a scalar U and optional bound and shift arguments, and gets its results from a native
 * library. Evaluate checks the arguments in order and returns text at the first bad one. When
 * arguments follow U, it builds CDistrExtendedParams, which can return a static value with no
 * native call. A single output cell goes through LantarioCumulD_Core with an out double; a
 * multi-cell range goes through LantarioCumulDArray_Core into a buffer that is copied row by row
 * into a CellValue grid. A static error buffer shared by all calls carries the native failure
 * message.
 */
using System;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioCumulDU : ICustomFunction
    {
        /// <summary>
        /// Nine positional arguments: four required, U at index 4, then four optional ones. Empty
        /// cells are not turned into 0, so an empty U can be detected as missing.
        /// </summary>
        readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //min 0
			new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //max 1
			new ParameterInfo(ParameterType.Array) {  ConvertEmptyValueToZero = false }, //values 2 
			new ParameterInfo(ParameterType.Array) {  ConvertEmptyValueToZero = false }, //probabilities 3
			new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //U 4
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //pBoundsMode 5
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 6
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 7
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false } //anyOptional 8
		};

        string functionName = "LantarioCumulDU";

        public LantarioCumulDU()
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

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Shared by every instance and call. Native routines write into it on failure, and it is
        /// read only after a zero return.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region DLL Import Functions
        /// <summary>
        /// Single-value form: it writes one result through rc, and Evaluate treats a 0 return as
        /// failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCumulD_Core(out double rc, double min, double max, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array form: it fills rc_len entries of rc and takes the same U, bound, shift and
        /// error-buffer arguments as the single form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCumulDArray_Core(double[] rc, int rc_len, double min, double max, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// U sits at this index; more than BaseParametersCount + 1 arguments switches on extended
        /// parsing.
        /// </summary>
        public static int BaseParametersCount = 4; //стандартное количество входных параметров

        //
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ExtParams = null;

            double min = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: min is not valid";

            double max = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref max))
                return "Error: max is not valid";

            //values
            double[] values;
            int values_count;
            // InitArray flattens the argument into a double array and reports its length, and both
            // native calls receive them as a pair.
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

            // Values and probabilities pair by position; for example, 3 values and 4 probabilities
            // are rejected here before any native call.
            if (values_count != probabilities_count)
                return "Error: Values and Probabilities arrays must be same size";

            // The native routine receives -1 when U is omitted or left empty.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // An empty U cell leaves -1 in place instead of failing.
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) //U
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // This block runs whether or not U was empty, as long as more than five arguments
                // were given.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the full argument list with BaseParametersCount as its position
                    // argument.
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // ReflectDistribBounds must succeed before pBoundsMode, pMin and pMax are
                    // passed on; if it fails, its Error text is returned.
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;

                    // When both checks pass, the static value is returned immediately, so output
                    // sizing and the native call never happen.
                    if (ExtParams.IsAllowedFixedTwister())
                        if (ExtParams.IsStaticValue())
                            return ExtParams.GetStaticValue();
                }
            }

            int columns_count = 1,
               rows_count = 1;
            // A count of 1 selects the single-value routine; any other count selects the array
            // routine and a rows × columns result.
            int output_cells_count = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);
            byte rc = 0;

            if (output_cells_count == 1)
            {
                // Written by the native call through out and read only after a nonzero return.
                double ResVal = 0;
                if (ExtParams == null)
                {
                    rc = LantarioCumulD_Core(out ResVal, min, max, values, values_count, probabilities, probabilities_count,
                               ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // UseShiftValue decides whether pShift is sent; otherwise null is passed for
                    // the shift.
                    rc = LantarioCumulD_Core(out ResVal, min, max, values, values_count, probabilities, probabilities_count,
                                        ref U, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, -1, error_buffer);
                    ExtParams = null;
                }

                // The checks are ordered: failure first, then Double.MaxValue and Double.MinValue,
                // which are finite and map to the positive and negative infinity results, then
                // true infinity, which maps to INFINITE_ALL.
                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (ResVal == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (ResVal == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(ResVal))
                    return Utils.INFINITE_ALL;

                return ResVal;
            }
            else //Report
            {
                // The loop below reads rows_count × columns_count entries, so the context count
                // must be at least that product.
                double[] Report = new double[output_cells_count];

                if (ExtParams == null)
                {
                    rc = LantarioCumulDArray_Core(Report, output_cells_count, min, max, values, values_count, probabilities, probabilities_count,
                                                ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioCumulDArray_Core(Report, output_cells_count, min, max, values, values_count, probabilities, probabilities_count,
                                                ref U, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, -1, error_buffer);
                    ExtParams = null;
                }

                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    var CResult = new CellValue[rows_count, columns_count];
                    int pos = 0;
                    // The copy is row-major: cell (r, c) takes Report[r * columns_count + c]. For
                    // a 3×2 range, cell (2, 1) takes Report[5].
                    for (int r = 0; r < rows_count; r++)
                        for (int c = 0; c < columns_count; c++)
                            CResult[r, c] = Utils.return_distrib_value(Report[pos++]); //double (empty/text)
                    return CResult;
                }
            }
        }

        /// <summary>
        /// The culture is ignored, so every locale gets the same fixed name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

    }
}
