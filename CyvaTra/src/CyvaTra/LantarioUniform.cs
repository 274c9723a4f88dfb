/*
 * Exposes a volatile DevExpress spreadsheet function that turns minimum, maximum and optional
 * extra arguments into values from a native core routine. Evaluate checks the arguments in order
 * and reads an optional U. It may return a precomputed static value early. It then asks the
 * evaluation context how many cells the formula fills, and that count picks the scalar or the
 * array native entry point. Native failures come back through a static byte buffer that Utils
 * turns into an error string.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioUniform : ICustomFunction
    {
        /// <summary>
        /// Shared by every instance and every call. When a native routine returns 0 its message is
        /// in here, and Utils.ReturnErrorStr reads it back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Count of required arguments, and also the index of the optional U argument. With 2, U is
        /// parameters[2] and any argument from index 3 on triggers extended parsing.
        /// </summary>
        public static int BaseParametersCount = 2;

        #region Interface implementation
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioUniform";

        /// <summary>
        /// Scalar native entry point: writes one value to rc and returns 0 on failure. U goes by
        /// reference, so the native side may change it; null arrays mean no bounds or shift
        /// settings.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioUniform_Core", CharSet = CharSet.Unicode)] public static extern Byte LantarioUniform_Core(out double rc, double minimum, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array variant: fills rc_len slots of rc, with the same failure convention as the scalar
        /// entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioUniformArray_Core", CharSet = CharSet.Unicode)] public static extern Byte LantarioUniformArray_Core(double[] rc, int rc_len, double minimum, double maximum, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        public LantarioUniform()
        {
            // Two required numbers and five optional ones, seven in all. Because
            // ConvertEmptyValueToZero is false, Utils.param_is_missing can detect an empty cell
            // instead of seeing it as 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                };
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
            // True makes the spreadsheet recompute the function on every recalculation, so the
            // value is never served from cache.
            get { return true; }
        }

        /// <summary>
        /// The result is an error string, one number or infinity marker, or a CellValue array
        /// shaped like the output range. Every early return happens before any native call.
        /// </summary>
        ParameterValue IFunction.Evaluate(
            IList<ParameterValue> parameters,
            EvaluationContext context)
        {
            CDistrExtendedParams distrParams = null;

            #region Read main parameters
            double minimum = 0;
            // A failed coercion returns a message string as the cell result rather than throwing.
            if (!Utils.coerce_to_double(parameters[0], ref minimum))
                return "Error: minimum is not valid";

            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[1], ref maximum))
                    return "Error: maximum is not valid";

            double U = -1;    // -1 value forces to return point estimate
            // let us handle U even it can be passed via parameter as a CDistrExtendedParams
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // A missing U keeps the -1 default; a U that is present but not numeric is an
                // error.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {   
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // CDistrExtendedParams is only built when four or more arguments arrive. Shorter
                // calls pass null arrays to the native code.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    distrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Bound reflection has to succeed first, and its Error text becomes the result
                    // if it fails. After that, if both IsAllowedFixedTwister and IsStaticValue
                    // hold, GetStaticValue is returned and the native call is skipped.
                    if (!distrParams.ReflectDistribBounds())
                        return distrParams.Error;

                    // if includes fixed seed and constant params then there is no need
                    // to compute inversion but return directly the value
                    if (distrParams.IsAllowedFixedTwister())
                        if (distrParams.IsStaticValue())
                            return distrParams.GetStaticValue();
                }
            }
            #endregion

            #region Retrieve output range dimensions
            int num_rows = 1;
            int num_cols = 1;
            // Sets num_rows and num_cols from the calling range. A formula in a single cell gives
            // 1, which takes the scalar path.
            int output_count = Utils.GetOutputCellsCount(out num_rows, out num_cols, ref context);
            #endregion

            byte rc = 0;

            if (output_count == 1)
            {
                double distr_randon_variate = 0;
                if (distrParams == null)
                {
                    rc = LantarioUniform_Core(out distr_randon_variate, minimum, maximum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set. The bounds mode,
                    // min and max arrays are always passed.
                    rc = LantarioUniform_Core(out distr_randon_variate, minimum, maximum, ref U,
                        distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    distrParams = null;     // reset
                }

                // Double.MaxValue and Double.MinValue are compared exactly before is_infinity
                // runs, so those values get the signed markers and only other infinities get
                // INFINITE_ALL.
                if (rc == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else if (distr_randon_variate == System.Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (distr_randon_variate == System.Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(distr_randon_variate))
                    return Utils.INFINITE_ALL;
                else
                    return distr_randon_variate;
            }
            else
            {
                // One slot per output cell; the same length is passed to the native routine as
                // rc_len.
                double[] rc_Arr = new double[output_count];
                if (distrParams == null)
                {
                    rc = LantarioUniformArray_Core(rc_Arr, output_count, minimum, maximum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioUniformArray_Core(rc_Arr, output_count, minimum, maximum, ref U,
                        distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    distrParams = null;     // reset
                }

                if (rc == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    CellValue[,] result = new CellValue[num_rows, num_cols];
                    int k = 0;
                    // k walks rc_Arr row by row, so cell [i, j] gets rc_Arr[i * num_cols + j]. For
                    // a 2x3 range, result[1, 0] takes rc_Arr[3].
                    for (int i = 0; i < num_rows; i++)
                    {
                        for (int j = 0; j < num_cols; j++)
                            result[i, j] = Utils.return_distrib_value(rc_Arr[k++]);
                    }

                    return result;
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            // Returns the same name for every culture.
            return functionName;
        }
        #endregion        
    }
}
