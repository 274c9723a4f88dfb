/*
 * Exposes a spreadsheet function that takes three required numeric arguments and up to five
 * optional ones, and returns values computed by a native library, either one number or a block
 * filling the calling range. Evaluate converts the arguments and may build a CDistrExtendedParams
 * from the trailing ones. It then asks Utils how many cells the formula occupies and calls the
 * scalar or the array native entry point. Native failures are reported through a static byte
 * buffer shared by all instances. Because the function is volatile, it is evaluated again on each
 * recalculation.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioGEV : ICustomFunction
    {
        #region DLL Import
        /// <summary>
        /// Scalar native entry: Evaluate treats a return of 0 as failure and otherwise reads the
        /// value from rc; the optional arrays carry bounds and shift settings.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGEV_Core(out double rc, double a, double b, double c, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Array form: fills rc with rc_len values in a single call, taking the same parameter,
        /// bounds and error arguments.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGEVArray_Core(double[] rc, int rc_len, double a, double b, double c, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// Static, so every instance and call writes native error text into this same buffer; it is
        /// read only after a call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Count of required arguments, also used as the index of the optional U argument (3, the
        /// fourth) and as the offset passed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;
        #region IFunction Members

        private string functionName = "LantarioGEV";
        private readonly ParameterInfo[] functionParameters;

        public LantarioGEV()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None)
                {
                    // Set on all eight arguments, three required and five optional, so an empty
                    // cell is not passed in as zero.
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
            // The first required argument that does not coerce to a double ends evaluation with a
            // message naming it.
            if (!Utils.coerce_to_double(parameters[0], ref a))
                return "Error: a is not valid";

            double b = 0;
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: b is not valid";

            double c = 0;
            if (!Utils.coerce_to_double(parameters[2], ref c))
                return "Error: c is not valid";


            // -1 is what the native library receives when no U argument is given or it is left
            // missing.
            double U = -1;
            CDistrExtendedParams extParams = null;
            // Four arguments read only U; CDistrExtendedParams is built only from five or more,
            // since a Count of 4 passes 4 >= 4 but fails 4 > 4.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;

                    // If both checks pass, the value comes from extParams and the native library
                    // is not called at all.
                    if (extParams.IsAllowedFixedTwister())
                        if (extParams.IsStaticValue())
                            return extParams.GetStaticValue();
                }
            }

            int rows, cols;
            // rows and cols give the size of the range the formula fills; a count of 1 takes the
            // scalar path.
            int res_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte rc = 0;
            if (res_count == 1)
            {
                double res;

                if (extParams == null)
                {
                    rc = LantarioGEV_Core(out res, a, b, c, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift values are sent only when UseShiftValue is set, and every native call
                    // here passes -1 as idTwister.
                    rc = LantarioGEV_Core(out res, a, b, c, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }

                // Failure is tested before res is read; then the double.MaxValue and
                // double.MinValue sentinels map to the positive and negative infinity markers, and
                // any other infinity maps to INFINITE_ALL.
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
                double[] output_buffer = new double[res_count];
                if (extParams == null)
                {
                    rc = LantarioGEVArray_Core(output_buffer, res_count, a, b, c, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioGEVArray_Core(output_buffer, res_count, a, b, c, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }

                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Fills row by row from the flat buffer: with 2 rows and 3 cols, indices 0-2 go to
                // row 0 and 3-5 to row 1, each through Utils.return_distrib_value.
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
