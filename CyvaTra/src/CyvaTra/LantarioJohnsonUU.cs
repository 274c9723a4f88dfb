/*
 * Validates the four distribution arguments in order, returning an error text for the first one
 * that cannot be read as a number, then reads an optional U and any extended arguments. Extended
 * arguments may stop evaluation before the native library is touched, either with their Error text
 * or with a static value. Otherwise the size of the output area decides whether
 * LantarioJohnsonU_Core fills one double or LantarioJohnsonUArray_Core fills one per cell. A zero
 * result byte turns the shared error buffer into the returned text.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioJohnsonUU: alpha1, alpha2, beta, gamma, an optional U and
    /// optional extended arguments, evaluated natively into a single cell or a range.
    /// </summary>
    public class LantarioJohnsonUU : ICustomFunction
    {

        /// <summary>
        /// Scalar native call: rc receives the value when the byte result is nonzero, and on zero
        /// the error text is read from the supplied buffer. The four arrays are null when no
        /// extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioJohnsonU_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioJohnsonU_Core(out double rc, double alpha1, double alpha2, double beta, double gamma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Writes rc_len doubles into rc, which the caller sizes to the output cell count.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioJohnsonUArray_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioJohnsonUArray_Core(double[] rc, int rc_len, double alpha1, double alpha2, double beta, double gamma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);



        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioJohnsonUU";

        public LantarioJohnsonUU()
        {
            // Five slots are declared required and four optional, each with
            // ConvertEmptyValueToZero off so an empty cell is not read as 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo (ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero = false},
                new ParameterInfo (ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero = false}, 
                new ParameterInfo (ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero = false}, 
                new ParameterInfo (ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero = false}, 
                new ParameterInfo (ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero = false}, 
                new ParameterInfo (ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, 
                new ParameterInfo (ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, 
                new ParameterInfo (ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, 
                new ParameterInfo (ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, 
                };
        }

        public String Name { get { return functionName; } }
        /// <summary>
        /// Index of U as well as the count of leading parameters, so U is parameters[4] and
        /// CDistrExtendedParams is handed 4 as its starting point.
        /// </summary>
        public static int BaseParametersCount = 4;


        /// <summary>
        /// One static buffer for all instances and evaluations; ReturnErrorStr reads it right after
        /// the failing native call that filled it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        { 
            CDistrExtendedParams extended_params = null;
            double alpha1 = 0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha1))
                return ("Error: alpha1 is not valid");
            double alpha2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha2))
                return ("Error: alpha2 is not valid");
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return ("Error: beta is not valid");
            double gamma = 0;
            if (!Utils.coerce_to_double(parameters[3], ref gamma))
                return ("Error: gamma is not valid");
            double U = -1;
            // At least five arguments means a U slot exists; if that slot is missing, U keeps its
            // default of -1 while later arguments are still read.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return ("Error: U is not valid");
                }

                // A sixth argument or more switches on the extended handling.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extended_params.ReflectDistribBounds())
                        return (extended_params.Error);
                    // Both checks must pass; then the static value is returned and no native call
                    // is made.
                    if (extended_params.IsAllowedFixedTwister() && extended_params.IsStaticValue())
                       return (extended_params.GetStaticValue());
                }
            }

            int rows_count = 1, columns_count = 1;
            // Cell total of the output area, with its row and column counts written to rows_count
            // and columns_count; a total of 1 takes the scalar branch.
            int cellsOutputCount = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);

            byte bResult = 0;

            if (cellsOutputCount == 1)
            {
                double rc = 0;
                if (extended_params == null)
                {
                    bResult = LantarioJohnsonU_Core(out rc, alpha1, alpha2, beta, gamma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is passed only when UseShiftValue is set; otherwise that argument is
                    // null. idTwister is -1 in each call.
                    bResult = LantarioJohnsonU_Core(out rc, alpha1, alpha2, beta, gamma, ref U, extended_params.pBoundsMode, extended_params.pMin, extended_params.pMax, extended_params.UseShiftValue ? extended_params.pShift : null, -1, error_buffer);
                    extended_params = null;
                }
                if (bResult == (byte)0)
                    return (Utils.ReturnErrorStr(ref error_buffer));
                // Sentinel mapping: double.MaxValue gives INFINITE_POSITIVE, double.MinValue gives
                // INFINITE_NEGATIVE, and other infinite values give INFINITE_ALL.
                if (rc == double.MaxValue)
                    return (Utils.INFINITE_POSITIVE);
                else if (rc == double.MinValue)
                    return (Utils.INFINITE_NEGATIVE);
                else if (Utils.is_infinity(rc))
                    return (Utils.INFINITE_ALL);
                else
                    return (rc);
            }
            else
            {
                // Sized to the cell total, for example 4 for a 2 by 2 output.
                double[] rc_array = new double[cellsOutputCount];
                if (extended_params == null)
                {
                    bResult = LantarioJohnsonUArray_Core(rc_array, cellsOutputCount, alpha1, alpha2, beta, gamma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    bResult = LantarioJohnsonUArray_Core(rc_array, cellsOutputCount, alpha1, alpha2, beta, gamma, ref U, extended_params.pBoundsMode, extended_params.pMin, extended_params.pMax, extended_params.UseShiftValue ? extended_params.pShift : null, -1, error_buffer);
                    extended_params = null;
                }
                if (bResult == (byte)0)
                    return (Utils.ReturnErrorStr(ref error_buffer));
                // Copies the flat results into the grid in row-major order with a running index
                // cntr; for a 2 by 2 area, cells (0,0), (0,1), (1,0) and (1,1) take rc_array[0] to
                // rc_array[3].
                CellValue[,] HelperCellValue = new CellValue[rows_count, columns_count];
                int cntr = 0;
                for (int row = 0; row < rows_count; row++)
                {
                    for (int col = 0; col < columns_count; col++)
                        HelperCellValue[row, col] = Utils.return_distrib_value(rc_array[cntr++]);
                }
                return HelperCellValue;
            }

        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }

}
