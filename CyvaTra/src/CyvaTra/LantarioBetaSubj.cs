/*
 * Exposes a native sampling routine as a spreadsheet function that takes four required numbers
 * (mode, mean, minimum, maximum), an optional U and further optional trailing arguments. Evaluate
 * coerces each argument to double and, when there are enough arguments, builds a
 * CDistrExtendedParams from the trailing ones. It then calls the scalar or the array entry point
 * of the native library, depending on how many cells the formula's output range covers. Failures
 * come back as text, either from validation here or from the shared error buffer that the native
 * call fills.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioBetaSubj : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBetaSubj";

        /// <summary>
        /// Counts the required arguments and is also the zero-based index of U;
        /// CDistrExtendedParams receives it as the offset into the argument list.
        /// </summary>
        public static int BaseParametersCount = 4;

        /// <summary>
        /// Static, so every instance and every call of this class share one buffer; a native call
        /// that returns 0 leaves its message here.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioBetaSubj()
        {
            // Nine slots: four required, five optional. Empty cells are not turned into zero, so
            // Utils.param_is_missing can still see that an argument was left out.
            functionParameters = new ParameterInfo[] {
				// Parameter 1	
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
				{ ConvertEmptyValueToZero = false },
				// Parameter 2	
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
				{ ConvertEmptyValueToZero = false },
				// Parameter 3	
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 4	
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 5	
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 6
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 7
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 8
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 9
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false }	
							 };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// Volatile, so the spreadsheet re-evaluates the function on every recalculation, not only
        /// when its inputs change.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
          EvaluationContext context)
        {
            CDistrExtendedParams DistrEx = null;

            double mode = 0;
            // Arguments are checked in order, and the first one that cannot be coerced ends
            // evaluation with a text error naming it.
            if (!Utils.coerce_to_double(parameters[0] ,ref mode))
                return "Error: mode is not valid";
            double mean = 0;
            if (!Utils.coerce_to_double(parameters[1] ,ref mean))
                return "Error: mean is not valid";
            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[2] ,ref minimum))
                return "Error: minimum is not valid";
            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[3] ,ref maximum))
                return "Error: maximum is not valid";

            // -1 is the U the native call receives when the fifth argument is absent or missing.
            double pU = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref pU))
                        return "Error: U is not valid";
                }

                // Extended parameters are read only when at least one argument follows U. With
                // exactly five arguments, DistrEx stays null and the plain native call is used.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    DistrEx = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A problem found while reading the bound arguments is returned as the cell's
                    // text.
                    if (!DistrEx.ReflectDistribBounds())
                        return DistrEx.Error;
                    // static value
                    if (DistrEx.IsAllowedFixedTwister())
                    if (DistrEx.IsStaticValue())
                    {
                        // When a fixed twister is allowed and the extended parameters describe a
                        // static value, that value is returned without calling the native library.
                        return DistrEx.GetStaticValue();
                    }
                }
            }

            int row_count = 1;
            int col_count = 1;
            // Gives the row and column counts of the output range. A single cell takes the scalar
            // path; a larger range takes the array path.
            int total_count = Utils.GetOutputCellsCount(out row_count, out col_count, ref context);
            byte ok=0;
            if (total_count == 1)
            {
                double rc;
                if (DistrEx == null)
                {
                    ok = LantarioBetaSubj_Core(out rc, mode, mean, minimum, maximum, ref pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set, and null
                    // otherwise, as in the call without extended parameters. idTwister is always
                    // -1 here.
                    ok = LantarioBetaSubj_Core(out rc, mode, mean, minimum, maximum, ref pU, DistrEx.pBoundsMode, DistrEx.pMin, DistrEx.pMax, 
                        DistrEx.UseShiftValue ? DistrEx.pShift : null, -1, error_buffer);
                    DistrEx = null;
                }
                // A zero return marks failure; the message is read back from error_buffer.
                if (ok == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else 
                {
                    // double.MaxValue and double.MinValue map to the Utils infinity markers before
                    // the general infinity test, so those exact values never reach the cell as
                    // plain numbers.
                    if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                    if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                    if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    else return rc;
                }
            }
            else
            {
                // Holds one value per output cell, and total_count is passed as rc_len.
                double[] rc = new double[total_count];
                if (DistrEx == null)
                {
                    ok = LantarioBetaSubjArray_Core(rc, total_count, mode, mean, minimum, maximum, ref pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ok = LantarioBetaSubjArray_Core(rc, total_count, mode, mean, minimum, maximum, ref pU, DistrEx.pBoundsMode, DistrEx.pMin, DistrEx.pMax,
                        DistrEx.UseShiftValue ? DistrEx.pShift : null, -1, error_buffer);
                    DistrEx = null;
                }
                if (ok == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    CellValue[,] output_vals = new CellValue[row_count, col_count];
                    int k = 0;
                    for (int r = 0; r < row_count; r++)
                    {
                        // Fills row by row, with k = r * col_count + c. In a 2 by 3 range, rc[4]
                        // lands at row 1, column 1.
                        for (int c = 0; c < col_count; c++) output_vals[r, c] = Utils.return_distrib_value(rc[k++]);
                    }
                    return output_vals;
                }
            }
        }

        /// <summary>
        /// Returns the same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) => functionName;


        /// <summary>
        /// Scalar entry point: a nonzero byte means success, the result comes back through rc, and
        /// U is passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaSubj_Core(out double rc, double mode, double mean, double minimum, double maximum,
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: rc is a managed array of length rc_len whose contents are read back
        /// after the call returns.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaSubjArray_Core(double[] rc, int rc_len, double mode, double mean, double minimum, double maximum,
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

    }
}
