/*
 * Coerces four numeric distribution parameters, an optional U and any extended arguments, then
 * calls a native routine for one value or for a block of values. Each argument is checked in
 * order, and the first failure returns text naming it. Extended arguments can end evaluation early
 * with their own error or with a static value. The output area from the evaluation context picks
 * the scalar or array entry point. Both entry points report failure through a zero byte and a
 * shared error buffer, which is read back as the returned text.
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
    /// Spreadsheet function LantarioJohnsonBU: four distribution parameters, an optional U, then
    /// optional extended arguments that the native engine turns into one sample or a whole range of
    /// values.
    /// </summary>
    public class LantarioJohnsonBU : ICustomFunction
    {

        /// <summary>
        /// A zero return byte means failure, with the message left in error_bufer; otherwise rc
        /// holds the value. U goes by reference, and the optional arrays carry bounds mode, limits
        /// and shift.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioJohnsonB_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioJohnsonB_Core(out double rc, double alpha1, double alpha2, double minimum, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioJohnsonBArray_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioJohnsonBArray_Core(double[] rc, int rc_len, double alpha1, double alpha2, double minimum, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);



        /// <summary>
        /// Nine slots: the first five are declared required and the last four optional. None turns
        /// an empty cell into 0, so a missing U can be detected.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioJohnsonBU";

        public LantarioJohnsonBU()
        {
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
        /// Number of distribution parameters before U, and also the index of U: with 4, U is
        /// parameters[4] and extended arguments start after it.
        /// </summary>
        public static int BaseParametersCount = 4;


        /// <summary>
        /// Static, so every instance and every call of this function share one buffer;
        /// ReturnErrorStr reads it straight after the failed native call that wrote it.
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
            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[2], ref minimum))
                return ("Error: minimum is not valid");
            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[3], ref maximum))
                return ("Error: maximum is not valid");
            // Stays -1 for the native call when U is not given or its slot is missing.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return ("Error: U is not valid");
                }

                // Extended arguments exist only past the U slot, that is with more than five
                // arguments; a false ReflectDistribBounds returns their Error text before any
                // native call.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extended_params.ReflectDistribBounds())
                        return (extended_params.Error);
                    // A static value is returned as is, and the native routine is never called.
                    if (extended_params.IsAllowedFixedTwister() && extended_params.IsStaticValue())
                       return (extended_params.GetStaticValue());
                }
            }

            // Sets rows_count and columns_count from the output area and returns their cell total,
            // which selects the scalar or array path.
            int rows_count = 1, columns_count = 1;
            int cellsOutputCount = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);

            byte bResult = 0;

            if (cellsOutputCount == 1)
            {
                double rc = 0;
                if (extended_params == null)
                {
                    bResult = LantarioJohnsonB_Core(out rc, alpha1, alpha2, minimum, maximum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; idTwister is -1 on
                    // every call here.
                    bResult = LantarioJohnsonB_Core(out rc, alpha1, alpha2, minimum, maximum, ref U, extended_params.pBoundsMode, extended_params.pMin, extended_params.pMax, extended_params.UseShiftValue ? extended_params.pShift : null, -1, error_buffer);
                    extended_params = null;
                }
                if (bResult == (byte)0)
                    return (Utils.ReturnErrorStr(ref error_buffer));
                // double.MaxValue and double.MinValue from the native side become the positive and
                // negative infinity markers, and any other infinity becomes INFINITE_ALL; finite
                // values return unchanged.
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
                double[] rc_array = new double[cellsOutputCount];
                if (extended_params == null)
                {
                    bResult = LantarioJohnsonBArray_Core(rc_array, cellsOutputCount, alpha1, alpha2, minimum, maximum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    bResult = LantarioJohnsonBArray_Core(rc_array, cellsOutputCount, alpha1, alpha2, minimum, maximum, ref U, extended_params.pBoundsMode, extended_params.pMin, extended_params.pMax, extended_params.UseShiftValue ? extended_params.pShift : null, -1, error_buffer);
                    extended_params = null;
                }
                if (bResult == (byte)0)
                    return (Utils.ReturnErrorStr(ref error_buffer));
                // Filled row by row: for 2 rows and 3 columns, rc_array[0..2] go to row 0 and
                // rc_array[3..5] to row 1, each through return_distrib_value.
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
