/*
 * Wraps a two-argument native routine as a volatile DevExpress Spreadsheet custom function.
 * Evaluate coerces the two required numbers, an optional U at index 2, and optional constraint
 * arguments from index 3 onward. A fixed value supplied by the constraint object is returned
 * directly. Otherwise the cell count of the calling formula selects the scalar or the array native
 * entry. Failure from either entry is reported through a static error buffer shared by all
 * evaluations of this function.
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
    /// Argument order matters: the first two numbers are required, U sits at 2, and constraint
    /// slots occupy 3 to 6, matching the constructor list.
    /// </summary>
    public class LantarioPoissonUniform : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioPoissonUniform";

        /// <summary>
        /// Scalar entry: a zero return means failure, with message text in error_bufer. The first
        /// two doubles arrive in the parameters named Min and Max.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonUniform_Core([Out] out double rc, double Min, double Max, ref double U, [In]int[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry: fills rc_len results in rc; Evaluate allocates exactly nNumCells slots and
        /// passes that count.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonUniformArray_Core([Out] double[] rc, int rc_len, double Min, double Max, ref double U, [In]int[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Shared by every evaluation through every instance because it is static; it is read only
        /// when a native call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two required arguments, so U is at index 2 and constraint arguments start at index 3.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioPoissonUniform()
        {
            // Seven entries: two required and five optional. ConvertEmptyValueToZero false keeps
            // an empty argument from becoming 0.
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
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
                // True means the host re-evaluates on every recalculation, so the native routine
                // runs again even with unchanged inputs.
                return true; /* careful: the default value is FALSE */
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            CDistrExtendedParams pParams = null;

            double lambda = 0;
            // The first argument is read into lambda and the second into beta; the native calls
            // receive them in that order as Min and Max.
            if (!Utils.coerce_to_double(parameters[0], ref lambda))
                return "Error: Min is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error:  Max is not valid";

            // Default -1 survives when U is absent or empty. It is passed by ref, but its value is
            // not read after the call.
            double U = -1;

            // A Count of 3 reads only U; counts of 4 to 7 also build constraints.
            if (parameters.Count >= LantarioPoissonUniform.BaseParametersCount + 1)
            {
                // An empty U slot is accepted, so constraint arguments can follow a skipped U.
                if (!Utils.param_is_missing(parameters[LantarioPoissonUniform.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioPoissonUniform.BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                /****************************************/
                /* handle extended parameters if exists */
                /****************************************/
                if (parameters.Count > LantarioPoissonUniform.BaseParametersCount + 1)
                {
                    // Receives the base count so it reads its arguments from index 3 on.
                    pParams = new CDistrExtendedParams(parameters, LantarioPoissonUniform.BaseParametersCount, false);

                    /* - validate the constraints (bounds mode, min, max, shift)                     */
                    /* - make up the distribution acceptable bounds according to the constraints
                         and store that to compare against the minimtum and maximum returned values   */
                    if (!pParams.ReflectDistribBounds())
                        return pParams.Error;

                    // Both checks must hold for the constraint object to supply a fixed value;
                    // then neither native call runs.
                    if (pParams.IsAllowedFixedTwister())
                        if (pParams.IsStaticValue())
                            return pParams.GetStaticValue();
                }
            }

            /* determine the output array size */
            int rows = 1, cols = 1;
            // A result of 1 takes the scalar branch; otherwise rows and cols shape the returned
            // grid.
            int nNumCells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte result_ = 0;

            /* calling single core distribution function */
            if (nNumCells == 1)
            {
                double dblTempResult = 0;

                if (pParams == null)
                {
                    result_ = LantarioPoissonUniform_Core(out dblTempResult, lambda, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is true; bounds mode,
                    // min and max are always passed once constraints exist.
                    result_ = LantarioPoissonUniform_Core(out dblTempResult, lambda, beta, ref U, pParams.pBoundsMode, pParams.pMin, pParams.pMax, (pParams.UseShiftValue ? pParams.pShift : null), -1, error_buffer);

                    pParams = null;
                }

                // Checked in order: failure, exact Double.MaxValue, exact Double.MinValue, then
                // other infinities; any other value is returned as the plain number.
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
                    result_ = LantarioPoissonUniformArray_Core(ret, nNumCells, lambda, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result_ = LantarioPoissonUniformArray_Core(ret, nNumCells, lambda, beta, ref U, pParams.pBoundsMode, pParams.pMin, pParams.pMax, (pParams.UseShiftValue ? pParams.pShift : null), -1, error_buffer);

                    pParams = null;
                }

                // An array failure yields one error string for the whole range.
                if (result_ == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Filled row by row: for a 2 by 2 range, ret[0] and ret[1] form row 0, and
                    // ret[2] and ret[3] form row 1.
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
        /// Culture has no effect on the returned name.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
