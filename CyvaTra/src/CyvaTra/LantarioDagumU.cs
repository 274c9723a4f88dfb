/*
 * Exposes a spreadsheet function that takes three shape arguments a, b and p, an optional scalar U
 * and optional bound and shift arguments, and computes its result in a native library. Evaluate
 * coerces the arguments in order and stops with text at the first invalid one. When arguments
 * follow U, it builds CDistrExtendedParams, which may short-circuit with a static value. A
 * one-cell output calls LantarioDagum_Core; a larger range calls LantarioDagumArray_Core and
 * copies the buffer row by row into a CellValue grid. A static error buffer shared by all calls
 * holds the native failure text.
 */
using System;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioDagumU : ICustomFunction
    {
        /// <summary>
        /// Eight positional arguments: a, b and p, U at index 3, then four optional ones. Empty
        /// cells are not converted to 0, so a blank U stays detectable.
        /// </summary>
        readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //a 0
			new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //b 1
			new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //p 2
			new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //U 3
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //pBoundsMode 4
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 5
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 6
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false } //anyOptional 7
		};

        string functionName = "LantarioDagumU";

        public LantarioDagumU()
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
        /// Shared by all instances and calls. It is passed to every native call and read only after
        /// a zero return.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region DLL Import Functions
        /// <summary>
        /// Single-value form: it writes one result through rc, and a 0 return is treated as
        /// failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDagum_Core(out double rc, double a, double b, double p, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array form: it fills rc_len entries of rc and takes the same U, bound and shift
        /// arguments as the single form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDagumArray_Core(double[] rc, int rc_len, double a, double b, double p, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        //Ok [a, b, p] <0.3>
        //Ok [a, b, p, min, max] <0.3> 5
        //Ok [a, b, p, min, max, Shiftb] <0.3> 6
        //Ok [a, b, p, min, max, Shiftb, IdTwistrt] <0.3> 7

        public static int BaseParametersCount = 3; //стандартное количество входных параметров

        //
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ExtParams = null;

            double a = 0.0;
            // a, b and p are coerced in order, and the first failure returns its own message
            // without reading the rest.
            if (!Utils.coerce_to_double(parameters[0], ref a))
                return "Error: a is not valid";

            double b = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: b is not valid";

            double p = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref p))
                return "Error: p is not valid";

            // The native routine receives -1 when U is omitted or blank.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) //U
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // With exactly four arguments (a, b, p, U) no extended parsing happens; with five
                // or more, CDistrExtendedParams is built even if U was blank.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the full argument list with BaseParametersCount as its position
                    // argument.
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Bounds must be reflected successfully before the bound arrays are passed; if
                    // this fails, its Error text is the result.
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;

                    // If both checks pass, the static value is returned immediately and no native
                    // routine runs.
                    if (ExtParams.IsAllowedFixedTwister())
                        if (ExtParams.IsStaticValue())
                            return ExtParams.GetStaticValue();
                }
            }

            int columns_count = 1,
               rows_count = 1;
            // Fills rows_count and columns_count from the context. A result of 1 uses the
            // single-value routine; anything else uses the array routine.
            int output_cells_count = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);
            byte rc = 0;

            if (output_cells_count == 1)
            {
                // Set through out by the native call and only inspected after a nonzero return.
                double ResVal = 0;
                if (ExtParams == null)
                {
                    rc = LantarioDagum_Core(out ResVal, a, b, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // UseShiftValue decides whether pShift is sent; otherwise the shift pointer is
                    // null.
                    rc = LantarioDagum_Core(out ResVal, a, b, p, ref U, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, -1, error_buffer);
                    ExtParams = null;
                }

                // After a successful call, Double.MaxValue and Double.MinValue, which are finite,
                // map to the positive and negative infinity results, and a true infinity maps to
                // INFINITE_ALL.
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
                // The copy below reads rows_count × columns_count entries, so the context count
                // must be at least that product.
                double[] Report = new double[output_cells_count];

                if (ExtParams == null)
                {
                    rc = LantarioDagumArray_Core(Report, output_cells_count, a, b, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioDagumArray_Core(Report, output_cells_count, a, b, p, ref U, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, -1, error_buffer);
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
        /// The culture is ignored, so the name is the same in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

    }
}
