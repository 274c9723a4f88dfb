/*
 * Exposes a spreadsheet function that checks five required numeric arguments, optionally reads U
 * and extended bound and shift settings, and passes them to a native routine that returns one
 * value or fills an array. Evaluate coerces the required arguments first. It builds
 * CDistrExtendedParams only when arguments past U are given, and that object may end evaluation
 * early with an error or a static value. The size of the calling cell range then picks the scalar
 * or the array entry point. Native results become spreadsheet values, with the extreme sentinels
 * mapped to infinity markers.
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
    /// Each instance holds its own parameter descriptors, while the native entry points and the
    /// error buffer are static and shared by all instances.
    /// </summary>
    public class LantarioLognormalAlt : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// A zero return means failure, with the message written into error_bufer. U is passed by
        /// ref, so the native side may write it back. The trailing arguments default to no bounds,
        /// no shift and idTwister -1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern byte LantarioLognormalAlt_Core(out double rc, double value1, double probability1, double value2, double probability2, double minimum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array variant, which fills rc with rc_len results in one call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern byte LantarioLognormalAltArray_Core(double[] rc, int rc_len, double value1, double probability1, double value2, double probability2, double minimum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Number of required arguments: index 5 holds U, and arguments from index 6 on go to
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 5; // value1, probability1, value2, probability2, minimum  
        /// <summary>
        /// Because this buffer is static, every evaluation of this class writes failures into the
        /// same bytes, and ReturnErrorStr reads them right after a zero return.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioLognormalAlt";

        /// <summary>
        /// The ten descriptors follow argument order: five required numbers, then U and four
        /// optional extended settings. ConvertEmptyValueToZero false keeps a blank cell from
        /// arriving as 0.
        /// </summary>
        public LantarioLognormalAlt()
        {
            // Initializes the array of the function parameters
            functionParameters = new ParameterInfo[] {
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
            CDistrExtendedParams ExParams = null;

            // GETTIN INPUT PARAMETERS
            double value1 = 0;
            // The required arguments are checked in order, and the first one that cannot be
            // coerced ends evaluation with a text error naming it.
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

            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[4], ref minimum))
                return "Error: minimum is not valid";

            double U = -1;      // random value
            // This block is entered once the list reaches the U slot, that is, with six or more
            // arguments here.
            if ((parameters.Count >= BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extended parsing runs only with at least one argument past U, e.g. seven
                // arguments.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    ExParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ExParams.ReflectDistribBounds())
                        return ExParams.Error;

                    // When both checks pass, the static value is returned and no native call is
                    // made.
                    if (ExParams.IsAllowedFixedTwister())
                        if (ExParams.IsStaticValue())
                            return ExParams.GetStaticValue();
                }
            }

            // WORKING OUT THE OUTPUT SIZE OF THE ARRAY
            int row_count = 1, col_count = 1;
            // The row and column counts come from the calling range, and a count of 1 selects the
            // scalar path.
            int array_size = Utils.GetOutputCellsCount(out row_count, out col_count, ref context);
            byte bRes = 0;

            if (array_size == 1)
            {
                double rc = 0;
                if (ExParams == null)
                {
                    bRes = LantarioLognormalAlt_Core(out rc, value1, probability1, value2, probability2, minimum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is set, and null is
                    // passed otherwise.
                    bRes = LantarioLognormalAlt_Core(out rc, value1, probability1, value2,probability2, minimum, ref U, ExParams.pBoundsMode, ExParams.pMin, ExParams.pMax, ExParams.UseShiftValue ? ExParams.pShift : null, -1, error_buffer);

                    ExParams = null;
                }

                if (bRes == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Exact Double.MaxValue and Double.MinValue are treated as sentinels and become
                // signed infinity markers before the general infinity test.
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
                // The fill loop below reads row_count times col_count entries, so it relies on
                // array_size being at least that product.
                double[] rc_arr = new double[array_size];
                if (ExParams == null)
                {
                    bRes = LantarioLognormalAltArray_Core(rc_arr, array_size, value1, probability1, value2 ,probability2, minimum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    bRes = LantarioLognormalAltArray_Core(rc_arr, array_size, value1, probability1, value2, probability2, minimum, ref U, ExParams.pBoundsMode, ExParams.pMin, ExParams.pMax, ExParams.UseShiftValue ? ExParams.pShift : null, -1, error_buffer);
                    ExParams = null;
                }

                if (bRes == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                CellValue[,] rc_matr = new CellValue[row_count, col_count];
                int counter = 0;
                // The matrix is filled row by row. For 2 rows and 3 columns, rc_arr[0..2] go to
                // row 0 and rc_arr[3..5] go to row 1, each converted by return_distrib_value.
                for (int i = 0; i < row_count; i++)
                    for (int j = 0; j < col_count; j++)
                        rc_matr[i, j] = Utils.return_distrib_value(rc_arr[counter++]);

                return rc_matr;
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
