/*
 * Implements a spreadsheet function that takes alpha, beta and lambda, an optional U and optional
 * extended arguments, and computes its result in a native library. Evaluate coerces each main
 * argument in turn and returns a named error on the first that fails. It then reads U, and
 * CDistrExtendedParams handles any arguments beyond U. The output range size picks the scalar
 * native call or the array native call. Both calls share a static error buffer, and numeric
 * results are mapped to infinity markers or copied into a cell grid.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Numerics;


namespace CyvaTra
{
    public class LantarioZTDelaporteU : ICustomFunction
    {
        #region DLLImport
        /// <summary>
        /// Returns a status byte where zero signals failure and writes the single result into rc. U
        /// is by reference, so its value after the call may differ.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTDelaporte_Core([Out] out double rc, double alpha, double beta, double lambda, ref double U, [In] [MarshalAs(UnmanagedType.LPArray)] Int32[] pBoundsMode = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMin = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMax = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pShiftValue = null, int idTwister = -1, [In, Out] byte[] error_bufer = null);

        /// <summary>
        /// The caller supplies rc and its length rc_len, and rc must have at least that many
        /// elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTDelaporteArray_Core(Double[] rc, Int32 rc_len, double alpha, double beta, double lambda, ref double U, [In] [MarshalAs(UnmanagedType.LPArray)] Int32[] pBoundsMode = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMin = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pMax = null, [In] [MarshalAs(UnmanagedType.LPArray)] Double[] pShiftValue = null, int idTwister = -1, [In, Out] byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// Position of U: alpha, beta and lambda occupy indexes 0 to 2, so U sits at index 3.
        /// </summary>
        public static int BaseParametersCount = 3; // parameters before U and extended params

        #region FunctionSetting
        private string functionName = "LantarioZTDelaporteU";
        /// <summary>
        /// One static buffer backs every instance, so all evaluations write error text into the
        /// same bytes.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        public LantarioZTDelaporteU()
        {
            // Eight scalar slots: alpha, beta, lambda and U are mandatory, followed by four
            // optional extended slots. ConvertEmptyValueToZero = false keeps blanks from reading
            // as 0.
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
        /// Not volatile, so recalculation happens only when inputs change.
        /// </summary>
        bool IFunction.Volatile => false;

        /// <summary>
        /// Argument order matters: alpha is checked first, so a call with both alpha and lambda
        /// invalid reports only alpha.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // A null Extender later selects the native calls with null bound and shift arrays.
            CDistrExtendedParams Extender = null;

            #region get main parameters
            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            double lambda = 0;
            if (!Utils.coerce_to_double(parameters[2], ref lambda))
                return "Error: lambda is not valid";

            #endregion

            #region get optional parameters
            // The native side sees -1 unless a non-missing U argument was coerced successfully.
            double U = -1;
            // Needs at least four arguments for U to exist.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) // U
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Example: five arguments means one extended argument, so the extender is built;
                // four leaves it null.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    Extender = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Invalid bounds return the extender's error text and skip the native call.
                    if (!Extender.ReflectDistribBounds())
                        return Extender.Error;

                    // With a fixed generator allowed and a static value available, that value is
                    // returned directly.
                    if (Extender.IsAllowedFixedTwister())
                        if (Extender.IsStaticValue())
                            return Extender.GetStaticValue();
                }
            }




            #endregion

            int rows, columns;
            // The context's output shape decides the path: one cell is scalar, more cells fill an
            // array.
            int out_cells_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            // here is C call:

            byte rc;
            if (out_cells_count == 1)
            { // scalar output
                double res = 0;

                if (Extender == null)
                {
                    rc = LantarioZTDelaporte_Core(out res, alpha, beta, lambda, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array goes through only when UseShiftValue is set.
                    rc = LantarioZTDelaporte_Core(out res, alpha, beta, lambda, ref U, Extender.pBoundsMode, Extender.pMin, Extender.pMax, Extender.UseShiftValue ? Extender.pShift : null, -1, error_buffer);
                    Extender = null;
                }

                // On a zero status the message comes from the buffer this call filled.
                if (rc == 0) // error
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Exact-equality checks on the finite extremes come first because the later
                // infinity check does not match them.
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
                rc = LantarioZTDelaporteArray_Core(rcvalue, out_cells_count, alpha, beta, lambda, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                // Same as the scalar call but writes out_cells_count values into rcvalue.
                rc = LantarioZTDelaporteArray_Core(rcvalue, out_cells_count, alpha, beta, lambda, ref U, Extender.pBoundsMode, Extender.pMin, Extender.pMax, Extender.UseShiftValue ? Extender.pShift : null, -1, error_buffer);
                Extender = null;
            }

            if (rc == 0) // error
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Row-major fill: for rows = 3 and columns = 2, rcvalue[4] goes to res_array[2, 0].
            // The loop reads rows * columns values from rcvalue.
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
        /// The culture argument is ignored, and the fixed name is returned.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
