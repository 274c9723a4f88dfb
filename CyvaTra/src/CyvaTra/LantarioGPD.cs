/*
 * Implements a spreadsheet function with three required numbers a, b and c and five optional
 * inputs, whose results come from a native library. Evaluate converts the inputs and reads an
 * optional U. With enough arguments, it lets CDistrExtendedParams validate bounds or return a
 * fixed value. The size of the calling range then selects a scalar or an array native call. On
 * failure, the message is taken from a static buffer that all instances share, and as a volatile
 * function it is recomputed on every recalculation.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioGPD : ICustomFunction
    {
        #region DLL Import
        /// <summary>
        /// Scalar native call; Evaluate reads rc only when the returned byte is nonzero.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGPD_Core(out double rc, double a, double b, double c, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Array native call: writes rc_len results into rc in one pass, with the same bounds,
        /// shift and error arguments as the scalar call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGPDArray_Core(double[] rc, int rc_len, double a, double b, double c, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// Static, so shared by all instances; native calls write error text here and
        /// Utils.ReturnErrorStr reads it after a 0 result.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Number of required arguments; it also gives index 3 for the optional U argument and the
        /// starting offset for CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;
        #region IFunction Members

        private string functionName = "LantarioGPD";
        private readonly ParameterInfo[] functionParameters;

        public LantarioGPD()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
                {
                    // Every argument uses this setting, so an empty cell is not coerced to zero.
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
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
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double a = 0;
            // a, b and c must each coerce to a double; the first failure returns an error string
            // naming that argument.
            if (!Utils.coerce_to_double(parameters[0], ref a))
                return "Error: a is not valid";

            double b = 0;
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: b is not valid";

            double c = 0;
            if (!Utils.coerce_to_double(parameters[2], ref c))
                return "Error: c is not valid";


            // Left at -1 when U is absent or missing, and passed to the native library in that
            // form.
            double U = -1;
            CDistrExtendedParams extParams = null;
            // With exactly four arguments only U is read; five or more are needed before
            // CDistrExtendedParams is built, since 4 > 4 is false.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // If ReflectDistribBounds fails, the error text from extParams is returned and
                    // no native call follows.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;

                    // Both checks must pass for the fixed value to be returned in place of a
                    // native call.
                    if (extParams.IsAllowedFixedTwister())
                        if (extParams.IsStaticValue())
                            return extParams.GetStaticValue();
                }
            }

            int rows, cols;
            // rows and cols describe the calling range; a count of 1 selects the single-value
            // path.
            int res_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte rc = 0;
            if (res_count == 1)
            {
                double res;

                if (extParams == null)
                {
                    rc = LantarioGPD_Core(out res, a, b, c, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; idTwister is -1 in
                    // each native call.
                    rc = LantarioGPD_Core(out res, a, b, c, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }

                // Checked in this order: native failure, then the double.MaxValue and
                // double.MinValue sentinels for the positive and negative infinity markers, then
                // any remaining infinity as INFINITE_ALL.
                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (res == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (res == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(res))
                    return Utils.INFINITE_ALL;
                else
                    return res;                              
            }
            else
            {
                // Holds res_count values; the same count is passed as rc_len so the native side
                // fills exactly that many.
                double[] output_buffer = new double[res_count];
                if (extParams == null)
                {
                    rc = LantarioGPDArray_Core(output_buffer, res_count, a, b, c, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioGPDArray_Core(output_buffer, res_count, a, b, c, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }

                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Copies the buffer into the block row by row: with 2 rows and 2 cols, index 0-1
                // fill row 0 and 2-3 row 1, each through Utils.return_distrib_value.
                CellValue[,] res = new CellValue[rows, cols];
                int idx = 0;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                        res[i, j] = Utils.return_distrib_value(output_buffer[idx++]);
                }

                return res;                               
            }                   

         
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
