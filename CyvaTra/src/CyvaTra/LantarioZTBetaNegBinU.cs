/*
 * Exposes a spreadsheet function that reads s, alpha and beta, an optional U and optional extended
 * arguments, and passes them to a native library. Evaluate coerces the arguments in order and
 * returns an error string on the first bad one. CDistrExtendedParams handles bounds, shift and a
 * possible fixed static value. The scalar native entry point serves a single output cell and the
 * array entry point serves a larger range. Failures come back through a static byte buffer that
 * all instances share.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Numerics;


namespace CyvaTra
{
    public class LantarioZTBetaNegBinU : ICustomFunction
    {
        #region DLLImport
        /// <summary>
        /// Scalar entry point: writes one result into rc and returns a status byte that Evaluate
        /// treats as failure when zero. U goes by reference, so the native side can read and change
        /// it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBetaNegBin_Core([Out] out double rc, double s, double alpha, double beta, ref double U, [In] [MarshalAs(UnmanagedType.LPArray)] Int32[] pBoundsMode = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMin = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMax = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pShiftValue = null, int idTwister = -1, [In, Out] byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: fills the caller-allocated rc with rc_len values, so rc must hold at
        /// least rc_len elements. The other arguments mirror the scalar call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBetaNegBinArray_Core(Double[] rc, Int32 rc_len, double s, double alpha, double beta, ref double U, [In] [MarshalAs(UnmanagedType.LPArray)] Int32[] pBoundsMode = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMin = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMax = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pShiftValue = null, int idTwister = -1, [In, Out] byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// Also the index of U, because s, alpha and beta take positions 0 to 2. The same count is
        /// handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3; // parameters before U and extended params

        #region FunctionSetting
        private string functionName = "LantarioZTBetaNegBinU";
        /// <summary>
        /// Static, so every instance and every evaluation writes into the same bytes.
        /// ReturnErrorStr reads them back after a zero status.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        public LantarioZTBetaNegBinU()
        {
            // Eight slots: s, alpha, beta and U are marked mandatory and the last four are
            // optional. ConvertEmptyValueToZero = false keeps an empty cell from arriving as a
            // numeric zero.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Mandatory) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Mandatory) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Mandatory) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Mandatory) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }
        #endregion

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Scalar;
        /// <summary>
        /// Non-volatile, so the spreadsheet engine recalculates it only when its inputs change.
        /// </summary>
        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null when no extended arguments follow U, and that null state later selects
            // the native calls with null bound and shift arrays.
            CDistrExtendedParams Extender = null;

            #region get main parameters
            double s = 0;
            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";

            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            #endregion

            #region get optional parameters
            // The native call receives -1 whenever U is absent or its cell is missing. A supplied
            // U replaces it.
            double U = -1;    
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) // U
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // With exactly four arguments Extender stays null; a fifth or later argument
                // triggers construction of CDistrExtendedParams.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    Extender = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!Extender.ReflectDistribBounds())
                        return Extender.Error;

                    // When a fixed generator is allowed and the extender holds a static value,
                    // that value is returned and no native call is made.
                    if (Extender.IsAllowedFixedTwister())
                        if (Extender.IsStaticValue())
                            return Extender.GetStaticValue();
                }
            }




            #endregion

            int rows, columns;
            // A count of 1 takes the scalar path; otherwise rows and columns shape the returned
            // grid.
            int out_cells_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            // here is C call:

            byte rc;
            if (out_cells_count == 1)
            { // scalar output
                double res = 0;

                if (Extender == null)
                {
                    rc = LantarioZTBetaNegBin_Core(out res, s, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is set, otherwise null
                    // goes in its place. idTwister is -1 in every call here.
                    rc = LantarioZTBetaNegBin_Core(out res, s, alpha, beta, ref U, Extender.pBoundsMode, Extender.pMin, Extender.pMax, Extender.UseShiftValue ? Extender.pShift : null, -1, error_buffer);
                    Extender = null;
                }

                // On a zero status the message is decoded from error_buffer, which this same call
                // wrote into.
                if (rc == 0) // error
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Double.MaxValue and Double.MinValue are finite, so exact equality catches them
                // before the general infinity test. They map to the positive and negative infinity
                // results.
                if (res == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (res == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(res))
                    return Utils.INFINITE_ALL;

                return res;
            }

            // array output

            double[] rcvalue = new double[out_cells_count];
            if (Extender == null)
            {
                rc = LantarioZTBetaNegBinArray_Core(rcvalue, out_cells_count, s, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                rc = LantarioZTBetaNegBinArray_Core(rcvalue, out_cells_count, s, alpha, beta, ref U, Extender.pBoundsMode, Extender.pMin, Extender.pMax, Extender.UseShiftValue ? Extender.pShift : null, -1, error_buffer);
                Extender = null;
            }

            if (rc == 0) // error
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Fills the grid row by row from the flat buffer. With rows = 2 and columns = 3, k
            // runs 0 to 5 and rcvalue[3] lands in res_array[1, 0]. rows * columns must not exceed
            // out_cells_count.
            CellValue[,] res_array = new CellValue[rows, columns];
            int k = 0;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                    res_array[r, c] = Utils.return_distrib_value(rcvalue[k++]);
            }
            return res_array;
        }
        /// <summary>
        /// Returns the same fixed name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
