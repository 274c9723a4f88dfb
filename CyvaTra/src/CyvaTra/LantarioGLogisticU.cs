/*
 * Registers a spreadsheet function that reads alpha, beta and gamma plus an optional U, and
 * samples through a native routine that writes one value or a whole array. Evaluate validates
 * inputs first. It optionally builds a CDistrExtendedParams, which can end evaluation early with
 * an error or a static value. It then picks the scalar or array call from the number of cells the
 * formula covers. Failures from either native call are signalled by a 0 return code and surfaced
 * from a static error buffer shared by all evaluations of this class.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioGLogisticU that samples a generalized logistic distribution
    /// from alpha, beta and gamma through the native engine. It takes an optional percentile U,
    /// then optional bounds and shift values.
    /// </summary>
    public class LantarioGLogisticU : ICustomFunction
    {
        /// <summary>
        /// Returns 0 on failure and writes the message into error_bufer. On success the sample is
        /// in rc. U goes by reference and the four bounds and shift arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGLogistic_Core(out Double rc,
           Double alpha, Double beta, Double gamma, ref Double U,
           Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null,
           Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Writes rc_len samples into the caller-allocated rc array, with the same conventions as
        /// the single-value call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGLogisticArray_Core(Double[] rc, Int32 rc_len,
           Double alpha, Double beta, Double gamma, ref Double U,
           Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null,
           Int32 idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioGLogisticU";
        private readonly ParameterInfo[] functionParameters;
        public LantarioGLogisticU()
        {
            // Eight slots, the last four flagged IsOptional. Empty cells are not turned into 0,
            // because ConvertEmptyValueToZero is false.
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
        /// <summary>
        /// Not volatile, so the spreadsheet recalculates this cell only when its inputs change
        /// rather than on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }


        /// <summary>
        /// Shared across all calls of this function because it is static; ReturnErrorStr reads it
        /// right after a failed native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three distribution arguments precede U, so U sits at parameters[3].
        /// </summary>
        public static int BaseParametersCount = 3;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedDistrParams = null;

            Double alpha = 0;
            // The checks run alpha, then beta, then gamma. The first value that cannot be coerced
            // returns its own error text as the result.
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return ("Error: alpha is not valid");

            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta)) return ("Error: beta is not valid");

            Double gamma = 0;
            if (!Utils.coerce_to_double(parameters[2], ref gamma)) return ("Error: gamma is not valid");

            // -1 reaches the native call whenever U is not supplied or its slot is missing.
            Double U = -1;
            if (parameters.Count >= LantarioGLogisticU.BaseParametersCount + 1)
            {
                // A present but empty U slot is skipped here, so -1 is kept.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return ("Error: U is not valid");
                }
                if (parameters.Count > LantarioGLogisticU.BaseParametersCount + 1)
                {
                    // Built only when Count exceeds 4. A failed ReflectDistribBounds returns Error
                    // before any sampling happens.
                    extendedDistrParams = new CDistrExtendedParams(parameters, LantarioGLogisticU.BaseParametersCount, false);
                    if (!extendedDistrParams.ReflectDistribBounds()) return extendedDistrParams.Error;
                    // Returns the static value only when both checks pass.
                    if (extendedDistrParams.IsAllowedFixedTwister())
                    if (extendedDistrParams.IsStaticValue()) return extendedDistrParams.GetStaticValue();
                }
            }

            Int32 XLSrows, XLScols;
            // Fills XLSrows and XLScols from the context and returns the number of covered cells
            // that decides the path below.
            Int32 output_cells = Utils.GetOutputCellsCount(out XLSrows, out XLScols, ref context);
            byte result_code = 0;

            if (output_cells == 1)
            {
                Double rc_value = 0;
                if (extendedDistrParams == null)
                {
                    // With no extended arguments, every bounds and shift array is null and
                    // idTwister is -1.
                    result_code = LantarioGLogistic_Core(out rc_value, alpha, beta, gamma, ref U,  null, null, null, null, idTwister : -1, error_buffer);
                }
                else
                {
                    result_code = LantarioGLogistic_Core(out rc_value, alpha, beta, gamma, ref U,  
                        extendedDistrParams.pBoundsMode, extendedDistrParams.pMin, extendedDistrParams.pMax, extendedDistrParams.UseShiftValue ? extendedDistrParams.pShift : null,
                        idTwister : -1, error_buffer);
                    extendedDistrParams = null;

                }
                // A zero code means the native call failed, so the error buffer text becomes the
                // result.
                if (result_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Only the scalar path maps Double.MaxValue and Double.MinValue to the Utils
                // infinity markers. Any other infinity becomes INFINITE_ALL.
                if (rc_value == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc_value == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc_value)) return Utils.INFINITE_ALL;
                else return rc_value;
            }
            else
            {
                // One slot per covered cell. The same count is passed as rc_len.
                Double[] rc_value_array = new Double[output_cells];

                if (extendedDistrParams == null)
                {
                    result_code = LantarioGLogisticArray_Core(rc_value_array, output_cells, alpha, beta, gamma, ref U, null, null, null, null, idTwister : -1, error_buffer);
                }
                else
                {
                    result_code = LantarioGLogisticArray_Core(rc_value_array, output_cells, alpha, beta, gamma, ref U, 
                        extendedDistrParams.pBoundsMode, extendedDistrParams.pMin, extendedDistrParams.pMax, extendedDistrParams.UseShiftValue ? extendedDistrParams.pShift : null, 
                        idTwister : -1, error_buffer);
                    extendedDistrParams = null;
                }
                if (result_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Row-major copy: n counts across each row before moving down. In a 3 by 2 range,
                // result_array[2,1] takes rc_value_array[5]. Each value goes through
                // return_distrib_value.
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
