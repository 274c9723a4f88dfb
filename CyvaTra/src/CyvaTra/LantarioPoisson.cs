/*
 * Exposes a one-argument native routine as a volatile DevExpress Spreadsheet custom function.
 * Evaluate reads lambda, an optional U and up to four constraint arguments. It then calls the
 * single-value or the array native entry point depending on how many cells the formula fills. A
 * zero return byte means failure, and the message is read from a static buffer shared by all
 * evaluations. Extreme results are mapped to Utils infinity markers, or passed through
 * return_distrib_value in the array case.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// The six-entry argument list and the indexes used in Evaluate must stay in step: lambda is at
    /// 0, U at 1, and the constraint slots at 2 to 5.
    /// </summary>
    public class LantarioPoisson : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioPoisson";

        /// <summary>
        /// Returns 0 on failure and writes text into error_bufer; Evaluate always passes -1 for
        /// idTwister and uses null arrays when there are no constraints.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoisson_Core([Out] out double rc, double lambda, ref double U, [In]int[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Fills rc_len results into rc; Evaluate sizes rc to exactly nNumCells and passes the same
        /// count.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonArray_Core([Out] double[] rc, int rc_len, double lambda, ref double U, [In]int[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Static, so every evaluation of this function shares one buffer; it is read only after a
        /// native call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Equals 1, so U is read from index 1 and constraint arguments begin at index 2.
        /// </summary>
        public static int BaseParametersCount = 1;

        public LantarioPoisson()
        {
            // One required number and five optional ones. Empty arguments are not turned into
            // zero, so a skipped U keeps its default.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Number;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                // True forces recomputation on every recalculation, so repeated recalculations
                // call the native routine again even with unchanged inputs.
                return true; /* careful: the default value is FALSE */
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            CDistrExtendedParams pParams = null;

            double pLambda = 0;
            // A lambda that cannot be coerced stops evaluation before any native call and returns
            // this text as the cell result.
            if (!Utils.coerce_to_double(parameters[0], ref pLambda))
                return "Error: lambda is not valid";

            // Stays -1 when U is absent or empty. It is passed by ref, but Evaluate does not read
            // it afterwards.
            double pU = -1;
            // A Count of 2 reads only U; 3 to 6 also builds constraints from the arguments after
            // U.
            if (parameters.Count >= LantarioPoisson.BaseParametersCount + 1)
            {
                // An empty U slot is allowed, so constraint arguments can follow a skipped U.
                if (!Utils.param_is_missing(parameters[LantarioPoisson.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioPoisson.BaseParametersCount], ref pU))
                        return "Error: U is not valid";
                }

                /****************************************/
                /* handle extended parameters if exists */
                /****************************************/
                if (parameters.Count > LantarioPoisson.BaseParametersCount + 1)
                {
                    // The base count tells the constraint object that its arguments start after
                    // index 1.
                    pParams = new CDistrExtendedParams(parameters, LantarioPoisson.BaseParametersCount, false);

                    /* - validate the constraints (bounds mode, min, max, shift)                     */
                    /* - make up the distribution acceptable bounds according to the constraints
                         and store that to compare against the minimtum and maximum returned values   */
                    if (!pParams.ReflectDistribBounds())
                        return pParams.Error;

                    // A fixed value from the constraint object bypasses output sizing and both
                    // native calls.
                    if (pParams.IsAllowedFixedTwister())
                        if (pParams.IsStaticValue())
                            return pParams.GetStaticValue();
                }
            }

            /* determine the output array size */
            int rows = 1, cols = 1;
            // The count chooses the path: 1 returns a single number, anything else builds a rows
            // by cols grid.
            int nNumCells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte result_ = 0;

            /* calling single core distribution function */
            if (nNumCells == 1)
            {
                double dblTempResult = 0;

                if (pParams == null)
                {
                    result_ = LantarioPoisson_Core(out dblTempResult, pLambda, ref pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is true; otherwise that
                    // slot is null.
                    result_ = LantarioPoisson_Core(out dblTempResult, pLambda, ref pU, pParams.pBoundsMode, pParams.pMin, pParams.pMax, (pParams.UseShiftValue ? pParams.pShift : null), -1, error_buffer);

                    pParams = null;
                }

                // Failure is checked first, then the exact sentinels MaxValue and MinValue, then
                // other infinities; for example, Double.MinValue becomes INFINITE_NEGATIVE.
                if (result_ == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (dblTempResult == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (dblTempResult == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(dblTempResult))
                    return Utils.INFINITE_ALL;
                else
                    return dblTempResult;
            }
            else /* calling array distribution function */
            {
                double[] ret = new double[nNumCells];

                if (pParams == null)
                {
                    result_ = LantarioPoissonArray_Core(ret, nNumCells, pLambda, ref pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result_ = LantarioPoissonArray_Core(ret, nNumCells, pLambda, ref pU, pParams.pBoundsMode, pParams.pMin, pParams.pMax, (pParams.UseShiftValue ? pParams.pShift : null), -1, error_buffer);

                    pParams = null;
                }

                // A failed array call returns a single error, not a partly filled grid.
                if (result_ == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // ret is consumed in row-major order: for 3 rows by 2 columns, ret[2] goes to
                    // row 1, column 0.
                    CellValue[,] arrValues = new CellValue[rows, cols];

                    int i = 0;
                    for (int row = 0; row < rows; row++)
                    {
                        for (int col = 0; col < cols; col++)
                            arrValues[row, col] = Utils.return_distrib_value(ret[i++]);
                    }

                    return arrValues;
                }

            }

        }

        /// <summary>
        /// Returns the same name for every culture.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
