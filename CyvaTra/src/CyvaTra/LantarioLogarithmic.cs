/*
 * Makes LantarioLogarithmic, which has a single parameter theta, available as a DevExpress custom
 * spreadsheet function backed by native code in ModelRisk_CoreForLIB.dll. Evaluate checks theta,
 * optionally reads U from the second argument, and passes any later arguments to
 * CDistrExtendedParams, which may return an error or a static value at once. It then finds how
 * many cells the formula spans and calls the scalar or the array native entry point. A zero status
 * from native code is reported using a static error buffer that all calls of this class share.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /*** LantarioLogarithmic ***/

    public class LantarioLogarithmic : ICustomFunction
    {
        /// <summary>
        /// Scalar entry point with one distribution parameter, theta. Evaluate reads a zero return
        /// as failure, with the reason in error_bufer. U is passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioLogarithmic_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogarithmic_Core(out double rc,
                                  double theta,
                                  ref double U,
                                  int[] pBoundsMode = null,
                                  double[] pMin = null,
                                  double[] pMax = null,
                                  double[] pShiftValue = null,
                                  int idTwister = -1,
                                  byte[] error_bufer = null);


        /// <summary>
        /// Array form: it fills rc_len entries of rc in one call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioLogarithmicArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogarithmicArray_Core(double[] rc,
                                  int rc_len,
                                  double theta,
                                  ref double U,
                                  int[] pBoundsMode = null,
                                  double[] pMin = null,
                                  double[] pMax = null,
                                  double[] pShiftValue = null,
                                  int idTwister = -1,
                                  byte[] error_bufer = null);

        /// <summary>
        /// Class-wide buffer shared by all instances and evaluations, and read only right after a
        /// failing native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Only theta is required. So U sits at index 1 and CDistrExtendedParams starts from offset
        /// 1.
        /// </summary>
        public static int BaseParametersCount = 1;

        private readonly ParameterInfo[] functionParameters;

        private string functionName = "LantarioLogarithmic";

        public LantarioLogarithmic()
        {
            // Six slots: theta is required, then U and four optional arguments for
            // CDistrExtendedParams. ConvertEmptyValueToZero is off, so a blank cell is not
            // silently taken as 0.
            functionParameters =
                new ParameterInfo[]
                {
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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
            get { return ParameterType.Scalar; }
        }

        /// <summary>
        /// Volatile, so each recalculation re-runs Evaluate.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(System.Collections.Generic.IList<ParameterValue> parameters,
                                          EvaluationContext context)
        {
            // Null unless three or more arguments are supplied. Without it, the native calls
            // receive null for every optional array.
            CDistrExtendedParams extractor = null;

            double _theta = 0;

            // An uncoercible theta returns an error string and nothing else runs.
            if (!Utils.coerce_to_double(parameters[0], ref _theta))
                return "Error: theta is not valid";

            // -1 is sent to native code when the U argument is absent or missing.
            double _U = -1;

            // With just theta nothing here runs. With two arguments U may be parsed. From three
            // arguments on, the extractor is also created.
            if (!(parameters.Count < (LantarioLogarithmic.BaseParametersCount + 1)))
            {
                // What decides this test is whether Utils.param_is_missing flags the second
                // argument. An empty U still lets the trailing arguments be processed.
                if (parameters.Count < (LantarioLogarithmic.BaseParametersCount + 1)
                     || !Utils.param_is_missing(parameters[LantarioLogarithmic.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioLogarithmic.BaseParametersCount], ref _U))
                        return "Error: U is not valid";
                }

                // Built only when there is something after U for it to read.
                if (parameters.Count > (LantarioLogarithmic.BaseParametersCount + 1))
                {
                    extractor = new CDistrExtendedParams(parameters, LantarioLogarithmic.BaseParametersCount, false);
                    // A failed bounds step returns the extractor's Error as the cell value.
                    if (!extractor.ReflectDistribBounds())
                        return extractor.Error;
                    // With a fixed twister allowed and a static value present, that value is
                    // returned and no native call is made.
                    if (extractor.IsAllowedFixedTwister())
                        if (extractor.IsStaticValue())
                            return extractor.GetStaticValue();
                }
            }

            int nrows = 1, ncols = 1;

            // The calling range's row and column counts decide how many results are needed.
            int numel = Utils.GetOutputCellsCount(out nrows, out ncols, ref context);

            byte rc = 0;

            // A single cell uses the scalar call. Ranges with more cells use one array call.
            if (numel == 1)
            {
                double result = 0;

                if (extractor == null)
                {
                    rc = LantarioLogarithmic_Core(out result, _theta, ref _U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is included only when UseShiftValue is true, otherwise null takes its
                    // place.
                    rc = LantarioLogarithmic_Core(out result, _theta, ref _U,
                                    extractor.pBoundsMode,
                                    extractor.pMin,
                                    extractor.pMax,
                                    extractor.UseShiftValue ? extractor.pShift : null,
                                    -1, error_buffer);
                    extractor = null;
                }

                // Zero means failure, and the message is what this call wrote into the shared
                // buffer.
                if (rc == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Double.MaxValue and Double.MinValue are compared exactly and shown as the signed
                // infinity markers from Utils.
                if (result == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;

                if (result == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;

                // Any other infinite result becomes INFINITE_ALL, and a finite one is returned as
                // a number.
                if (Utils.is_infinity(result))
                    return Utils.INFINITE_ALL;

                return result;
            }
            else
            {
                // Holds exactly numel values, matching the length passed to the array routine.
                double[] _result = new double[numel];

                if (extractor == null)
                {
                    rc = LantarioLogarithmicArray_Core(_result, numel, _theta, ref _U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioLogarithmicArray_Core(_result, numel, _theta, ref _U,
                        extractor.pBoundsMode,
                        extractor.pMin,
                        extractor.pMax,
                        extractor.UseShiftValue ? extractor.pShift : null,
                        -1, error_buffer);
                    extractor = null;
                }

                if (rc == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Filled in row-major order. In a 1x4 range, _result[3] lands in column 3 of the
                // single row.
                DevExpress.Spreadsheet.CellValue[,] output_cellvalue = new DevExpress.Spreadsheet.CellValue[nrows, ncols];

                int index = 0;

                // index advances once per cell across nrows * ncols cells. Each value is passed
                // through Utils.return_distrib_value, so numel must be at least that product.
                for (int ir = 0; ir < nrows; ir++)
                {
                    for (int ic = 0; ic < ncols; ic++)
                        output_cellvalue[ir, ic] = Utils.return_distrib_value(_result[index++]);
                }

                return output_cellvalue;
            }
        }

        /// <summary>
        /// Returns one fixed name regardless of culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
