/*
 * Exposes the aggregate DePril calculation as a volatile spreadsheet function whose numerics run
 * in a native core library. Evaluate validates the probabilities and N arrays, the required Base,
 * and the optional K and U. It then hands any further arguments to CDistrExtendedParams, which can
 * answer with a fixed value before the core is called. The number of output cells taken from the
 * evaluation context picks the scalar core entry or the array entry. Both entries report failures
 * through a shared static error buffer that Utils turns into the returned text.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioAggregateDePril : ICustomFunction
    {
        /// <summary>
        /// Shared by every call to either core entry; the core writes its message here when it
        /// returns 0, and Utils.ReturnErrorStr reads it back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Index of the first argument after probabilities, N, Base and K; U is read at this index
        /// and the extended arguments are handled from here on.
        /// </summary>
        public static int BaseParametersCount = 4;
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioAggregateDePril_Core(out double rc, double[] prob, double[] n, Int64 J, Int64 M, double Base, int[] pK, double[] pU = null, Int32 idTwister = -1, byte[] error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioAggregateDePrilArray_Core(double[] rc, int rc_len, double[] prob, double[] n, Int64 J, Int64 M, double Base, int[] pK, double[] pU = null, Int32 idTwister = -1, byte[] error_bufer = null);


        string functionName = "LantarioAggregateDePril";

        public LantarioAggregateDePril()
        {
            // Nine arguments: the two arrays and Base are required, and six single values are
            // optional. Empty cells are not turned into zero, so the checks in Evaluate can tell a
            // missing argument from a real zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleValue){ConvertEmptyValueToZero = false},

                new ParameterInfo(ParameterType.SingleValue, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleValue, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleValue, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleValue, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleValue, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleValue, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
            };
        }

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
            get { return ParameterType.SingleValue; }
        }
        bool IFunction.Volatile
        {
            // Volatile, so the sheet recalculates it on every recalculation and not only when its
            // inputs change.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extended_params = null;

            double[] prob;
            int prob_count;

            if (!CDigitsArray.InitArray(parameters[0], out prob, out prob_count, false))
                return "Error: {probabilities} array is not valid";

            double[] digits;
            int digits_row, digits_col, digits_count;

            // The row and column counts of N are kept because the column count, not the total
            // count, is passed to the core as M.
            if (!CDigitsArray.InitArray(parameters[1], out digits, out digits_row, out digits_col, out digits_count, false))
                return "Error: {N} array is not valid";

            double Base_Val = 0.0;

            if (Utils.param_is_missing(parameters[2]))
                return "Error: Base is missing";

            if (!Utils.coerce_to_double(parameters[2], ref Base_Val))
                return "Error: Base is not valid";

            int[] K = null;
            // The count check guards the index. With K absent or empty, null is passed to the core
            // instead of a one-element array.
            if (parameters.Count >= 4)
				if (!Utils.param_is_missing(parameters[3]))
                {
                    int K0 = 0;
                    if (!Utils.coerce_to_int(parameters[3], ref K0))
                        return "Error: \"K\" is not valid";
                    K = new int[] { K0 };
                }

            // U keeps -1 when its argument is absent or empty, and is still passed to the core in
            // a one-element array.
            double U_par = -1.0;

            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U_par))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Created only when there is an argument past U; it receives the whole list
                    // together with BaseParametersCount.
                    extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extended_params.ReflectDistribBounds())
                        return extended_params.Error;
                    // When a fixed twister is allowed and the extended arguments call for a static
                    // value, that value is returned without running the core.
                    if (extended_params.IsAllowedFixedTwister())
                        if (extended_params.IsStaticValue())
                            return extended_params.GetStaticValue();
                }
            }

            int rowCount = 1;
            int colCount = 1;
            // rowCount and colCount receive the shape of the calling cell range; a single cell
            // takes the scalar path below.
            int outputCellsCount = Utils.GetOutputCellsCount(out rowCount, out colCount, ref context);

            double[] pU = new double[] { U_par };
            Byte result = 0;


            if (outputCellsCount == 1)
            {
                double rc = 0;
                // prob_count is passed as J and the N array's column count as M, with -1 as
                // idTwister.
                result = LantarioAggregateDePril_Core(out rc, prob, digits, prob_count, digits_col, Base_Val, K, pU, -1, error_buffer);
                pU = null;

                if (result == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // The core signals infinities with the extreme double values. MaxValue becomes the
                // positive-infinity result, MinValue the negative one, and any other infinity the
                // general one.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }

            // ARRAY FUNCTON
            double[] values = new double[outputCellsCount];

            // The array core receives the whole buffer and its length, and fills every output
            // cell.
            result = LantarioAggregateDePrilArray_Core(values, outputCellsCount, prob, digits, prob_count, digits_col, Base_Val, K, pU, -1, error_buffer);
            pU = null;

            if (result == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // Values are laid out row by row. In a 2 by 3 output the first row takes indexes 0 to
            // 2, so values[4] lands in Xvalues[1,1].
            CellValue[,] Xvalues = new CellValue[rowCount, colCount];
            int indexV = 0;
            for (int ir = 0; ir < rowCount; ++ir)
            {
                for (int ic = 0; ic < colCount; ++ic)
                    Xvalues[ir, ic] = Utils.return_distrib_value(values[indexV++]);
            }
            return Xvalues;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
