/*
 * Publishes a two-parameter native routine as a volatile DevExpress Spreadsheet custom function.
 * Evaluate takes alpha and beta, an optional U and up to four constraint arguments, in that order.
 * A fixed value supplied by the constraint object short-circuits everything else. Otherwise the
 * size of the calling range selects the scalar or array native entry. A zero return byte from
 * either entry sends back the text left in a static error buffer shared by all evaluations.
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
    /// The constructor's seven entries line up with Evaluate: alpha at 0, beta at 1, U at 2 and
    /// constraints at 3 to 6.
    /// </summary>
    public class LantarioPolya : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioPolya";

        /// <summary>
        /// Scalar entry: zero means failure with text in error_bufer. idTwister is always -1 from
        /// Evaluate, and the arrays are null without constraints.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]        
        public static extern byte LantarioPolya_Core([Out] out double rc, double alpha, double beta, ref double U, [In]int[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry: writes rc_len results into rc, which Evaluate sizes to nNumCells.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPolyaArray_Core([Out] double[] rc, int rc_len, double alpha, double beta, ref double U, [In]int[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Static, so all evaluations of this function write into the same buffer; it is read only
        /// after a zero return.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two required arguments, so index 2 holds U and the constraint arguments start right
        /// after it.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioPolya()
        {
            // Empty arguments are not converted to zero, which lets an empty U slot keep its
            // default.
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None){ ConvertEmptyValueToZero = false },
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
                // Volatility makes every recalculation call the native routine again, even when
                // alpha and beta are unchanged.
                return true; /* careful: the default value is FALSE */
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            CDistrExtendedParams pParams = null;

            double alpha = 0;
            // Validation stops at the first bad argument: an invalid alpha is reported even if
            // beta is also invalid.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            // Stays -1 when U is missing or empty. It is passed by ref, and Evaluate never reads
            // it back.
            double U = -1;

            // A Count of 3 reads U only; 4 to 7 also builds the constraint object from the
            // arguments after U.
            if (parameters.Count >= LantarioPolya.BaseParametersCount + 1)
            {
                // A skipped U is not an error, so later constraint arguments can still be given.
                if (!Utils.param_is_missing(parameters[LantarioPolya.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioPolya.BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                /****************************************/
                /* handle extended parameters if exists */
                /****************************************/
                if (parameters.Count > LantarioPolya.BaseParametersCount + 1)
                {
                    // The base count marks where alpha, beta and U end and the constraint
                    // arguments begin.
                    pParams = new CDistrExtendedParams(parameters, LantarioPolya.BaseParametersCount, false);

                    /* - validate the constraints (bounds mode, min, max, shift)                     */
                    /* - make up the distribution acceptable bounds according to the constraints
                         and store that to compare against the minimtum and maximum returned values   */
                    if (!pParams.ReflectDistribBounds())
                        return pParams.Error;

                    // When both checks hold, the fixed value is returned and neither native call
                    // runs.
                    if (pParams.IsAllowedFixedTwister())
                        if (pParams.IsStaticValue())
                            return pParams.GetStaticValue();
                }
            }

            /* determine the output array size */
            int rows = 1, cols = 1;
            // The returned count picks the branch; rows and cols give the grid shape for the array
            // path.
            int nNumCells = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            
            byte result_ = 0;

            /* calling single core distribution function */
            if (nNumCells == 1)
            {
                double dblTempResult = 0;

                if (pParams == null)
                {
                    result_ = LantarioPolya_Core(out dblTempResult, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift goes to the native side only when UseShiftValue is true; otherwise
                    // that slot is null.
                    result_ = LantarioPolya_Core(out dblTempResult, alpha, beta, ref U, pParams.pBoundsMode, pParams.pMin, pParams.pMax, (pParams.UseShiftValue ? pParams.pShift : null), -1, error_buffer);

                    pParams = null;
                }

                // Failure is tested before the sentinels, and the exact MaxValue and MinValue
                // tests run before the general infinity test.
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
                    result_ = LantarioPolyaArray_Core(ret, nNumCells, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result_ = LantarioPolyaArray_Core(ret, nNumCells, alpha, beta, ref U, pParams.pBoundsMode, pParams.pMin, pParams.pMax, (pParams.UseShiftValue ? pParams.pShift : null), -1, error_buffer);

                    pParams = null;
                }

                // A failed array call returns one error for the range rather than partial values.
                if (result_ == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Row-major fill: for 1 row by 4 columns, ret[0] to ret[3] map to columns 0 to
                    // 3 of row 0.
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
        /// The same name is returned for every culture.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
