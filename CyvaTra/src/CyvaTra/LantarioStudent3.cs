/*
 * Provides a volatile spreadsheet function taking mu, sigma and nu, then an optional U and
 * optional bound and shift arguments. Values are computed by a native core routine. Evaluate
 * checks the three required numbers in order and reads U. When more arguments follow, it parses
 * them into CDistrExtendedParams, which may return an error or a fixed value directly. It then
 * sizes the output from the calling range and calls either the single-value or the array native
 * entry point. Failures return text that ReturnErrorStr reads from the class-wide error_buffer.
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
    public class LantarioStudent3 : ICustomFunction
    {
        /// <summary>
        /// Static buffer shared by every instance and both native calls. The native code writes
        /// error text into it, and it is read back only when a call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// U sits at index 3, after mu, sigma and nu, so extended arguments start at index 4.
        /// CDistrExtendedParams also takes this value as its offset.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Scalar entry point: the result is written to rc, U goes by reference, and a return of 0
        /// means failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStudent3_Core(out double rc, double mu, double sigma, double nu, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: produces rc_len values into rc in one call, with the same argument
        /// order as the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStudent3Array_Core(double[] rc, int rc_len, double mu, double sigma, double nu, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        private ParameterInfo[] functionParameters;
        private string functionName = "LantarioStudent3";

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

        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Validation runs mu, sigma, nu, then U, and returns at the first failure. Past that
        /// point, every exit is either a fixed value, an error text, or native results.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
                                       EvaluationContext context)
        {
            CDistrExtendedParams cDistrExtendedParams = null;
            double mu = 0;
            // Conversion is all this code checks for the three required values. Any further range
            // checks on sigma or nu are left to the native routine, which reports them through the
            // error buffer.
            if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: mu is not valid";
            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[1], ref sigma))
                return "Error: sigma is not valid";
            double nu = 0;
            if (!Utils.coerce_to_double(parameters[2], ref nu))
                return "Error: nu is not valid";

            // -1.0 is passed to the native call whenever U is omitted or empty.
            double U = -1.0;

            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // Five or more arguments, e.g. (mu, sigma, nu, U, x), make CDistrExtendedParams
                // parse from index 4.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    cDistrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!cDistrExtendedParams.ReflectDistribBounds())
                    {
                        return cDistrExtendedParams.Error;
                    }
                    // A fixed value returned here skips output sizing and both native calls, so a
                    // multi-cell range receives whatever GetStaticValue yields.
                    if (cDistrExtendedParams.IsAllowedFixedTwister() && cDistrExtendedParams.IsStaticValue())
                        return cDistrExtendedParams.GetStaticValue();
                }

            }

            int numRows = 1;
            int numCols = 1;
            // Asks the evaluation context how many cells the formula covers and in what shape;
            // numRows times numCols are walked below.
            int output_cells_count = Utils.GetOutputCellsCount (out numRows, out numCols, ref context);

            byte success = 0;

            // Only an exact count of 1 takes the scalar branch; every other count goes to the
            // array branch.
            if (output_cells_count == 1)
            {
                double ret_val = 0;

                if (cDistrExtendedParams == null)
                    success = LantarioStudent3_Core(out ret_val, mu, sigma, nu, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    // Bounds modes, minimums and maximums come from CDistrExtendedParams. The
                    // shift array goes only when UseShiftValue is set, and idTwister is fixed at
                    // -1.
                    success = LantarioStudent3_Core(out ret_val, mu, sigma, nu, ref U,
                                           cDistrExtendedParams.pBoundsMode,
                                           cDistrExtendedParams.pMin,
                                           cDistrExtendedParams.pMax,
                                           cDistrExtendedParams.UseShiftValue ? cDistrExtendedParams.pShift : null,
                                           -1,
                                           error_buffer);
                    cDistrExtendedParams = null;
                }
                // A 0 result returns the buffered error text. double.MaxValue and double.MinValue
                // map to the positive and negative infinity markers, and other infinite values map
                // to INFINITE_ALL.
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
                // Flat results buffer holding one value per output cell, filled by a single native
                // call.
                double[] array = new double[output_cells_count];

                if (cDistrExtendedParams == null)
                    success = LantarioStudent3Array_Core(array, output_cells_count, mu, sigma, nu, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    success = LantarioStudent3Array_Core(array, output_cells_count, mu, sigma, nu, ref U,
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
                    // Filled a row at a time: for a 3x1 column, array[0], array[1] and array[2] go
                    // to rows 0, 1 and 2, each passed through return_distrib_value.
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
        /// Eight argument slots: mu, sigma and nu are required, followed by optional U and four
        /// slots for CDistrExtendedParams. ConvertEmptyValueToZero is false on each, so an empty
        /// argument reaches Evaluate without being turned into 0.
        /// </summary>
        public LantarioStudent3()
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

            ParameterInfo parameter3 = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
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
