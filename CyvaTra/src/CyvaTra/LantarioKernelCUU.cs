/*
 * Reads one Data value, an optional U and any extended arguments, and passes them to a native
 * kernel routine that yields one value or one per output cell. Errors in Data or U return a text
 * naming the argument. Extended arguments can return their own Error or a static value early. A
 * zero byte from the native call returns the message left in the shared error buffer. The scalar
 * path maps extreme and infinite results to marker values, while the array path passes each result
 * through return_distrib_value into a grid shaped like the output area.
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
    /// Spreadsheet function LantarioKernelCUU: a single Data argument, an optional U and optional
    /// extended arguments, evaluated by the native kernel routine.
    /// </summary>
    public class LantarioKernelCUU : ICustomFunction
    {

        /// <summary>
        /// Returns a nonzero byte on success, with the value in rc; Data and U come first, then the
        /// optional bounds mode, limits and shift arrays.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioKernelCU_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioKernelCU_Core(out double rc, double Data, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Array form: the caller provides rc sized to rc_len, the output cell count.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioKernelCUArray_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioKernelCUArray_Core(double[] rc, int rc_len, double Data, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);



        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioKernelCUU";

        public LantarioKernelCUU()
        {
            // Six slots: Data and U are declared required and the other four optional; empty cells
            // are not converted to 0.
            functionParameters = new ParameterInfo[] {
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
        /// With one base parameter, U sits at parameters[1], so at least two arguments give a U
        /// slot, and three or more bring extended arguments.
        /// </summary>
        public static int BaseParametersCount = 1;


        /// <summary>
        /// Static and shared by every evaluation of this function; it is only read straight after a
        /// failed native call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        { 
            CDistrExtendedParams extended_params = null;
            double Data = 0;
            if (!Utils.coerce_to_double(parameters[0], ref Data))
                return ("Error: Data is not valid");
            // -1 reaches the native routine whenever U is not supplied.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return ("Error: U is not valid");
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Extended arguments are parsed from index BaseParametersCount onward; invalid
                    // bounds return their Error text.
                    extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extended_params.ReflectDistribBounds())
                        return (extended_params.Error);
                    // The native call is skipped when a fixed twister is allowed and the value is
                    // static.
                    if (extended_params.IsAllowedFixedTwister() && extended_params.IsStaticValue())
                       return (extended_params.GetStaticValue());
                }
            }

            int rows_count = 1, columns_count = 1;
            // Sets rows_count and columns_count for the output area and returns the cell count; 1
            // means a single cell.
            int cellsOutputCount = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);

            byte bResult = 0;

            if (cellsOutputCount == 1)
            {
                double rc = 0;
                if (extended_params == null)
                {
                    bResult = LantarioKernelCU_Core(out rc, Data, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift goes in only when UseShiftValue is set.
                    bResult = LantarioKernelCU_Core(out rc, Data, ref U, extended_params.pBoundsMode, extended_params.pMin, extended_params.pMax, extended_params.UseShiftValue ? extended_params.pShift : null, -1, error_buffer);
                    extended_params = null;
                }
                if (bResult == (byte)0)
                    return (Utils.ReturnErrorStr(ref error_buffer));
                // double.MaxValue and double.MinValue act as signals for positive and negative
                // infinity; any other infinite value gives INFINITE_ALL.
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
                    bResult = LantarioKernelCUArray_Core(rc_array, cellsOutputCount, Data, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    bResult = LantarioKernelCUArray_Core(rc_array, cellsOutputCount, Data, ref U, extended_params.pBoundsMode, extended_params.pMin, extended_params.pMax, extended_params.UseShiftValue ? extended_params.pShift : null, -1, error_buffer);
                    extended_params = null;
                }
                if (bResult == (byte)0)
                    return (Utils.ReturnErrorStr(ref error_buffer));
                CellValue[,] HelperCellValue = new CellValue[rows_count, columns_count];
                int cntr = 0;
                // Row-major fill: with 3 rows and 1 column, rc_array[0], [1] and [2] land in rows
                // 0, 1 and 2.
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
