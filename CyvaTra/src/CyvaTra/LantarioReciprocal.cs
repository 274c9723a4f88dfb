/*
 * Exposes a volatile spreadsheet function with two required numbers, a and b, an optional U at
 * index 2 and extended arguments at indices 3 to 6. The result comes from a native library.
 * Evaluate checks a and b in that order and returns an error string at the first one that fails.
 * It then reads U and, if later arguments exist, builds bound and shift settings that can end
 * evaluation early. Last, it picks the scalar or array native entry based on how many cells the
 * host reports. A single static buffer carries native error text back to the cell.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    #region  LantarioReciprocal
    public class LantarioReciprocal : ICustomFunction
    {
        // The custom function description.
        string functionName = "LantarioReciprocal";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Two required arguments come before U, so U is read from index 2 and CDistrExtendedParams
        /// is given 2 as its offset.
        /// </summary>
        public static int BaseParametersCount = 2;

        /// <summary>
        /// There are seven parameters in all. The first two are required numbers, and the other
        /// five are optional: U followed by the four extended arguments.
        /// </summary>
        public LantarioReciprocal()
        {
            // Describe function parameters.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }
        /// <summary>
        /// The scalar native entry receives a, b and U by reference and writes the result through
        /// rc. A returned status of 0 means the error buffer holds a message.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioReciprocal_Core(out double rc,
                        double a,
                        double b,
                        ref double U,
                        int[] pBoundsMode = null,
                        double[] pMin = null,
                        double[] pMax = null,
                        double[] pShiftValue = null,
                        int idTwister = -1,
                        byte[] error_bufer = null);

        /// <summary>
        /// The array native entry fills rc_len values into rc in a single call, taking the same
        /// arguments as the scalar entry.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioReciprocalArray_Core(double[] rc,
                        int rc_len,
                        double a,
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
        /// This static buffer is shared by every instance and call of this class, so an error
        /// message is only meaningful straight after the call that wrote it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Each return is either a cell value or an error string, so an invalid input shows up as
        /// text in the cell instead of throwing.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtParams = null;
            double a = 0.0;
            if (Utils.coerce_to_double(parameters[0], ref a) == false)
                return "Error: a is not valid";

            double b = 0.0;
            if (Utils.coerce_to_double(parameters[1], ref b) == false)
                return "Error: b is not valid";

            // U keeps the value -1 when it is absent or blank.
            double U = -1;
            // With only a and b, Count is 2, this block is skipped and U stays -1. With a, b and
            // U, Count is 3.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (Utils.coerce_to_double(parameters[BaseParametersCount], ref U) == false)
                        return "Error: U is not valid";
                }
                // Any argument after U, meaning Count is 4 or more, makes this function build
                // extended settings.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Extended Parameters
                    pExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // When the bounds cannot be applied, the settings object's error text becomes
                    // the cell value.
                    if (!pExtParams.ReflectDistribBounds())
                        return pExtParams.Error;

                    if (pExtParams.IsAllowedFixedTwister())
                        if (pExtParams.IsStaticValue())
                            return pExtParams.GetStaticValue();

                }
            }

            int rows = 1, cols = 1;
            // The rows and cols returned here describe the array shape; cells_count decides which
            // native entry is used.
            int cells_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte status = 0;

            if (cells_count == 1)
            {
                double rc = 0.0;
                if (pExtParams == null)
                    status = LantarioReciprocal_Core(out rc, a, b, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    // The shift array is passed only when UseShiftValue is set. Every call here
                    // passes -1 for idTwister.
                    status = LantarioReciprocal_Core(out rc, a, b, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, (pExtParams.UseShiftValue)? pExtParams.pShift : null, -1, error_buffer);
                    pExtParams = null;
                }

                if (status == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Sentinel results at the ends of the double range are returned as infinity
                // markers, not as numbers.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;
            }
            else
            {    // Array Functions
                double[] values = new double[cells_count];
                if (pExtParams == null)
                    status = LantarioReciprocalArray_Core(values, cells_count, a, b, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    status = LantarioReciprocalArray_Core(values, cells_count, a, b, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, (pExtParams.UseShiftValue) ? pExtParams.pShift : null, -1, error_buffer);
                    pExtParams = null;
                }

                // On a zero status no cells are built, and the error text alone is returned.
                if (status == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Each native value is converted with return_distrib_value and placed row by row,
                // moving across the columns of a row before going to the next row.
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

    #endregion LantarioReciprocal
}
