/*
 * Evaluates a distribution at a value U through the native LantarioSimulate_LIBCore entry and
 * fills every cell of the calling range. After the distribution argument, an optional U is coerced
 * to double. Any further arguments go to CDistrExtendedParams, which supplies bounds mode, min,
 * max and shift arrays and may return a static value without calling the native core. Results come
 * back row-major in rc and are returned as a scalar for one cell or as a two-dimensional array.
 * The function is non-volatile.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra {
    public class LantarioPercentile : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioPercentile";

        /// <summary>
        /// Static, so every instance and every call share one buffer; the native call writes its
        /// message here and ReturnErrorStr reads it back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index of U, the first argument after the distribution.
        /// </summary>
        static public int BaseParametersCount = 1;

        public LantarioPercentile()
        {
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Value, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value,  ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
            };

        }

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSimulate_LIBCore(double[] rc, int rc_len, int OutRows, int OutCols, string lpstrDistribution, double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        #region IFunction Members

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Non-volatile, so the value is recalculated only when its arguments change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distrExParam = null;

            string lpstrDistribution = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out lpstrDistribution)) return ("Error: Distribution is not valid");

            // -1 is what the native core receives in pU when U is absent or missing.
            double u = -1;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref u)) return ("Error: U is not valid");
                }
                // Extended parameters are built only when at least one argument follows U; they
                // are given the whole list and BaseParametersCount.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    distrExParam = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExParam.ReflectDistribBounds()) return (distrExParam.Error);
                    // When both checks hold, the static value is returned directly and no native
                    // call or buffer allocation happens.
                    if (distrExParam.IsAllowedFixedTwister() && distrExParam.IsStaticValue())
                        return distrExParam.GetStaticValue();
                }
            }

            int outRows = 1;
            int outCols = 1;
            int n = Utils.GetOutputCellsCount(out outRows, out outCols, ref context);

            // The native entry takes U as an array, so it is wrapped in a one-element array.
            double[] pU = new double[] { u };

            byte ret = 0;

            double[] rc = new double[n];

            if (distrExParam == null)
            {
                // With no extended parameters all bounds and shift arrays are null; in the other
                // branch the shift array is passed only when UseShiftValue is set.
                ret = LantarioSimulate_LIBCore(rc, n, outRows, outCols, lpstrDistribution, pU, null, null, null, null, -1, error_buffer);
            }
            else
            {
                ret = LantarioSimulate_LIBCore(rc, n, outRows, outCols, lpstrDistribution, pU, distrExParam.pBoundsMode, distrExParam.pMin, distrExParam.pMax, distrExParam.UseShiftValue ? distrExParam.pShift : null, -1, error_buffer);
                distrExParam = null;
            }
            pU = null;

            // The native entry reports failure with 0.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            if (n == 1)
                return Utils.return_distrib_value(rc[0]);

            CellValue[,] arr = new CellValue[outRows, outCols];

            // i walks rc in row-major order: for a 2 x 2 range, rc[0] and rc[1] fill row 0 and
            // rc[2] and rc[3] fill row 1.
            int i = 0;
            for (int r = 0; r < outRows; r++)
            {
                for (int c = 0; c < outCols; c++)
                    arr[r, c] = Utils.return_distrib_value(rc[i++]);
            }
            return arr;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

    }
}
