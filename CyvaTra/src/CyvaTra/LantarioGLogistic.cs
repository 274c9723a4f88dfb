/*
 * Provides a volatile spreadsheet function with required arguments alpha, beta and gamma plus five
 * optional ones, and hands the numeric work to a native library. Evaluate validates the inputs and
 * reads an optional U. When further arguments follow, it lets CDistrExtendedParams check bounds or
 * supply a fixed value directly. The number of output cells decides between one scalar native call
 * and one array native call that fills a rows-by-cols block. Errors from either call are read back
 * from one static buffer shared by every instance.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioGLogistic : ICustomFunction
    {
        #region DLL Import
        /// <summary>
        /// Single-value native entry; a byte result of 0 signals failure, and the message is
        /// written into error_bufer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGLogistic_Core(out double rc, double alpha, double beta, double gamma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Multi-value native entry that writes rc_len results into the caller-allocated rc array.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGLogisticArray_Core(double[] rc, int rc_len, double alpha, double beta, double gamma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// One buffer for the whole class; concurrent or repeated calls all write into it, and its
        /// text is read only after a 0 result.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Three required arguments; the same value indexes the optional U argument and marks where
        /// CDistrExtendedParams starts reading.
        /// </summary>
        public static int BaseParametersCount = 3;
        #region IFunction Members

        private string functionName = "LantarioGLogistic";
        private readonly ParameterInfo[] functionParameters;

        public LantarioGLogistic()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
                {
                    // Applied to each of the eight arguments: an empty cell is not converted to 0,
                    // so omitted optional inputs stay distinguishable.
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Number;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double alpha = 0;
            // alpha, beta and gamma are converted in order, and the first that fails returns an
            // error string naming it.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            double gamma = 0;
            if (!Utils.coerce_to_double(parameters[2], ref gamma))
                return "Error: gamma is not valid";


            // Stays -1 and is sent to the native library as-is unless a fourth argument is present
            // and not missing.
            double U = -1;
            CDistrExtendedParams extParams = null;
            // The U argument needs at least four arguments; CDistrExtendedParams needs five or
            // more, so a call with exactly four skips it.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // A false from ReflectDistribBounds returns the object's own Error text before
                    // any native call.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;

                    // A fixed value from extParams short-circuits evaluation, so no native call is
                    // made in that case.
                    if (extParams.IsAllowedFixedTwister())
                        if (extParams.IsStaticValue())
                            return extParams.GetStaticValue();
                }
            }

            int rows, cols;
            // res_count is the number of cells the formula covers; 1 means a single value,
            // anything else the array path.
            int res_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte rc = 0;
            if (res_count == 1)
            {
                double res;

                if (extParams == null)
                {
                    rc = LantarioGLogistic_Core(out res, alpha, beta, gamma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is forwarded only if UseShiftValue is true, otherwise null; idTwister
                    // is always -1 here.
                    rc = LantarioGLogistic_Core(out res, alpha, beta, gamma, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }

                // A 0 return is handled first; after that, exact double.MaxValue and
                // double.MinValue results are turned into the infinity markers, and other
                // infinities into INFINITE_ALL.
                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (res == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (res == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(res))
                    return Utils.INFINITE_ALL;
                else
                    return res;                              
            }
            else
            {
                // Allocated with res_count slots, and the same count is given to the native call
                // as rc_len.
                double[] output_buffer = new double[res_count];
                if (extParams == null)
                {
                    rc = LantarioGLogisticArray_Core(output_buffer, res_count, alpha, beta, gamma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioGLogisticArray_Core(output_buffer, res_count, alpha, beta, gamma, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }

                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The flat buffer maps to cells row-major: for 3 rows and 2 cols, indices 0-1 fill
                // row 0, 2-3 row 1 and 4-5 row 2; values pass through Utils.return_distrib_value.
                CellValue[,] res = new CellValue[rows, cols];
                int idx = 0;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                        res[i, j] = Utils.return_distrib_value(output_buffer[idx++]);
                }

                return res;                               
            }                   

         
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
