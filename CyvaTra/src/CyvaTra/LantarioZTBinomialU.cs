/*
 * Provides a spreadsheet function that reads n and p, an optional U and optional extended
 * arguments, and forwards them to a native library. Evaluate validates n, then p, then U, and
 * stops at the first failure with a text error. Extra arguments go to CDistrExtendedParams, which
 * can reject bounds or supply a static value in place of a native call. A single output cell uses
 * the scalar native entry point and a wider range uses the array entry point. Error text comes
 * back through one static buffer shared by all instances.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Numerics;


namespace CyvaTra
{
    public class LantarioZTBinomialU : ICustomFunction
    {
        #region DLLImport
        /// <summary>
        /// Writes one result into rc and returns a status byte, where zero means failure. U is
        /// passed by reference so the native code can update it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBinomial_Core([Out] out double rc, double n, double p, ref double U, [In] [MarshalAs(UnmanagedType.LPArray)] Int32[] pBoundsMode = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMin = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMax = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pShiftValue = null, int idTwister = -1, [In, Out] byte[] error_bufer = null);

        /// <summary>
        /// Fills rc with rc_len values, so the caller must allocate at least rc_len doubles.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBinomialArray_Core(Double[] rc, Int32 rc_len, double n, double p, ref double U, [In] [MarshalAs(UnmanagedType.LPArray)] Int32[] pBoundsMode = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMin = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMax = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pShiftValue = null, int idTwister = -1, [In, Out] byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// Doubles as the index of U, since n and p fill positions 0 and 1.
        /// </summary>
        public static int BaseParametersCount = 2; // parameters before U and extended params

        #region FunctionSetting
        private string functionName = "LantarioZTBinomialU";
        /// <summary>
        /// Shared by every instance and evaluation because it is static.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        public LantarioZTBinomialU()
        {
            // Seven slots: n, p and U are marked mandatory and four optional extended slots
            // follow. Empty cells are not turned into zero.
            functionParameters = new ParameterInfo[]
            {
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
        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Null means no extended arguments, which sends null bound and shift arrays to the
            // native call.
            CDistrExtendedParams Extender = null;

            #region get main parameters
            double n = 0;
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";

            double p = 0;
            if (!Utils.coerce_to_double(parameters[1], ref p))
                return "Error: p is not valid";

            #endregion

            #region get optional parameters
            // Left at -1 when the U cell is missing or no third argument exists.
            double U = -1;
            // With only n and p the count is 2 and this block is skipped.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) // U
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // A fourth argument or more creates the extender; exactly three does not.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    Extender = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A bounds failure returns the extender's error text before any native work.
                    if (!Extender.ReflectDistribBounds())
                        return Extender.Error;

                    // A static value short-circuits evaluation when a fixed generator is allowed.
                    if (Extender.IsAllowedFixedTwister())
                        if (Extender.IsStaticValue())
                            return Extender.GetStaticValue();
                }
            }




            #endregion

            int rows, columns;
            // out_cells_count decides between scalar and array output.
            int out_cells_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            // here is C call:

            byte rc;
            if (out_cells_count == 1)
            { // scalar output
                double res = 0;

                if (Extender == null)
                {
                    rc = LantarioZTBinomial_Core(out res, n, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is passed only when UseShiftValue is true.
                    rc = LantarioZTBinomial_Core(out res, n, p, ref U, Extender.pBoundsMode, Extender.pMin, Extender.pMax, Extender.UseShiftValue ? Extender.pShift : null, -1, error_buffer);
                    Extender = null;
                }

                // On a zero status the error text is read from the shared buffer the call just
                // filled.
                if (rc == 0) // error
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // These finite extremes must be tested before the infinity check, because that
                // check would not match them.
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
            // With no extender, all four optional arrays are null and idTwister is -1.
            if (Extender == null)
            {
                rc = LantarioZTBinomialArray_Core(rcvalue, out_cells_count, n, p, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                rc = LantarioZTBinomialArray_Core(rcvalue, out_cells_count, n, p, ref U, Extender.pBoundsMode, Extender.pMin, Extender.pMax, Extender.UseShiftValue ? Extender.pShift : null, -1, error_buffer);
                Extender = null;
            }

            if (rc == 0) // error
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Row-major copy: with rows = 2 and columns = 1, rcvalue[0] and rcvalue[1] become
            // res_array[0, 0] and res_array[1, 0]. Each value passes through return_distrib_value.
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
        /// The name is the same for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
