/*
 * Registers a volatile spreadsheet function that returns Normal distribution samples for mu and
 * sigma by calling a native core library. Evaluate validates the two required numbers, reads an
 * optional U from index 2, and passes later slots to CDistrExtendedParams. That object can return
 * an error or a static value early, before the output size is asked for. The remaining path calls
 * the scalar entry point for a single cell or the array entry point for a range. Both entry points
 * report failure through the same static error buffer.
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
    /// Returns random value of Normal distribution for given mu, and sigma parameters. 
    /// </summary>
    public class LantarioNormal : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNormal";

        public LantarioNormal()
        {
            // Seven slots: mu and sigma must be supplied, and the five AllowMissing slots hold U
            // followed by the extended settings. ConvertEmptyValueToZero = false means an empty
            // referenced cell is not read as 0.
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
        /// Being volatile, the function is re-evaluated on every recalculation, so the cell shows a
        /// new draw each time.
        /// </summary>
        bool IFunction.Volatile => true;
        /// <summary>
        /// Evaluate function core
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            double mu = 0;
            // Coercion failure on either mu or sigma returns a text message naming the parameter,
            // and nothing further is evaluated.
            if (!Utils.coerce_to_double(parameters[0], ref mu)) return "Error: mu is not valid";

            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[1], ref sigma)) return "Error: sigma is not valid";

            // U keeps -1.0 when fewer than 3 arguments are given or the third is left missing.
            double U = -1.0;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }

                // Only a fourth argument or later creates CDistrExtendedParams; a call such as
                // =LantarioNormal(10, 2, 0.5) uses U alone.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Bounds are checked first, so an invalid bounds setup returns extParams.Error
                    // before any static-value shortcut is tried.
                    if (!extParams.ReflectDistribBounds()) return extParams.Error;
                    if (extParams.IsAllowedFixedTwister()) if (extParams.IsStaticValue()) return extParams.GetStaticValue();

                    if (extParams.IsAllowedFixedTwister()) if (extParams.IsStaticValue()) return extParams.GetStaticValue();
                }
            }

            int RowsCount = 1;
            int ColsCount = 1;
            // Rows and columns are taken from the evaluation context; their product decides
            // between the scalar and the array path.
            int CellsCount = Utils.GetOutputCellsCount(out RowsCount, out ColsCount, ref context);


            byte err = 0;

            if (CellsCount == 1)
            {
                double rc = 0;

                if (extParams == null)
                {
                    // The plain call passes null for the bounds mode, minimum, maximum and shift
                    // arrays, and -1 as idTwister.
                    err = LantarioNormal_Core(out rc, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift reaches the core only when UseShiftValue is true.
                    err = LantarioNormal_Core(out rc, mu, sigma, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                        extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }
                // A zero status turns into the error text held in error_buffer, which
                // Utils.ReturnErrorStr reads.
                if (err == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The core's extreme values are translated in order: Double.MaxValue becomes
                // INFINITE_POSITIVE, Double.MinValue becomes INFINITE_NEGATIVE, and a true
                // infinity becomes INFINITE_ALL. Only an ordinary number is returned directly.
                if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;
            }
            else
            {
                // One slot is allocated per output cell, and the same count is passed to the array
                // entry point as rc_len.
                double[] pRc = new double[CellsCount];

                if (extParams == null)
                {
                    err = LantarioNormalArray_Core(pRc, CellsCount, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    err = LantarioNormalArray_Core(pRc, CellsCount, mu, sigma, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                        extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }
                if (err == 0)
                {
                    // On failure the whole range receives the single error string rather than a
                    // partial array.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                CellValue[,] res = new CellValue[RowsCount, ColsCount];

                int ind = 0;
                // The flat buffer is copied row-major: for 3 rows and 2 columns, indexes 0 and 1
                // fill row 0, 2 and 3 fill row 1, and 4 and 5 fill row 2.
                for (int i = 0; i < RowsCount; i++) for (int j = 0; j < ColsCount; j++) res[i, j] = Utils.return_distrib_value(pRc[ind++]);

                return res;
            }
        }

        string IFunction.GetName(CultureInfo culture) => functionName;


        /// <summary>
        /// Both imports return a byte status and take U by reference. The array version also takes
        /// the output buffer and its length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNormal_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormal_Core(out double rc, double mu, double sigma, ref double U,
            int[] pBoundsMode = (int[])null, double[] pMin = (double[])null, double[] pMax = (double[])null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNormalArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalArray_Core(double[] rc, int rc_len, double mu, double sigma, ref double U,
            int[] pBoundsMode = (int[])null, double[] pMin = (double[])null, double[] pMax = (double[])null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// A static buffer of Utils.ERROR_BUFFERS_SIZE bytes, reused across every call of this
        /// function.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Two required arguments, so index 2 holds U and is also where CDistrExtendedParams is
        /// told to start.
        /// </summary>
        public static int BaseParametersCount = 2;
    }
}
