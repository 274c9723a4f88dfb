/*
 * Exposes a spreadsheet function that takes alpha, beta and lambda, an optional scalar U and
 * optional bound and shift arguments, and obtains values from a native library. Evaluate coerces
 * the arguments in order and returns text at the first invalid one. Arguments beyond U go to
 * CDistrExtendedParams, which may return a static value before any native call. A one-cell output
 * uses LantarioDelaporte_Core; a larger range uses LantarioDelaporteArray_Core, whose buffer is
 * copied row by row into a CellValue grid. Failures are reported through a static error buffer
 * shared by every call.
 */
using System;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioDelaporteU : ICustomFunction
    {
        /// <summary>
        /// Eight positional arguments: alpha, beta and lambda, U at index 3, then four optional
        /// ones. Empty cells are not treated as 0, so a blank U can be recognised as missing.
        /// </summary>
        readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //alpha 0
			new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //beta 1
			new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //lambda 2
			new ParameterInfo(ParameterType.Number) {  ConvertEmptyValueToZero = false }, //U 3
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //pBoundsMode 4
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 5
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 6
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false } //anyOptional 7
		};

        string functionName = "LantarioDelaporteU";

        public LantarioDelaporteU()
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
        /// Shared by all instances and calls. It is handed to each native call and read only when
        /// that call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region DLL Import Functions
        /// <summary>
        /// Single-value form: it writes one result through rc, and a 0 return is treated as
        /// failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDelaporte_Core(out double rc, double alpha, double beta, double lambda, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array form: it fills rc_len entries of rc and takes the same U, bound and shift
        /// arguments as the single form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDelaporteArray_Core(double[] rc, int rc_len, double alpha, double beta, double lambda, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion


        //Ok [a, b, lambda]<0.4> -1/3 (1/2)
        //Ok [a, b, lambda, Shiftb]<0.4> 5
        //Ok [a, b, lambda, Shiftb, IdTwistrt]<0.4> 6

        public static int BaseParametersCount = 3; //стандартное количество входных параметров

        //
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ExtParams = null;

            double alpha = 0.0;
            // alpha, beta and lambda are coerced in order, and the first failure returns its own
            // message.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            double lambda = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref lambda))
                return "Error: lambda is not valid";

            // The native routine receives -1 when U is omitted or blank.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) //U
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extended parsing needs more than four arguments; for example, alpha, beta,
                // lambda, U and one bound value trigger it, even if U is blank.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the full argument list with BaseParametersCount as its position
                    // argument.
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Bound reflection must succeed before pBoundsMode, pMin and pMax are passed
                    // to the native routine; if it fails, its Error text is returned.
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;

                    // When both checks pass, the static value is returned directly and no native
                    // routine is called.
                    if (ExtParams.IsAllowedFixedTwister())
                        if (ExtParams.IsStaticValue())
                            return ExtParams.GetStaticValue();
                }
            }

            int columns_count = 1,
               rows_count = 1;
            // The context gives the cell count and shape. One cell uses the single-value routine;
            // any other count uses the array routine.
            int output_cells_count = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);
            byte rc = 0;

            if (output_cells_count == 1)
            {
                // Filled through out by the native call and only examined after a nonzero return.
                double ResVal = 0;
                if (ExtParams == null)
                {
                    rc = LantarioDelaporte_Core(out ResVal, alpha, beta, lambda, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // UseShiftValue decides whether pShift is sent; otherwise the shift pointer is
                    // null.
                    rc = LantarioDelaporte_Core(out ResVal, alpha, beta, lambda, ref U, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, -1, error_buffer);
                    ExtParams = null;
                }

                // The order matters: failure first, then the finite sentinels Double.MaxValue and
                // Double.MinValue, which map to the positive and negative infinity results, then a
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
                // must cover that product.
                double[] Report = new double[output_cells_count];

                if (ExtParams == null)
                {
                    rc = LantarioDelaporteArray_Core(Report, output_cells_count, alpha, beta, lambda, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioDelaporteArray_Core(Report, output_cells_count, alpha, beta, lambda, ref U, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, -1, error_buffer);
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
                    // The copy is row-major: cell (r, c) takes Report[r * columns_count + c]. In a
                    // 1×4 row, cell (0, 3) takes Report[3].
                    for (int r = 0; r < rows_count; r++)
                        for (int c = 0; c < columns_count; c++)
                            CResult[r, c] = Utils.return_distrib_value(Report[pos++]); //double (empty/text)
                    return CResult;
                }
            }
        }

        /// <summary>
        /// The culture is ignored, so every locale sees the same name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

    }
}
