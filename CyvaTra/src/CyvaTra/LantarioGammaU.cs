/*
 * Provides a two-parameter spreadsheet sampling function backed by native code. Evaluate coerces
 * alpha and beta, reads an optional U, and may build CDistrExtendedParams from later arguments. It
 * then calls the scalar or array native routine depending on how many cells the formula fills. A 0
 * return from native code turns the static error buffer into the cell result. Otherwise the
 * samples are converted to cell values, with infinity markers on the scalar path.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioGammaU that samples a gamma distribution from alpha and beta
    /// through the native engine. It takes an optional percentile U, then optional bounds and shift
    /// values.
    /// </summary>
    public class LantarioGammaU : ICustomFunction
    {
        /// <summary>
        /// Scalar native sample. The return code is 0 on failure with text in error_bufer, and the
        /// value is otherwise in rc. Null arrays mean no bounds or shift.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGamma_Core(out Double rc,
           Double alpha, Double beta, ref Double U,
           Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null,
           Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Same contract, but fills rc_len entries of rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGammaArray_Core(Double[] rc, Int32 rc_len,
           Double alpha, Double beta, ref Double U,
           Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null,
           Int32 idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioGammaU";
        private readonly ParameterInfo[] functionParameters;
        public LantarioGammaU()
        {
            // Seven number slots: three without IsOptional, then four with it, none converting
            // empty cells to 0.
            functionParameters = new ParameterInfo[]{new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero=false},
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
        /// One static buffer shared by every evaluation; it is read only after a call returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two distribution arguments, so U is parameters[2], and extended settings need a Count
        /// above 3.
        /// </summary>
        public static int BaseParametersCount = 2;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedDistrParams = null;

            Double alpha = 0;
            // Alpha is checked before beta, and the first failure returns an error string without
            // reaching native code.
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return ("Error: alpha is not valid");

            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta)) return ("Error: beta is not valid");

            // -1 is the U value sent to native code when U is omitted or missing.
            Double U = -1;
            if (parameters.Count >= LantarioGammaU.BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return ("Error: U is not valid");
                }
                // For example, 4 arguments gives Count 4 > 3, so the extended settings are built.
                if (parameters.Count > LantarioGammaU.BaseParametersCount + 1)
                {
                    extendedDistrParams = new CDistrExtendedParams(parameters, LantarioGammaU.BaseParametersCount, false);
                    // A bounds failure returns its Error. When both the fixed-twister and
                    // static-value checks pass, the static value is returned without sampling.
                    if (!extendedDistrParams.ReflectDistribBounds()) return extendedDistrParams.Error;
                    if (extendedDistrParams.IsAllowedFixedTwister())
                    if (extendedDistrParams.IsStaticValue()) return extendedDistrParams.GetStaticValue();
                }
            }

            Int32 XLSrows, XLScols;
            // Fills XLSrows and XLScols from the context; a result of 1 selects the scalar path.
            Int32 output_cells = Utils.GetOutputCellsCount(out XLSrows, out XLScols, ref context);
            byte result_code = 0;

            if (output_cells == 1)
            {
                Double rc_value = 0;
                if (extendedDistrParams == null)
                {
                    result_code = LantarioGamma_Core(out rc_value, alpha, beta, ref U,  null, null, null, null, idTwister : -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is true.
                    result_code = LantarioGamma_Core(out rc_value, alpha, beta, ref U,  
                        extendedDistrParams.pBoundsMode, extendedDistrParams.pMin, extendedDistrParams.pMax, extendedDistrParams.UseShiftValue ? extendedDistrParams.pShift : null,
                        idTwister : -1, error_buffer);
                    extendedDistrParams = null;

                }
                if (result_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Double.MaxValue, Double.MinValue and any other infinity are each mapped to a
                // Utils marker; only finite values are returned as numbers.
                if (rc_value == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc_value == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc_value)) return Utils.INFINITE_ALL;
                else return rc_value;
            }
            else
            {
                // Sized to the covered cell count, which is also passed as rc_len.
                Double[] rc_value_array = new Double[output_cells];

                if (extendedDistrParams == null)
                {
                    result_code = LantarioGammaArray_Core(rc_value_array, output_cells, alpha, beta, ref U, null, null, null, null, idTwister : -1, error_buffer);
                }
                else
                {
                    result_code = LantarioGammaArray_Core(rc_value_array, output_cells, alpha, beta, ref U, 
                        extendedDistrParams.pBoundsMode, extendedDistrParams.pMin, extendedDistrParams.pMax, extendedDistrParams.UseShiftValue ? extendedDistrParams.pShift : null, 
                        idTwister : -1, error_buffer);
                    extendedDistrParams = null;
                }
                if (result_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Copies the samples row by row through return_distrib_value. For a 2 by 2 range,
                // result_array[0,1] gets rc_value_array[1].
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
