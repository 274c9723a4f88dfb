/*
 * Exposes a volatile DevExpress spreadsheet function whose values come from a native library, with
 * one required argument b, an optional U and up to four extended arguments. Evaluate reads b and
 * then U. If any argument after U is given, it builds a CDistrExtendedParams that can reject the
 * bounds or return a fixed value early. Otherwise it asks the host how many cells the formula
 * covers. It then calls the scalar native entry for one cell or the array entry for a range. Both
 * entries report failures through one static error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    #region  LantarioRayleigh
    /// <summary>
    /// The host reads the name, parameter list, return type and volatility from this class, then
    /// calls Evaluate for each cell or array formula that uses it.
    /// </summary>
    public class LantarioRayleigh : ICustomFunction
    {
        // The custom function description.
        string functionName = "LantarioRayleigh";
        /// <summary>
        /// Argument order: index 0 is b, index 1 is U, and indices 2 to 5 are the extended
        /// arguments. ConvertEmptyValueToZero is false, so a blank argument is not turned into 0,
        /// and a blank U can still be detected as missing.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Evaluate uses this count as U's index and as the offset given to CDistrExtendedParams.
        /// It is a public static that can be changed, so a change would move U for every instance.
        /// </summary>
        public static int BaseParametersCount = 1;

        public LantarioRayleigh()
        {
            // Describe function parameters.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }
        /// <summary>
        /// The scalar entry writes its result to rc and returns a status byte; Evaluate treats 0 as
        /// failure and reads the message from the error buffer. U is passed by reference, and the
        /// bound and shift arrays are null when no extended arguments are given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioRayleigh_Core(out double rc,
                        double b,
                        ref double U,
                        int[] pBoundsMode = null,
                        double[] pMin = null,
                        double[] pMax = null,
                        double[] pShiftValue = null,
                        int idTwister = -1,
                        byte[] error_bufer = null);

        /// <summary>
        /// The array entry fills the first rc_len slots of rc in one call, with the same status and
        /// error-buffer rules as the scalar entry.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioRayleighArray_Core(double[] rc,
                        int rc_len,
                        double b,
                        ref double U,
                        int[] pBoundsMode = null,
                        double[] pMin = null,
                        double[] pMax = null,
                        double[] pShiftValue = null,
                        int idTwister = -1,
                        byte[] error_bufer = null);

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Numeric; } }
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// One buffer is shared by every call to this class. The native call writes to it, and
        /// ReturnErrorStr reads it straight after a zero status.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtParams = null;
            double b = 0.0;
            if (Utils.coerce_to_double(parameters[0], ref b) == false)
                return "Error: b is not valid";

            // When U is omitted or blank, the native call receives -1.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (Utils.coerce_to_double(parameters[BaseParametersCount], ref U) == false)
                        return "Error: U is not valid";
                }
                // Extended settings are built only when at least one argument follows U, which for
                // this function means Count is 3 or more.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Extended Parameters
                    pExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pExtParams.ReflectDistribBounds())
                        return pExtParams.Error;

                    // When fixed-twister use is allowed and the settings describe a static value,
                    // that value is returned directly and no native call is made.
                    if (pExtParams.IsAllowedFixedTwister())
                        if (pExtParams.IsStaticValue())
                            return pExtParams.GetStaticValue();

                }
            }

            int rows = 1, cols = 1;
            int cells_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte status = 0;

            // One cell takes the scalar path with sentinel mapping; any other count takes the
            // array path.
            if (cells_count == 1)
            {
                double rc = 0.0;
                if (pExtParams == null)
                    status = LantarioRayleigh_Core(out rc, b, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    status = LantarioRayleigh_Core(out rc, b, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, (pExtParams.UseShiftValue)? pExtParams.pShift : null, -1, error_buffer);
                    pExtParams = null;
                }

                if (status == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // double.MaxValue and double.MinValue from the native side become the positive and
                // negative infinity markers, and a real infinity becomes INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;
            }
            else
            {    // Array Functions
                double[] values = new double[cells_count];
                if (pExtParams == null)
                    status = LantarioRayleighArray_Core(values, cells_count, b, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    status = LantarioRayleighArray_Core(values, cells_count, b, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, (pExtParams.UseShiftValue) ? pExtParams.pShift : null, -1, error_buffer);
                    pExtParams = null;
                }

                if (status == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Cells are filled row by row. For example, with 2 rows and 3 cols, values[0..2]
                // fill row 0 and values[3..5] fill row 1, so values needs at least rows*cols
                // entries.
                CellValue[,] cellValues = new CellValue[rows, cols];
                int arr_idx = 0;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                        cellValues[i, j] = Utils.return_distrib_value(values[arr_idx++]);
                }
                return cellValues;
            }
        }

    }

    #endregion LantarioRayleigh
}
