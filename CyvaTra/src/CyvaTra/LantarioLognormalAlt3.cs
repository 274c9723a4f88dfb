/*
 * Exposes a spreadsheet function driven by three required numbers, Mean, XHigh and p, plus an
 * optional U and extended settings, and computes its result through a native routine. Evaluate
 * validates arguments in order and may stop early on an error or a static value from
 * CDistrExtendedParams. It then sizes the output from the calling range and calls either the
 * single-value or the array entry point. A zero native return becomes the buffered error text, and
 * other results are converted into cell values.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using System;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Each instance holds only its parameter descriptor array, and the native bindings and error
    /// buffer are static.
    /// </summary>
    public class LantarioLognormalAlt3 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns zero on failure and leaves the message in error_bufer. U is passed by ref, so
        /// the native side may change it, though Evaluate does not read it again.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern byte LantarioLognormalAlt3_Core(out double rc, double Mean, double High, double p, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Writes rc_len results into the caller-allocated rc array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern byte LantarioLognormalAlt3Array_Core(double[] rc, int rc_len, double Mean, double High, double p, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// U sits at index 3, and any argument from index 4 on is treated as an extended setting.
        /// </summary>
        public static int BaseParametersCount = 3; // Mean, XHigh, p
        /// <summary>
        /// This buffer is shared by every evaluation of this class and is read by ReturnErrorStr
        /// only after a zero native return.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioLognormalAlt3";

        /// <summary>
        /// The eight descriptors follow argument order: three required, then U and four optional.
        /// ConvertEmptyValueToZero false lets a blank cell reach Evaluate unconverted.
        /// </summary>
        public LantarioLognormalAlt3()
        {
            // Initializes the array of the function parameters
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }
        // See the Name property description.
        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;

        // Indicates whether the return value is numeric, text or logical.
        ParameterType IFunction.ReturnType => ParameterType.Number;

        // Indicates whether the returned value may change when the spreadsheet is recalculated.
        bool IFunction.Volatile => true;

        // Called to calculate the function result.
        //   parameters -  an array of incoming arguments; 
        //   context    -  a context of the current calculation.
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // This stays null unless at least one argument follows U, and the null selects the
            // native overloads with no bounds or shift.
            CDistrExtendedParams ExParams = null;

            // GETTIN INPUT PARAMETERS
            double Mean = 0;
            // A failed coercion returns a text error at once, so later arguments are not examined.
            if (!Utils.coerce_to_double(parameters[0], ref Mean))
                return "Error: Mean is not valid";

            double xHigh = 0;
            if (!Utils.coerce_to_double(parameters[1], ref xHigh))
                return "Error: XHigh is not valid";

            double p = 0;
            if (!Utils.coerce_to_double(parameters[2], ref p))
                return "Error: p is not valid";

            // -1 is passed on when the U slot is absent or blank, and a supplied value replaces
            // it.
            double U = -1;      // random value
            if ((parameters.Count >= BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // With five or more arguments, the ones after U are parsed into bounds and shift
                // settings.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    ExParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result ends evaluation with the error text that ExParams collected.
                    if (!ExParams.ReflectDistribBounds())
                        return ExParams.Error;

                    if (ExParams.IsAllowedFixedTwister())
                        if (ExParams.IsStaticValue())
                            return ExParams.GetStaticValue();
                }
            }

            // WORKING OUT THE OUTPUT SIZE OF THE ARRAY
            int row_count = 1, col_count = 1;
            // A single output cell gives 1 and takes the scalar branch, while a larger range takes
            // the array branch.
            int array_size = Utils.GetOutputCellsCount(out row_count, out col_count, ref context);
            byte bRes = 0;

            if (array_size == 1)
            {
                double rc = 0;
                if (ExParams == null)
                {
                    bRes = LantarioLognormalAlt3_Core(out rc, Mean, xHigh, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    bRes = LantarioLognormalAlt3_Core(out rc, Mean, xHigh, p, ref U, ExParams.pBoundsMode, ExParams.pMin, ExParams.pMax, ExParams.UseShiftValue ? ExParams.pShift : null, -1, error_buffer);

                    // This drops the local reference, and nothing later in the method reads
                    // ExParams.
                    ExParams = null;
                }

                // Zero signals failure, and the message is then taken from the shared error
                // buffer.
                if (bRes == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                if (rc == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;

                if (rc == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;

                // This runs after the sentinel checks, so exact MaxValue and MinValue map to the
                // signed markers rather than this general one.
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }
            else
            {
                // The loop reads row_count times col_count entries, so it relies on array_size
                // covering that product.
                double[] rc_arr = new double[array_size];
                if (ExParams == null)
                {
                    bRes = LantarioLognormalAlt3Array_Core(rc_arr, array_size, Mean, xHigh, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    bRes = LantarioLognormalAlt3Array_Core(rc_arr, array_size, Mean, xHigh, p, ref U, ExParams.pBoundsMode, ExParams.pMin, ExParams.pMax, ExParams.UseShiftValue ? ExParams.pShift : null, -1, error_buffer);
                    ExParams = null;
                }

                if (bRes == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                CellValue[,] rc_matr = new CellValue[row_count, col_count];
                int counter = 0;
                // The results are copied in row-major order. With 3 rows and 1 column, rc_arr[0],
                // [1] and [2] fill rows 0, 1 and 2.
                for (int i = 0; i < row_count; i++)
                    for (int j = 0; j < col_count; j++)
                        rc_matr[i, j] = Utils.return_distrib_value(rc_arr[counter++]);

                return rc_matr;
            }
        }

        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
