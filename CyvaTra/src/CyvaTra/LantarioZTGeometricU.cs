/*
 * Registers a spreadsheet function whose single main argument p, optional U and optional extended
 * arguments are evaluated by a native library. Evaluate coerces p and then U, and may build a
 * CDistrExtendedParams from later arguments for bounds, shift or a static value. A one-cell output
 * uses the scalar native call, and multi-cell output is filled from the array call into a grid.
 * Errors from either call are read from a static buffer shared by all instances.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Numerics;


namespace CyvaTra
{
    public class LantarioZTGeometricU : ICustomFunction
    {
        #region DLLImport
        /// <summary>
        /// The returned byte is zero on failure. rc receives the result and U may be updated by
        /// reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTGeometric_Core([Out] out double rc, double p, ref double U, [In] [MarshalAs(UnmanagedType.LPArray)] Int32[] pBoundsMode = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMin = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMax = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pShiftValue = null, int idTwister = -1, [In, Out] byte[] error_bufer = null);

        /// <summary>
        /// rc must be allocated with at least rc_len doubles before the call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTGeometricArray_Core(Double[] rc, Int32 rc_len, double p, ref double U, [In] [MarshalAs(UnmanagedType.LPArray)] Int32[] pBoundsMode = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMin = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMax = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pShiftValue = null, int idTwister = -1, [In, Out] byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// With one main argument, U sits at index 1.
        /// </summary>
        public static int BaseParametersCount = 1; // parameters before U and extended params

        #region FunctionSetting
        private string functionName = "LantarioZTGeometricU";
        /// <summary>
        /// Static and shared across instances.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        public LantarioZTGeometricU()
        {
            // Six slots: p and U are marked mandatory, then four optional extended slots. Blank
            // cells are not converted to zero.
            functionParameters = new ParameterInfo[]
            {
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
            CDistrExtendedParams Extender = null;

            #region get main parameters
            // p is the only main argument, so its failure is the first possible error.
            double p = 0;
            if (!Utils.coerce_to_double(parameters[0], ref p))
                return "Error: p is not valid";

            #endregion

            #region get optional parameters
            // Stays -1 when U is missing or not supplied.
            double U = -1;
            // Count must be at least 2 for a U slot to exist.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) // U
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Three or more arguments build the extender; two do not.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    Extender = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!Extender.ReflectDistribBounds())
                        return Extender.Error;

                    // A static value is returned without a native call when a fixed generator is
                    // allowed.
                    if (Extender.IsAllowedFixedTwister())
                        if (Extender.IsStaticValue())
                            return Extender.GetStaticValue();
                }
            }




            #endregion

            int rows, columns;
            // One output cell takes the scalar path; more cells take the array path below.
            int out_cells_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            // here is C call:

            byte rc;
            if (out_cells_count == 1)
            { // scalar output
                double res = 0;

                if (Extender == null)
                {
                    rc = LantarioZTGeometric_Core(out res, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is passed only when UseShiftValue is true, and idTwister is -1 as in
                    // every call here.
                    rc = LantarioZTGeometric_Core(out res, p, ref U, Extender.pBoundsMode, Extender.pMin, Extender.pMax, Extender.UseShiftValue ? Extender.pShift : null, -1, error_buffer);
                    Extender = null;
                }

                // On a zero status the error text comes from the shared buffer.
                if (rc == 0) // error
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // MaxValue and MinValue are finite, so they are matched before the general
                // infinity check.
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
                // With no extender the optional arrays are all null.
                rc = LantarioZTGeometricArray_Core(rcvalue, out_cells_count, p, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                rc = LantarioZTGeometricArray_Core(rcvalue, out_cells_count, p, ref U, Extender.pBoundsMode, Extender.pMin, Extender.pMax, Extender.UseShiftValue ? Extender.pShift : null, -1, error_buffer);
                Extender = null;
            }

            if (rc == 0) // error
            {
                // Same error handling as the scalar path.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Row-major copy: for rows = 1 and columns = 4, k runs 0 to 3 across a single row.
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
        /// Returns the same name regardless of culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
