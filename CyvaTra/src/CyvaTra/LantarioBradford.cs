/*
 * Turns a native routine with three required inputs (theta, minimum, maximum) into a volatile
 * spreadsheet function that also accepts an optional U and trailing optional arguments. Evaluate
 * coerces the inputs, reads U when present, and, if anything follows U, builds a
 * CDistrExtendedParams whose bounds check may end evaluation or supply a static value. Otherwise
 * the native scalar or array routine runs according to the size of the output range, and its
 * failure text is taken from a buffer shared by the whole class.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioBradford : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBradford";

        /// <summary>
        /// Three required arguments, so U sits at index 3 and extended parameters are parsed from a
        /// fifth argument on.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Static and shared by every call of this class, so the message read after a failed call
        /// is the last one the native side wrote here.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioBradford()
        {
            // Eight slots: theta, minimum and maximum are required, and U plus four more are
            // optional; empty cells are not converted to zero.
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
				{ ConvertEmptyValueToZero = false },	
				// Parameter 8
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
				{ ConvertEmptyValueToZero = false }	
							 };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// Makes the spreadsheet re-evaluate the function on every recalculation.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
          EvaluationContext context)
        {
            CDistrExtendedParams DistrEx = null;

            double theta = 0;
            // Validation stops at the first argument that will not coerce, returning a message
            // that names it.
            if (!Utils.coerce_to_double(parameters[0] ,ref theta))
                return "Error: theta is not valid";
            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[1] ,ref minimum))
                return "Error: minimum is not valid";
            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[2] ,ref maximum))
                return "Error: maximum is not valid";

            // Defaults to -1, which is sent to the native call when the fourth argument is absent
            // or missing.
            double pU = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref pU))
                        return "Error: U is not valid";
                }

                // With exactly four arguments only U is read; a fifth argument triggers parsing of
                // the extended parameters.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    DistrEx = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Returns the bound error text instead of a number when the extended
                    // parameters are rejected.
                    if (!DistrEx.ReflectDistribBounds())
                        return DistrEx.Error;
                    // static value
                    if (DistrEx.IsAllowedFixedTwister())
                    if (DistrEx.IsStaticValue())
                    {
                        // Returns early, without a native call, when a fixed twister is allowed
                        // and the result is a static value.
                        return DistrEx.GetStaticValue();
                    }
                }
            }

            int row_count = 1;
            int col_count = 1;
            // The output range decides the path: one cell gives a scalar, several cells give an
            // array.
            int total_count = Utils.GetOutputCellsCount(out row_count, out col_count, ref context);
            byte ok=0;
            if (total_count == 1)
            {
                double rc;
                if (DistrEx == null)
                {
                    ok = LantarioBradford_Core(out rc, theta, minimum, maximum, ref pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Bounds and limits come from DistrEx, while shift is sent only when
                    // UseShiftValue is set. idTwister is always -1.
                    ok = LantarioBradford_Core(out rc, theta, minimum, maximum, ref pU, DistrEx.pBoundsMode, DistrEx.pMin, DistrEx.pMax, 
                        DistrEx.UseShiftValue ? DistrEx.pShift : null, -1, error_buffer);
                    DistrEx = null;
                }
                // A zero byte from the native call signals failure, with the message left in
                // error_buffer.
                if (ok == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else 
                {
                    // MaxValue and MinValue are checked before the general infinity test and
                    // become the positive and negative markers; other infinities become
                    // INFINITE_ALL.
                    if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                    if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                    if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    else return rc;
                }
            }
            else
            {
                // One double per output cell, passed along with total_count so the native side
                // knows the length.
                double[] rc = new double[total_count];
                if (DistrEx == null)
                {
                    ok = LantarioBradfordArray_Core(rc, total_count, theta, minimum, maximum, ref pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ok = LantarioBradfordArray_Core(rc, total_count, theta, minimum, maximum, ref pU, DistrEx.pBoundsMode, DistrEx.pMin, DistrEx.pMax,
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
                        // Copies row by row, so for 2 rows by 4 columns, rc[5] fills row 1, column
                        // 1.
                        for (int c = 0; c < col_count; c++) output_vals[r, c] = Utils.return_distrib_value(rc[k++]);
                    }
                    return output_vals;
                }
            }
        }

        /// <summary>
        /// The name does not vary with culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) => functionName;


        /// <summary>
        /// Scalar native call that returns nonzero on success, with the value in rc and U by
        /// reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBradford_Core(out double rc, double theta, double minimum, double maximum,
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array native call that writes into the managed rc buffer of length rc_len.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBradfordArray_Core(double[] rc, int rc_len, double theta, double minimum, double maximum,
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

    }
}
