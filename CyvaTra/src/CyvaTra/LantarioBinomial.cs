/*
 * Wraps a native routine with two required numeric inputs, n and p, as a volatile spreadsheet
 * function with an optional U and further optional trailing arguments. Evaluate validates n and p,
 * reads U, and may parse bounds and shift through CDistrExtendedParams, which can also
 * short-circuit the call with a static value. It then chooses the scalar or the array native entry
 * point from the size of the output range. A zero return from the native side is turned into text
 * read from the class-wide error buffer.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioBinomial : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBinomial";

        /// <summary>
        /// The two required arguments also place U at index 2, the third argument.
        /// </summary>
        public static int BaseParametersCount = 2;

        /// <summary>
        /// One buffer shared by every instance of this class, written by whichever native call
        /// fails.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioBinomial()
        {
            // Seven slots: n and p are required, and the remaining five are optional; empty cells
            // stay empty rather than becoming zero.
            functionParameters = new ParameterInfo[] {
				// Parameter 1	
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
				{ ConvertEmptyValueToZero = false },
				// Parameter 2	
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 3	
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 4
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 5
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 6
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false },	
				// Parameter 7
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false }	
							 };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// Forces a fresh evaluation on each recalculation of the sheet.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
          EvaluationContext context)
        {
            CDistrExtendedParams DistrEx = null;

            double n = 0;
            // n is coerced like any other double here, so no integer check happens before the
            // native call.
            if (!Utils.coerce_to_double(parameters[0] ,ref n))
                return "Error: n is not valid";
            double p = 0;
            if (!Utils.coerce_to_double(parameters[1] ,ref p))
                return "Error: p is not valid";

            // Stays -1 unless a third argument is supplied and not missing.
            double pU = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref pU))
                        return "Error: U is not valid";
                }

                // A fourth argument is needed before CDistrExtendedParams is built; three
                // arguments give only U.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    DistrEx = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Errors in the bound arguments stop evaluation and become the cell's text.
                    if (!DistrEx.ReflectDistribBounds())
                        return DistrEx.Error;
                    // static value
                    if (DistrEx.IsAllowedFixedTwister())
                    if (DistrEx.IsStaticValue())
                    {
                        // Skips the native library when a fixed twister is allowed and the
                        // extended parameters yield a static value.
                        return DistrEx.GetStaticValue();
                    }
                }
            }

            int row_count = 1;
            int col_count = 1;
            // Returns the product of the row and column counts; for a 1 by 1 range it is 1 and the
            // scalar path runs.
            int total_count = Utils.GetOutputCellsCount(out row_count, out col_count, ref context);
            byte ok=0;
            if (total_count == 1)
            {
                double rc;
                if (DistrEx == null)
                {
                    ok = LantarioBinomial_Core(out rc, n, p, ref pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array goes in only when UseShiftValue is true, and null otherwise.
                    // The twister id is fixed at -1.
                    ok = LantarioBinomial_Core(out rc, n, p, ref pU, DistrEx.pBoundsMode, DistrEx.pMin, DistrEx.pMax, 
                        DistrEx.UseShiftValue ? DistrEx.pShift : null, -1, error_buffer);
                    DistrEx = null;
                }
                // Zero means the native call failed; its text is taken from error_buffer.
                if (ok == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else 
                {
                    // Exact MaxValue and MinValue results become the positive and negative
                    // infinity markers, and any other infinity becomes INFINITE_ALL.
                    if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                    if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                    if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    else return rc;
                }
            }
            else
            {
                // Sized to the whole output range, and its length is passed to the native call as
                // rc_len.
                double[] rc = new double[total_count];
                if (DistrEx == null)
                {
                    ok = LantarioBinomialArray_Core(rc, total_count, n, p, ref pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ok = LantarioBinomialArray_Core(rc, total_count, n, p, ref pU, DistrEx.pBoundsMode, DistrEx.pMin, DistrEx.pMax,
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
                        // Row-major copy: in a 3 by 2 range, rc[3] goes to row 1, column 1.
                        for (int c = 0; c < col_count; c++) output_vals[r, c] = Utils.return_distrib_value(rc[k++]);
                    }
                    return output_vals;
                }
            }
        }

        string IFunction.GetName(CultureInfo culture) => functionName;


        /// <summary>
        /// Single-value native call that returns nonzero on success and the result in rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBinomial_Core(out double rc, double n, double p, 
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array native call that receives the result buffer together with its length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBinomialArray_Core(double[] rc, int rc_len, double n, double p, 
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

    }
}
