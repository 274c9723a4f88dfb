/*
 * Provides a volatile spreadsheet function that turns min, max and an optional step into one value
 * per output cell by calling a native core routine. Evaluate converts and checks the arguments in
 * order and reads an optional U. When arguments follow U, it builds a CDistrExtendedParams for
 * bounds and shift. It then uses the scalar native entry point for a one-cell formula and the
 * array entry point for a larger range. Native failures come back through the class-wide
 * error_buffer, which ReturnErrorStr turns into the returned text.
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
    public class LantarioStepUniform : ICustomFunction
    {
        /// <summary>
        /// One static buffer serves every instance and both native entry points. The native code
        /// writes its error text here, and ReturnErrorStr reads it back only after a call returns
        /// 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Index of the U argument: min, max and step sit at indices 0 to 2 and U at index 3. The
        /// same value is handed to CDistrExtendedParams as its starting offset, so it must change
        /// together with the argument layout.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Single-value entry point: the result comes back through rc, and a return of 0 means
        /// failure. U goes by reference. Evaluate passes null for all four optional arrays when no
        /// extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStepUniform_Core(out double rc, double min, double max, double step, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: fills the first rc_len slots of rc in one call, with the same
        /// arguments and failure convention as the single-value form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStepUniformArray_Core(double[] rc, int rc_len, double min, double max, double step, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        private ParameterInfo[] functionParameters;
        private string functionName = "LantarioStepUniform";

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

        /// <summary>
        /// The Array return type lets one formula occupy a multi-cell range. Evaluate still returns
        /// a plain number when the range is a single cell.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Array;
            }
        }

        /// <summary>
        /// Volatile makes the spreadsheet re-evaluate this function on every recalculation, not
        /// only when its arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each argument check returns at its first failure, so the check order decides which error
        /// text the user sees when several arguments are bad.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams cDistrExtendedParams = null;
            double min = 0;
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: min is not valid";
            double max = 0;
            if (!Utils.coerce_to_double(parameters[1], ref max))
                return "Error: max is not valid";
            // Step stays 1.0 when fewer than three arguments are given or the third is empty. For
            // example, =LantarioStepUniform(0,10) reaches the native call with step 1.0. The Count
            // check also keeps parameters[2] from being read out of range.
            double step = 1.0;
            if (parameters.Count > 2 && !Utils.param_is_missing(parameters[2]) && !Utils.coerce_to_double(parameters[2], ref step))
                return "Error: step is not valid";

            // -1.0 is what the native call receives when U is omitted or empty. A supplied U
            // replaces it.
            double U = -1.0;

            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // Extended arguments are parsed only when something follows U, that is, with five
                // or more arguments. Otherwise cDistrExtendedParams stays null and the plain
                // native calls are used.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    cDistrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failed bounds check returns the error text from CDistrExtendedParams
                    // before any native call is made.
                    if (!cDistrExtendedParams.ReflectDistribBounds())
                    {
                        return cDistrExtendedParams.Error;
                    }
                    // When both checks hold, the value from GetStaticValue is returned as is and
                    // neither native routine runs.
                    if (cDistrExtendedParams.IsAllowedFixedTwister() && cDistrExtendedParams.IsStaticValue())
                        return cDistrExtendedParams.GetStaticValue();
                }

            }

            int numRows = 1;
            int numCols = 1;
            // Takes the shape of the calling range from the evaluation context. numRows and
            // numCols drive the copy loop below, and output_cells_count sets how many values the
            // native code produces.
            int output_cells_count = Utils.GetOutputCellsCount (out numRows, out numCols, ref context);

            byte success = 0;

            if (output_cells_count == 1)
            {
                double ret_val = 0;
                if (cDistrExtendedParams == null)
                    success = LantarioStepUniform_Core(out ret_val, min, max, step, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    // The shift array is passed only when UseShiftValue is set. idTwister is -1 on
                    // both paths.
                    success = LantarioStepUniform_Core(out ret_val, min, max, step, ref U,
                                           cDistrExtendedParams.pBoundsMode,
                                           cDistrExtendedParams.pMin,
                                           cDistrExtendedParams.pMax,
                                           cDistrExtendedParams.UseShiftValue ? cDistrExtendedParams.pShift : null,
                                           -1,
                                           error_buffer);
                    cDistrExtendedParams = null;
                }
                // Maps the native result: 0 returns the buffered error text. double.MaxValue and
                // double.MinValue become the positive and negative infinity markers, and any value
                // is_infinity reports becomes INFINITE_ALL. Everything else is returned as a
                // number.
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
                double[] array = new double[output_cells_count];

                if (cDistrExtendedParams == null)
                    success = LantarioStepUniformArray_Core(array, output_cells_count, min, max, step, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    success = LantarioStepUniformArray_Core(array, output_cells_count, min, max, step, ref U,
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
                    // Copies row by row from the flat buffer. With 2 rows and 3 columns,
                    // array[0..2] fill row 0 and array[3..5] fill row 1, and each value passes
                    // through return_distrib_value.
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
        /// Declares eight arguments: min and max are required, followed by optional step, U and
        /// four further slots read by CDistrExtendedParams. Every slot sets ConvertEmptyValueToZero
        /// to false, so an empty argument is not turned into 0 before Evaluate inspects it.
        /// </summary>
        public LantarioStepUniform()
        {
            ParameterInfo[] parameterInfoArray = new ParameterInfo[8];
            ParameterInfo parameter1 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            };

            parameterInfoArray.SetValue(parameter1, 0);

            ParameterInfo parameter2 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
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

            ParameterInfo parameter7 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };

            parameterInfoArray.SetValue(parameter7, 6);

            ParameterInfo parameter8 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };

            parameterInfoArray.SetValue(parameter8, 7);

            this.functionParameters = parameterInfoArray;
        }
    }
}
