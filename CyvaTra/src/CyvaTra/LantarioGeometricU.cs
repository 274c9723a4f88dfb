/*
 * Implements a one-parameter spreadsheet sampling function on top of native code. Evaluate coerces
 * p, reads an optional U, and may build CDistrExtendedParams from the remaining arguments. That
 * object can stop evaluation with a bounds error or a static value. The covered cell count then
 * selects the scalar or array native routine. Both routines report failure through a 0 return and
 * the static error buffer.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioGeometricU that samples a geometric distribution from p through
    /// the native engine. It takes an optional percentile U, then optional bounds and shift values.
    /// </summary>
    public class LantarioGeometricU : ICustomFunction
    {
        /// <summary>
        /// A return of 0 means failure with the message in error_bufer; otherwise the sample is in
        /// rc. U is passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGeometric_Core(out Double rc,
           Double p, ref Double U,
           Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null,
           Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array form: writes rc_len samples into rc under the same conventions.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGeometricArray_Core(Double[] rc, Int32 rc_len,
           Double p, ref Double U,
           Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null,
           Int32 idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioGeometricU";
        private readonly ParameterInfo[] functionParameters;
        public LantarioGeometricU()
        {
            // Six slots: p and U without IsOptional, then four optional ones. Empty cells are not
            // converted to 0.
            functionParameters = new ParameterInfo[]{new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero=false},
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
        /// Static, so every evaluation of this function writes native error text into the same
        /// buffer.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// One distribution argument, so U is parameters[1], and extended settings start once Count
        /// exceeds 2.
        /// </summary>
        public static int BaseParametersCount = 1;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedDistrParams = null;

            Double p = 0;
            // An uncoercible p returns an error string at once.
            if (!Utils.coerce_to_double(parameters[0], ref p)) return ("Error: p is not valid");

            // Unless a non-missing U argument is coerced, -1 is what the native call receives.
            Double U = -1;
            if (parameters.Count >= LantarioGeometricU.BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return ("Error: U is not valid");
                }
                // For example, 3 arguments gives Count 3 > 2, so CDistrExtendedParams is built.
                if (parameters.Count > LantarioGeometricU.BaseParametersCount + 1)
                {
                    extendedDistrParams = new CDistrExtendedParams(parameters, LantarioGeometricU.BaseParametersCount, false);
                    if (!extendedDistrParams.ReflectDistribBounds()) return extendedDistrParams.Error;
                    // Both conditions must hold for the static value to short-circuit sampling.
                    if (extendedDistrParams.IsAllowedFixedTwister())
                    if (extendedDistrParams.IsStaticValue()) return extendedDistrParams.GetStaticValue();
                }
            }

            Int32 XLSrows, XLScols;
            // If exactly one cell is covered, the scalar routine is used; otherwise the array
            // routine fills XLSrows by XLScols cells.
            Int32 output_cells = Utils.GetOutputCellsCount(out XLSrows, out XLScols, ref context);
            byte result_code = 0;

            if (output_cells == 1)
            {
                Double rc_value = 0;
                if (extendedDistrParams == null)
                {
                    result_code = LantarioGeometric_Core(out rc_value, p, ref U,  null, null, null, null, idTwister : -1, error_buffer);
                }
                else
                {
                    // Bounds arrays are passed as built, and the shift array only when
                    // UseShiftValue is set.
                    result_code = LantarioGeometric_Core(out rc_value, p, ref U,  
                        extendedDistrParams.pBoundsMode, extendedDistrParams.pMin, extendedDistrParams.pMax, extendedDistrParams.UseShiftValue ? extendedDistrParams.pShift : null,
                        idTwister : -1, error_buffer);
                    extendedDistrParams = null;

                }
                if (result_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Double.MaxValue and Double.MinValue map to positive and negative infinity
                // markers, other infinities map to INFINITE_ALL, and finite values pass through.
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
                    result_code = LantarioGeometricArray_Core(rc_value_array, output_cells, p, ref U, null, null, null, null, idTwister : -1, error_buffer);
                }
                else
                {
                    // idTwister stays -1 here as well, matching the other calls.
                    result_code = LantarioGeometricArray_Core(rc_value_array, output_cells, p, ref U, 
                        extendedDistrParams.pBoundsMode, extendedDistrParams.pMin, extendedDistrParams.pMax, extendedDistrParams.UseShiftValue ? extendedDistrParams.pShift : null, 
                        idTwister : -1, error_buffer);
                    extendedDistrParams = null;
                }
                // On a 0 code the shared error buffer is turned into the result.
                if (result_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Row-major fill: in a 1 by 4 range, n runs 0 to 3 along the single row. Each
                // value goes through return_distrib_value.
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
