/*
 * Exposes a four-argument distribution as a volatile spreadsheet function. Evaluate converts
 * alpha, beta, min and max to doubles, reads an optional U and any later extended arguments, then
 * calls a native sampler. When the formula covers one cell, the scalar entry point fills a single
 * double. For a larger output range, the array entry point fills a buffer that is laid out row by
 * row into a CellValue grid. A zero native return makes the method return the message held in the
 * shared static error buffer, and conversion failures return an error string before any native
 * call is made.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// The spreadsheet engine reads Parameters, ReturnType and Volatile from this class and calls
    /// Evaluate to compute each cell that uses functionName.
    /// </summary>
    public class LantarioKumaraswamy4 : ICustomFunction
    {
        /// <summary>
        /// Built once in the constructor: four required numbers followed by five optional ones, and
        /// the first optional slot is U.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar native entry point writing one result to rc; Evaluate treats a zero return as
        /// failure. U goes by reference, so the native side may update it, and the trailing bound
        /// and shift arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKumaraswamy4_Core(out double rc, double alpha, double beta, double min, double max, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, Byte[] error_bufer = null);

        /// <summary>
        /// Array counterpart that receives a buffer plus its length; Evaluate always passes the
        /// same length it used to allocate the buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKumaraswamy4Array_Core(double[] rc, int rc_len, double alpha, double beta, double min, double max, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, Byte[] error_bufer = null);

        /// <summary>
        /// Returned unchanged by both Name and GetName.
        /// </summary>
        private string functionName = "LantarioKumaraswamy4";
        /// <summary>
        /// Static, so every instance of this class shares one buffer; Evaluate reads it back
        /// through ReturnErrorStr right after a zero native return.
        /// </summary>
        private  static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Number of required leading arguments, and also the zero-based index of the optional U
        /// argument.
        /// </summary>
        public static int BaseParametersCount = 4;

        public LantarioKumaraswamy4()
        {
            // ConvertEmptyValueToZero is false on every slot, so an empty cell is not turned into
            // 0 before Evaluate sees it.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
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
            // Volatile, so the cell is recomputed on every recalculation rather than only when its
            // inputs change.
            get { return true; }
        }

        /// <summary>
        /// Returns an error string, a static value, a single number or a rows-by-cols array,
        /// depending on which step ends the method first.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null unless an argument follows U; later branches use that null to pick the
            // native call without bound or shift arrays.
            CDistrExtendedParams   pextParams = null;

            //----------------------------------------------------

            double alpha = 0;

            // The required arguments are converted in order, and the first failure ends evaluation
            // with a message naming that argument, so a bad beta is not reported while alpha is
            // also bad.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";

            //----------------------------------------------------

            double beta = 0;

            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            double min = 0;

            if (!Utils.coerce_to_double(parameters[2], ref min))
                return "Error: min is not valid";

            double max = 0;

            if (!Utils.coerce_to_double(parameters[3], ref max))
                return "Error: max is not valid";

            //----------------------------------------------------

            double U = -1.0;

            //----------------------------------------------------

            if (parameters.Count >= BaseParametersCount + 1)
            {
                // Reached only when at least one optional argument exists, which keeps the index
                // in range. A missing U keeps the default -1.0, and only a present but
                // unconvertible U is an error.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                //---------------------------------------------

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when something follows U, e.g. with six arguments; with exactly
                    // five, only U is read. It is given the whole list and the base count.
                    pextParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result ends evaluation with the object's own Error text instead of a
                    // sample.
                    if (!pextParams.ReflectDistribBounds())
                        return pextParams.Error;

                    // The static-value shortcut needs both checks to pass, and it returns
                    // GetStaticValue without calling the native library.
                    if (pextParams.IsAllowedFixedTwister())
                    if (pextParams.IsStaticValue())
                        return pextParams.GetStaticValue();
                }

            }

            //-------------------------------------------- -------

            int rows = 1;
            int cols = 1;
            // Sets rows and cols from the evaluation context; the initial values of 1 are always
            // overwritten because they are out arguments. The returned length chooses between the
            // scalar and the array path.
            int length = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            //----------------------------------------------------

            Byte ret = 0;

            if (length == 1)
            {
                double rc = 0;

                if (pextParams == null)
                {
                    // With no extended arguments, every bound and shift slot gets null and the
                    // twister id gets -1.
                    ret = LantarioKumaraswamy4_Core(out rc, alpha, beta, min, max, ref U, null, null, null, null, -1,
                        error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise that
                    // slot is null, as in the plain call.
                    ret = LantarioKumaraswamy4_Core(out rc, alpha, beta, min, max, ref U, pextParams.pBoundsMode,
                        pextParams.pMin, pextParams.pMax, (pextParams.UseShiftValue) ? pextParams.pShift : null,
                        -1, error_buffer);
                    // Cleared once the call returns; nothing later in the method reads it.
                    pextParams = null;
                }

                if (ret == 0)
                {
                    // On a zero return rc is not used, and the text left in error_buffer becomes
                    // the cell value.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                      // Exact double.MaxValue and double.MinValue are tested before is_infinity,
                      // so they map to the signed constants. Any other value that is_infinity
                      // flags becomes INFINITE_ALL, and ordinary numbers pass through.
                      if (rc == double.MaxValue)
                            return Utils.INFINITE_POSITIVE;
                        else
                        if (rc == double.MinValue)
                            return Utils.INFINITE_NEGATIVE;
                        else
                        if (Utils.is_infinity(rc))
                            return Utils.INFINITE_ALL;
                        else
                            return rc;
                }

            }
            else
            {
                // Sized to length, and length is also passed as rc_len, so the native side is told
                // the buffer's real size.
                double[] results = new double[length];

                if (pextParams == null)
                {
                    ret = LantarioKumaraswamy4Array_Core(results, length, alpha, beta, min, max, ref U, null, null, null, null, -1,
                        error_buffer);
                }
                else
                {
                    // Same bound and shift arguments as the scalar path; only the output buffer
                    // and its length differ.
                    ret = LantarioKumaraswamy4Array_Core(results, length, alpha, beta, min, max, ref U,
                        pextParams.pBoundsMode, pextParams.pMin, pextParams.pMax,
                        (pextParams.UseShiftValue) ? pextParams.pShift : null, -1,
                        error_buffer);
                    pextParams = null;
                }

                if (ret == 0)
                {
                   // A failure here yields one error string, not a grid of errors.
                   return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    CellValue[,] valueArray = new CellValue[rows, cols];

                    int i = 0;
                    // Filled row by row, with i advancing along the columns first: in a 2-by-3
                    // grid, results[4] lands at [1,1]. Each value goes through
                    // return_distrib_value instead of the inline mapping used for a single cell.
                    for (int row = 0; row < rows; ++row)
                    {
                        for (int col = 0; col < cols; ++col)
                            valueArray[row, col] = Utils.return_distrib_value(results[i++]);
                    }

                    return valueArray;
                }
            }
        }

        /// <summary>
        /// The culture is ignored, so every culture gets the same name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
		{
            return functionName;
		}
     }

}
