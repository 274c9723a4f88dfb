/*
 * Registers a spreadsheet function for the DevExpress spreadsheet engine that returns Negative
 * Binomial samples, with the sampling done by a native core library. Evaluate first reads s and p,
 * then an optional U at index 2, and hands any later arguments to CDistrExtendedParams, which can
 * reject them or supply a static value before any sampling happens. It then asks Utils how many
 * cells the formula covers and calls either the single-value or the array entry point. Both entry
 * points share one static error buffer, which is read whenever a call returns 0.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Returns random value of the Negative Binomial distribution for given parameters s, and p. 
    /// </summary>
    public class LantarioNegBin : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNegBin";

        public LantarioNegBin()
        {
            // s and p are required values; the five optional slots start with U at index
            // BaseParametersCount, and the rest are read through CDistrExtendedParams.
            // ConvertEmptyValueToZero = false keeps an empty cell from arriving as 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Value){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Value){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.AllowMissing){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.AllowMissing){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.AllowMissing){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.AllowMissing){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.AllowMissing){ConvertEmptyValueToZero = false}
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Number;
        /// <summary>
        /// Volatile makes the engine recompute the cell on every recalculation, so each
        /// recalculation draws a fresh sample.
        /// </summary>
        bool IFunction.Volatile => true;

        /// <summary>
        /// Evaluate function core
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            double s = 0;
            // A value that Utils.coerce_to_double rejects ends evaluation with a text error
            // instead of a number.
            if (!Utils.coerce_to_double(parameters[0], ref s)) return "Error: s is not valid";

            double p = 0;
            if (!Utils.coerce_to_double(parameters[1], ref p)) return "Error: p is not valid";

            // -1.0 is what the native call receives when the U slot is absent or left missing.
            double U = -1.0;
            // A count of 3 or more means the U slot exists. With 4 or more, as in
            // =LantarioNegBin(5, 0.3, , 1), the extra slots are parsed as extended parameters.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A rejected bounds setup returns extParams.Error. When a fixed twister is
                    // allowed and the value is static, the cell gets that value, and no native
                    // call or output sizing takes place.
                    if (!extParams.ReflectDistribBounds()) return extParams.Error;
                    if (extParams.IsAllowedFixedTwister()) if (extParams.IsStaticValue()) return extParams.GetStaticValue();
                }
            }

            int RowsCount = 1;
            int ColsCount = 1;
            // Rows and columns come from the calling context. A CellsCount of 1 takes the scalar
            // path; any other count fills a RowsCount by ColsCount array.
            int CellsCount = Utils.GetOutputCellsCount(out RowsCount, out ColsCount, ref context);


            byte err = 0;

            if (CellsCount == 1)
            {
                double rc = 0;

                if (extParams == null)
                {
                    // Without extended parameters, the bound, range and shift arrays are all null.
                    // idTwister is -1 on every call in this class.
                    err = LantarioNegBin_Core(out rc, s, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise it is
                    // null.
                    err = LantarioNegBin_Core(out rc, s, p, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                        extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }
                // A status of 0 means the core failed, and the message is then taken from the
                // shared error_buffer.
                if (err == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Double.MaxValue and Double.MinValue from the core map to the positive and
                // negative infinity results. These are checked before the general infinity test,
                // and any other value is returned unchanged.
                if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;
            }
            else
            {
                double[] pRc = new double[CellsCount];

                if (extParams == null)
                {
                    // pRc and its length CellsCount are passed together, and the call shares U and
                    // error_buffer with the scalar path.
                    err = LantarioNegBinArray_Core(pRc, CellsCount, s, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    err = LantarioNegBinArray_Core(pRc, CellsCount, s, p, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                        extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }
                if (err == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                CellValue[,] res = new CellValue[RowsCount, ColsCount];

                int ind = 0;
                // The array is filled row by row: with 2 rows and 3 columns, pRc[0..2] go to row 0
                // and pRc[3..5] to row 1. Each value passes through Utils.return_distrib_value
                // rather than the scalar infinity checks.
                for (int i = 0; i < RowsCount; i++) for (int j = 0; j < ColsCount; j++) res[i, j] = Utils.return_distrib_value(pRc[ind++]);

                return res;
            }
        }

        string IFunction.GetName(CultureInfo culture) => functionName;


        /// <summary>
        /// The native entry points take U by reference and return a byte status, where 0 means
        /// failure. The optional arrays default to null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNegBin_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNegBin_Core(out double rc, double s, double p, ref double U,
            int[] pBoundsMode = (int[])null, double[] pMin = (double[])null, double[] pMax = (double[])null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNegBinArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNegBinArray_Core(double[] rc, int rc_len, double s, double p, ref double U,
            int[] pBoundsMode = (int[])null, double[] pMin = (double[])null, double[] pMax = (double[])null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// One buffer, sized by Utils.ERROR_BUFFERS_SIZE, is shared by every evaluation of this
        /// class and by both entry points.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// The number of required distribution arguments. It is also the index of the U slot and
        /// the start index handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;
    }
}
