/*
 * Provides a spreadsheet function that passes three required numbers (n, p, pi), an optional U,
 * and optional bounds, min, max and shift arguments to a native routine. Evaluate coerces the
 * inputs to doubles and, when arguments follow U, wraps them in a CDistrExtendedParams. It then
 * asks Utils for the output size and calls the single-value or the array native entry point. A 0
 * return is turned into an error string through the class-wide error buffer. Single results map
 * extreme doubles to infinity markers, while range results are copied into a grid row by row.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioZIBinomial : ICustomFunction
    {
        /// <summary>
        /// Index of U among the arguments (parameters[3]) and the starting offset given to
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Class-wide buffer passed to every native call; after a 0 return, Utils.ReturnErrorStr
        /// turns its contents into the returned message.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Built in the constructor in the positional order Evaluate relies on.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Single-result entry point; here n is an input of the routine, not a cell count. Nonzero
        /// means success, with the value in rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBinomial_Core(
            out double rc, 
            double n, 
            double p, 
            double pi, 
            ref double U, 
            [In] int[] pBoundsMode = null, 
            [In] double[] pMin = null, 
            [In] double[] pMax = null, 
            [In] double[] pShiftValue = null, 
            int idTwister = -1, 
            [In] [Out] byte[] error_bufer = null);

        /// <summary>
        /// Batch entry point: rc_len is the size of the caller-supplied rc, and n is again the
        /// routine's input.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBinomialArray_Core(
            [In][Out] double[] rc,
            int rc_len,
            double n, 
            double p, 
            double pi, 
            ref double U, 
            [In] int[] pBoundsMode = null, 
            [In] double[] pMin = null, 
            [In] double[] pMax = null, 
            [In] double[] pShiftValue = null, 
            int idTwister = -1, 
            [In] [Out] byte[] error_bufer = null);

        /// <summary>
        /// Name reported to the spreadsheet by both Name and GetName.
        /// </summary>
        string functionName = "LantarioZIBinomial";

        public LantarioZIBinomial()
        {
            // Empty cells are not converted to zero for any argument, so a blank U can be told
            // apart from a supplied 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // n
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // p
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // pi

                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // U
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // bounds
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // min
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // max
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // shift
            };
        }

        public string Name { get { return functionName; } }

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        /// <summary>
        /// Volatile, so the value is recomputed on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Returns error strings rather than throwing; the first invalid required input ends the
        /// call.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xCDistrExtendedParams = null;

            // Input named n; the cell count below uses n2 so the two do not collide.
            double n = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";

            double p = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref p))
                return "Error: p is not valid";

            double pi = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref pi))
                return "Error: pi is not valid";

            // Default used when U is absent or blank.
            double U = -1.0;
            // Skipped entirely when only n, p and pi are given.
            if (!(parameters.Count < LantarioZIBinomial.BaseParametersCount + 1))
            {
                // A blank U keeps -1; a non-numeric one is rejected.
                if (!Utils.param_is_missing(parameters[LantarioZIBinomial.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioZIBinomial.BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // Requires at least five arguments, that is, something after U.
                if (parameters.Count > LantarioZIBinomial.BaseParametersCount + 1)
                {
                    xCDistrExtendedParams = new CDistrExtendedParams(parameters, LantarioZIBinomial.BaseParametersCount, /*isDiscrete*/ false);
                    // Bad bounds stop here with the CDistrExtendedParams message.
                    if (!xCDistrExtendedParams.ReflectDistribBounds())
                        return xCDistrExtendedParams.Error;
                    // If both checks pass, GetStaticValue supplies the result and no native call
                    // is made.
                    if (xCDistrExtendedParams.IsAllowedFixedTwister())
                    {
                        if (xCDistrExtendedParams.IsStaticValue())
                            return xCDistrExtendedParams.GetStaticValue();
                    }
                }
            }

            int rows, cols;
            // n2 is the number of output cells; rows and cols shape the array result.
            int n2 = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte res = 0;

            if (n2 == 1)
            {
                // scalar result
                double cx;
                if (xCDistrExtendedParams == null)
                {
                    // No extended arguments: null arrays and idTwister -1.
                    res = LantarioZIBinomial_Core(out cx, n, p, pi, ref U, null, null, null, null, /*idTwister=*/-1, error_buffer);
                }
                else
                {
                    // Shift is sent only when UseShiftValue is true.
                    res = LantarioZIBinomial_Core(out cx, n, p, pi, ref U, xCDistrExtendedParams.pBoundsMode, xCDistrExtendedParams.pMin, xCDistrExtendedParams.pMax, xCDistrExtendedParams.UseShiftValue ? xCDistrExtendedParams.pShift : null, /*idTwister=*/-1, error_buffer);
                    xCDistrExtendedParams = null;
                }
                // Zero signals failure. MaxValue and MinValue are tested before Utils.is_infinity,
                // so they keep their signed markers; other infinite values give INFINITE_ALL.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (cx == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (cx == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(cx))
                    return Utils.INFINITE_ALL;
                else
                    return cx;
            }
            else
            {
                // array result
                double[] cx = new double[n2];
                if (xCDistrExtendedParams == null)
                {
                    // Argument order is cx, n2, then the inputs n, p, pi; swapping n and n2 would
                    // change both the buffer length and the routine's input.
                    res = LantarioZIBinomialArray_Core(cx, n2, n, p, pi, ref U, null, null, null, null, /*idTwister=*/-1, error_buffer);
                }
                else
                {
                    res = LantarioZIBinomialArray_Core(cx, n2, n, p, pi, ref U, xCDistrExtendedParams.pBoundsMode, xCDistrExtendedParams.pMin, xCDistrExtendedParams.pMax, xCDistrExtendedParams.UseShiftValue ? xCDistrExtendedParams.pShift : null, /*idTwister=*/-1, error_buffer);
                    xCDistrExtendedParams = null;
                }
                // On failure the partially filled cx is discarded.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Fills the grid row by row from cx: with rows = 1 and cols = 4, cx[0..3] go
                    // left to right, each via Utils.return_distrib_value.
                    CellValue[,] xCellValues = new CellValue[rows, cols];
                    int i = 0;
                    for (int rr = 0; rr < rows; rr++)
                    {
                        for (int cc = 0; cc < cols; cc++)
                            xCellValues[rr, cc] = Utils.return_distrib_value(cx[i++]);
                    }
                    return xCellValues;
                }
            }
        }

        /// <summary>
        /// Returns functionName for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion

    }
}
