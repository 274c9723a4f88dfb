/*
 * Provides a volatile spreadsheet function driven by a single required nu, with an optional U and
 * optional bound and shift arguments. The work is done by a native core routine. Evaluate
 * validates nu, reads U, and builds CDistrExtendedParams when arguments follow U, which can either
 * reject the input or short-circuit to a fixed value. Otherwise one scalar native call or one
 * array native call fills the calling cell or range. A zero return from native code is turned into
 * error text taken from the class-wide error_buffer.
 */
#nullable disable
using CyvaTra;

using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioStudent : ICustomFunction
    {
        /// <summary>
        /// One buffer is shared by all instances of this class and by both native calls. Its
        /// contents are read only after a native call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Only nu precedes U here, so U is at index 1 and extended arguments begin at index 2.
        /// This value is also the offset given to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 1;

        /// <summary>
        /// Scalar entry point: the result goes to rc, U is passed by reference, and 0 signals
        /// failure with text written to the error buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStudent_Core(out double rc, double nu, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: writes rc_len results into rc in one call, under the same failure
        /// convention as the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStudentArray_Core(double[] rc, int rc_len, double nu, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        private ParameterInfo[] functionParameters;
        private string functionName = "LantarioStudent";

        public string Name
        {
            get
            {
                return this.functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return this.functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Array;
            }
        }

        /// <summary>
        /// Marked volatile so the spreadsheet re-evaluates it on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams cDistrExtendedParams = null;
            double nu = 0;
            // nu is the only required argument. Anything coerce_to_double rejects returns this
            // text before U or the extended arguments are looked at.
            if (!Utils.coerce_to_double(parameters[0], ref nu))
                return "Error: nu is not valid";
            // U keeps -1.0 unless a second argument is present, non-empty and numeric.
            double U = -1.0;

            // With only nu given, this block is skipped and both native calls receive null for
            // every optional array.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // Three or more arguments trigger extended parsing. For example, (nu, U, x) makes
                // CDistrExtendedParams read from index 2 onward.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    cDistrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!cDistrExtendedParams.ReflectDistribBounds())
                    {
                        return cDistrExtendedParams.Error;
                    }
                    // Returns the fixed value from CDistrExtendedParams without calling native
                    // code, but only when both checks pass.
                    if (cDistrExtendedParams.IsAllowedFixedTwister() && cDistrExtendedParams.IsStaticValue())
                        return cDistrExtendedParams.GetStaticValue();
                }

            }

            int numRows = 1;
            int numCols = 1;
            // Shape of the calling range: a single cell gives a count of 1, and the scalar branch
            // below is chosen on that count alone.
            int output_cells_count = Utils.GetOutputCellsCount (out numRows, out numCols, ref context);

            byte success = 0;

            if (output_cells_count == 1)
            {
                double ret_val = 0;
                if (cDistrExtendedParams == null)
                    success = LantarioStudent_Core(out ret_val, nu, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    success = LantarioStudent_Core(out ret_val, nu, ref U,
                                           cDistrExtendedParams.pBoundsMode,
                                           cDistrExtendedParams.pMin,
                                           cDistrExtendedParams.pMax,
                                           cDistrExtendedParams.UseShiftValue ? cDistrExtendedParams.pShift : null,
                                           -1,
                                           error_buffer);
                    cDistrExtendedParams = null;
                }
                // Sentinels are checked before the value is returned: double.MaxValue,
                // double.MinValue and other infinities each map to their own marker, and ordinary
                // numbers pass through.
                if (success == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else if (ret_val == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (ret_val == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(ret_val))
                    return Utils.INFINITE_ALL;
                else
                    return ret_val;
            }
            else
            {
                // Sized to the range's cell count; the array call fills it in one pass.
                double[] array = new double[output_cells_count];

                if (cDistrExtendedParams == null)
                    success = LantarioStudentArray_Core(array, output_cells_count, nu, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    success = LantarioStudentArray_Core(array, output_cells_count, nu, ref U,
                                           cDistrExtendedParams.pBoundsMode,
                                           cDistrExtendedParams.pMin,
                                           cDistrExtendedParams.pMax,
                                           cDistrExtendedParams.UseShiftValue ? cDistrExtendedParams.pShift : null,
                                           -1,
                                           error_buffer);
                    cDistrExtendedParams = null;
                }
                if (success == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // The flat buffer is unpacked row-major: index row * numCols + col ends up in
                    // arrayRes[row, col], e.g. index 4 of a 2x3 range goes to row 1, column 1.
                    CellValue[,] arrayRes = new CellValue[numRows, numCols];
                    int arrayCounter = 0;

                    for (int row_count = 0; row_count < numRows; row_count++)
                    {
                        for (int col_count = 0; col_count < numCols; col_count++)
                            arrayRes[row_count, col_count] = Utils.return_distrib_value(array[arrayCounter++]);
                    }

                    return arrayRes;
                }



            }

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }

        /// <summary>
        /// Six argument slots: nu is required, then U and four optional slots for
        /// CDistrExtendedParams. ConvertEmptyValueToZero is false on each, so an empty argument is
        /// not read as 0.
        /// </summary>
        public LantarioStudent()
	    {
		    ParameterInfo[] parameterInfoArray = new ParameterInfo[6];
            ParameterInfo parameter1 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            };

		    parameterInfoArray.SetValue(parameter1, 0);

            ParameterInfo parameter2 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };

		    parameterInfoArray.SetValue(parameter2, 1);

            ParameterInfo parameter3 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };

		    parameterInfoArray.SetValue(parameter3, 2);

            ParameterInfo parameter4 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };

		    parameterInfoArray.SetValue(parameter4, 3);

            ParameterInfo parameter5 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };

		    parameterInfoArray.SetValue(parameter5, 4);

            ParameterInfo parameter6 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };

		    parameterInfoArray.SetValue(parameter6, 5);

		    this.functionParameters = parameterInfoArray;
	    }

    }
}
