/*
 * Exposes a spreadsheet function taking three value and probability pairs, six required numbers,
 * plus an optional U and extended bound and shift settings, and evaluates it through a native
 * routine. Evaluate coerces the six numbers in order and reads U only when its slot is filled. It
 * hands any later arguments to CDistrExtendedParams, which can end evaluation with an error or a
 * static value. The number of cells in the calling range decides between the scalar and the array
 * entry point. Native output is then turned into a number, an infinity marker, an error string or
 * a value matrix.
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
    /// An instance keeps its own parameter descriptors, and the native entry points and error
    /// buffer are shared statically.
    /// </summary>
    public class LantarioLognormalAlt6 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// A byte result of zero means failure, with text placed in error_bufer. U goes by ref, so
        /// the native code may overwrite it. The omitted trailing arguments mean no bounds, no
        /// shift and idTwister -1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern byte LantarioLognormalAlt6_Core(out double rc, double value1, double probability1, double value2, double probability2, double value3, double probability3, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Batch form, which fills rc with rc_len results in a single native call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern byte LantarioLognormalAlt6Array_Core(double[] rc, int rc_len, double value1, double probability1, double value2, double probability2, double value3, double probability3, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Number of required arguments: U is at index 6, and extended settings start at index 7.
        /// </summary>
        public static int BaseParametersCount = 6; // value1, probability1, value2, probability2, value3, probability3
        /// <summary>
        /// Failures from every evaluation of this class are written into this one static buffer,
        /// which is read right after a zero return.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioLognormalAlt6";

        /// <summary>
        /// The eleven descriptors follow argument order: six required numbers, then U and four
        /// optional extended settings. ConvertEmptyValueToZero false stops blanks from turning into
        /// 0.
        /// </summary>
        public LantarioLognormalAlt6()
        {
            // Initializes the array of the function parameters
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
            // This remains null unless an argument follows U, and that decides which native
            // overload arguments are used.
            CDistrExtendedParams ExParams = null;

            // GETTIN INPUT PARAMETERS
            double value1 = 0;
            // The six required arguments are validated one by one, and the first failure returns a
            // text error naming that argument.
            if (!Utils.coerce_to_double(parameters[0], ref value1))
                return "Error: value1 is not valid";

            double probability1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref probability1))
                return "Error: probability1 is not valid";

            double value2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref value2))
                return "Error: value2 is not valid";

            double probability2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref probability2))
                return "Error: probability2 is not valid";

            double value3 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref value3))
                return "Error: value3 is not valid";

            double probability3 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref probability3))
                return "Error: probability3 is not valid";

            // This stays -1 when U is not supplied or its cell is blank.
            double U = -1;      // random value
            // This block is entered when the list reaches the U slot, which here means seven or
            // more arguments.
            if ((parameters.Count >= BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // With eight or more arguments, those after U are parsed as extended settings.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    ExParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds cannot be applied, the error text held by ExParams is returned
                    // instead of a result.
                    if (!ExParams.ReflectDistribBounds())
                        return ExParams.Error;

                    // When the twister is allowed to be fixed and a static value exists, that
                    // value is returned without a native call.
                    if (ExParams.IsAllowedFixedTwister())
                        if (ExParams.IsStaticValue())
                            return ExParams.GetStaticValue();
                }
            }

            // WORKING OUT THE OUTPUT SIZE OF THE ARRAY
            int row_count = 1, col_count = 1;
            // The counts are filled from the context, and array_size is the number of output cells
            // the result must cover.
            int array_size = Utils.GetOutputCellsCount(out row_count, out col_count, ref context);
            byte bRes = 0;

            if (array_size == 1)
            {
                double rc = 0;
                if (ExParams == null)
                {
                    bRes = LantarioLognormalAlt6_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Bounds are always passed on this branch, but the shift array is passed only
                    // when UseShiftValue is set.
                    bRes = LantarioLognormalAlt6_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U, ExParams.pBoundsMode, ExParams.pMin, ExParams.pMax, ExParams.UseShiftValue ? ExParams.pShift : null, -1, error_buffer);

                    ExParams = null;
                }

                // Zero means the native routine failed, and its message is read from the shared
                // error buffer.
                if (bRes == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Exact Double.MaxValue and Double.MinValue act as sentinels for positive and
                // negative infinity and are tested before is_infinity.
                if (rc == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;

                if (rc == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;

                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }
            else
            {
                // The fill loop below reads row_count times col_count slots, so array_size must be
                // at least that product.
                double[] rc_arr = new double[array_size];
                if (ExParams == null)
                {
                    bRes = LantarioLognormalAlt6Array_Core(rc_arr, array_size, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    bRes = LantarioLognormalAlt6Array_Core(rc_arr, array_size, value1, probability1, value2, probability2, value3, probability3, ref U, ExParams.pBoundsMode, ExParams.pMin, ExParams.pMax, ExParams.UseShiftValue ? ExParams.pShift : null, -1, error_buffer);
                    ExParams = null;
                }

                if (bRes == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                CellValue[,] rc_matr = new CellValue[row_count, col_count];
                int counter = 0;
                // The matrix is filled in row-major order. For a 2 by 2 range, rc_arr[0] and [1]
                // fill row 0, and rc_arr[2] and [3] fill row 1, each passed through
                // return_distrib_value.
                for (int i = 0; i < row_count; i++)
                    for (int j = 0; j < col_count; j++)
                        rc_matr[i, j] = Utils.return_distrib_value(rc_arr[counter++]);

                return rc_matr;
            }
        }

        /// <summary>
        /// The name ignores culture and matches the Name property.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
