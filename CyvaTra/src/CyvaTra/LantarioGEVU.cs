/*
 * Exposes a spreadsheet function that coerces three numeric inputs and an optional U value, passes
 * them to a native sampling routine, and returns one number or a grid of numbers. Evaluate checks
 * the inputs in order and may build a CDistrExtendedParams from the arguments after U. It then
 * asks Utils how many cells the formula covers and picks the scalar or the array native entry
 * point. Both entry points report failure by returning 0 and writing into one static error buffer,
 * which Utils.ReturnErrorStr reads back.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioGEVU that samples a generalized extreme value distribution from
    /// a, b and c through the native engine. It takes an optional percentile U, then optional
    /// bounds and shift values.
    /// </summary>
    public class LantarioGEVU : ICustomFunction
    {
        /// <summary>
        /// Single-value entry point. The sample comes back through rc, U is passed by reference,
        /// and a return of 0 means failure with the message left in error_bufer. The bounds and
        /// shift arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGEV_Core(out Double rc,
           Double a, Double b, Double c, ref Double U,
           Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null,
           Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array variant: fills rc with rc_len samples in one call and follows the same argument
        /// and error conventions as the single-value entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGEVArray_Core(Double[] rc, Int32 rc_len,
           Double a, Double b, Double c, ref Double U,
           Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null,
           Int32 idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioGEVU";
        private readonly ParameterInfo[] functionParameters;
        public LantarioGEVU()
        {
            // Eight number slots: the first four are declared without IsOptional and the last four
            // with it. ConvertEmptyValueToZero=false keeps an empty cell from arriving as 0.
            functionParameters = new ParameterInfo[]{new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero=false},

                    new ParameterInfo(ParameterType.Number, ParameterAttributes.IsOptional) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.IsOptional) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.IsOptional) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.IsOptional) {ConvertEmptyValueToZero=false}};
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
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile
        {
            get { return false; }
        }


        /// <summary>
        /// Static, so every evaluation of this function shares one buffer. The native call writes
        /// its message here, and it is read only right after a call that returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Count of distribution arguments before U, and also the index U is read from. For
        /// example, with 3, U is parameters[3], and extended settings are built only when more than
        /// 4 arguments are passed.
        /// </summary>
        public static int BaseParametersCount = 3;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedDistrParams = null;

            Double a = 0;
            // Required arguments are coerced one at a time. The first one that fails ends
            // evaluation with an error string as the cell value, so later arguments are never
            // checked.
            if (!Utils.coerce_to_double(parameters[0], ref a)) return ("Error: a is not valid");

            Double b = 0;
            if (!Utils.coerce_to_double(parameters[1], ref b)) return ("Error: b is not valid");

            Double c = 0;
            if (!Utils.coerce_to_double(parameters[2], ref c)) return ("Error: c is not valid");

            // Stays -1 when U is absent or missing. Otherwise it is replaced by the coerced value
            // before the native call.
            Double U = -1;
            if (parameters.Count >= LantarioGEVU.BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return ("Error: U is not valid");
                }
                // Extended settings are built only when at least one argument follows U. For
                // example, 5 arguments gives Count 5 > 4.
                if (parameters.Count > LantarioGEVU.BaseParametersCount + 1)
                {
                    extendedDistrParams = new CDistrExtendedParams(parameters, LantarioGEVU.BaseParametersCount, false);
                    if (!extendedDistrParams.ReflectDistribBounds()) return extendedDistrParams.Error;
                    // Because the ifs are nested, the static value is returned only when
                    // IsAllowedFixedTwister and IsStaticValue are both true. In every other case
                    // sampling goes on.
                    if (extendedDistrParams.IsAllowedFixedTwister())
                    if (extendedDistrParams.IsStaticValue()) return extendedDistrParams.GetStaticValue();
                }
            }

            Int32 XLSrows, XLScols;
            // A single covered cell takes the scalar path and anything else the array path.
            // XLSrows and XLScols later size the result grid.
            Int32 output_cells = Utils.GetOutputCellsCount(out XLSrows, out XLScols, ref context);
            byte result_code = 0;

            if (output_cells == 1)
            {
                Double rc_value = 0;
                if (extendedDistrParams == null)
                {
                    result_code = LantarioGEV_Core(out rc_value, a, b, c, ref U,  null, null, null, null, idTwister : -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise null
                    // goes in its place.
                    result_code = LantarioGEV_Core(out rc_value, a, b, c, ref U,  
                        extendedDistrParams.pBoundsMode, extendedDistrParams.pMin, extendedDistrParams.pMax, extendedDistrParams.UseShiftValue ? extendedDistrParams.pShift : null,
                        idTwister : -1, error_buffer);
                    extendedDistrParams = null;

                }
                if (result_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Double.MaxValue and Double.MinValue are mapped to the Utils infinity results,
                // any other infinity becomes INFINITE_ALL, and only a finite value is returned as
                // a number.
                if (rc_value == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc_value == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc_value)) return Utils.INFINITE_ALL;
                else return rc_value;
            }
            else
            {
                Double[] rc_value_array = new Double[output_cells];

                if (extendedDistrParams == null)
                {
                    result_code = LantarioGEVArray_Core(rc_value_array, output_cells, a, b, c, ref U, null, null, null, null, idTwister : -1, error_buffer);
                }
                else
                {
                    result_code = LantarioGEVArray_Core(rc_value_array, output_cells, a, b, c, ref U, 
                        extendedDistrParams.pBoundsMode, extendedDistrParams.pMin, extendedDistrParams.pMax, extendedDistrParams.UseShiftValue ? extendedDistrParams.pShift : null, 
                        idTwister : -1, error_buffer);
                    extendedDistrParams = null;
                }
                if (result_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Samples fill the grid row by row. For a 2 by 3 range, n runs 0 to 5, and
                // result_array[1,0] gets rc_value_array[3].
                CellValue[,] result_array = new CellValue[XLSrows, XLScols];
                int n = 0;
                for (int i = 0; i < XLSrows; i++)
                {
                    for (int j = 0; j < XLScols; j++) result_array[i, j] = Utils.return_distrib_value(rc_value_array[n++]);
                }

                return result_array;
            }
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }


    }
}
