/*
 * Registers a spreadsheet function that reads mu, sigma and U, optionally gathers further
 * arguments into CDistrExtendedParams, and takes its value from the native core. Evaluate stops at
 * the first argument it cannot coerce and returns a text error. It then sizes its output from the
 * formula's cell range. One cell goes to the scalar entry point with infinity mapping; more cells
 * go to the array entry point and are laid out row by row. Native errors pass through a static
 * buffer shared by all calls of the class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Threading;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioNormalU: mu and sigma, then U, then optional bound and shift
    /// arguments, all evaluated by the native core library.
    /// </summary>
    public class LantarioNormalU : ICustomFunction
    {
        /// <summary>
        /// Shared by all instances. After a zero return from either entry point,
        /// Utils.ReturnErrorStr turns its contents into the error text.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// A zero return means failure. The bound and shift arrays may be null, as in the plain
        /// calls below; U is passed by reference but not read back.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormal_Core([Out]out double rc,
            double mu, double sigma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, 
            int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Writes rc_len values into the managed rc array that Evaluate allocates.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalArray_Core([Out]double[] rc, [In]int rc_len,
            double mu, double sigma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, 
            int idTwister = -1, byte[] error_bufer = null);

        readonly ParameterInfo[] functionParameters;

        #region Function definition
        private string functionName = "LantarioNormalU";
        public string Name { get { return functionName; } }
        #endregion

        #region static propetries
        /// <summary>
        /// Count of leading distribution parameters. U therefore sits at index 2, and
        /// CDistrExtendedParams is given 2 as its offset.
        /// </summary>
        public static int BaseParametersCount = 2;
        #endregion

        public LantarioNormalU()
        {
            // Seven slots: the first three required, the last four Optional. Empty cells are not
            // converted to zero, which lets an empty U keep its -1 default.
            this.functionParameters = new ParameterInfo[]
			{
                new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false}
			};
        }

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }

        /// <summary>
        /// False tells the engine to recalculate only when the arguments change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dp = null;
            double mu = 0;
            if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: mu is not valid";

            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[1], ref sigma))
                return "Error: sigma is not valid";

            // -1 is what the native call gets when the third argument is missing or empty.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // Three arguments leave dp null. A fourth or later one builds extended parameters,
                // and a failed ReflectDistribBounds returns dp.Error at once.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    dp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!dp.ReflectDistribBounds())
                        return dp.Error;

                    // A static value, when allowed, short-circuits the whole native path.
                    if (dp.IsAllowedFixedTwister())
                        if (dp.IsStaticValue())
                            return dp.GetStaticValue();
                }
            }

            //read range size
            int rows, columns;
            int cnt_cells = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            byte rc = 0;
            // A one-cell formula gets a single number; a multi-cell array formula gets a block of
            // values.
            if (cnt_cells == 1)
            {
                double val;
                if (dp == null)
                {
                    rc = LantarioNormal_Core(out val, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioNormal_Core(out val, mu, sigma, ref U, dp.pBoundsMode, dp.pMin, dp.pMax, dp.UseShiftValue ? dp.pShift : null, -1, error_buffer);
                    // dp is not read again after the call.
                    dp = null;
                }
                // MaxValue and MinValue are matched exactly before is_infinity. For example, a
                // result of double.MaxValue becomes INFINITE_POSITIVE, not INFINITE_ALL.
                if (rc == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else if (val == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (val == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(val))
                    return Utils.INFINITE_ALL;
                return val;
            }
            else
            {
                // One slot per output cell, filled by the array entry point.
                double[] u_rnd_values = new double[cnt_cells];
                if (dp == null)
                {
                    rc = LantarioNormalArray_Core(u_rnd_values, cnt_cells, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioNormalArray_Core(u_rnd_values, cnt_cells, mu, sigma, ref U, dp.pBoundsMode, dp.pMin, dp.pMax, dp.UseShiftValue ? dp.pShift : null, -1, error_buffer);
                    dp = null;
                }
                if (rc == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                CellValue[,] values = new CellValue[rows, columns];
                int u_off = 0;
                // Fills rows, then columns, from a single running offset: in a 3-by-2 range,
                // values[2,1] takes element 5.
                for (int i = 0; i < rows; ++i)
                    for (int j = 0; j < columns; ++j)
                        values[i, j] = Utils.return_distrib_value(u_rnd_values[u_off++]);

                return values;
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            // The culture argument is ignored.
            return functionName;
        }
        #endregion
    }
}
