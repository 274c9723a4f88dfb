/*
 * Bridges the LantarioLogGamma spreadsheet function, with parameters alpha, beta and lambda, to
 * native routines in ModelRisk_CoreForLIB.dll through DevExpress's ICustomFunction. Evaluate
 * validates the three required arguments and reads an optional U. It gives any further arguments
 * to CDistrExtendedParams, which may return an error or a static value early. It then sizes the
 * output from the calling range and calls either the one-value or the array native routine. A zero
 * status from either routine is turned into text taken from a class-wide error buffer.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Holds only descriptors and the name, while the native error buffer is shared statically.
    /// </summary>
    public class LantarioLogGamma : ICustomFunction
    {
        /// <summary>
        /// Returns one value through rc. A zero result is the failure signal that Evaluate checks,
        /// with details in error_bufer. U is passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioLogGamma_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogGamma_Core(out double rc,
                                  double alpha,
                                  double beta,
                                  double lambda,
                                  ref double U,
                                  int[] pBoundsMode = null,
                                  double[] pMin = null,
                                  double[] pMax = null,
                                  double[] pShiftValue = null,
                                  int idTwister = -1,
                                  byte[] error_bufer = null);


        /// <summary>
        /// Writes rc_len results into rc, which the caller allocates to match.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioLogGammaArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogGammaArray_Core(double[] rc,
                                  int rc_len,
                                  double alpha,
                                  double beta,
                                  double lambda,
                                  ref double U,
                                  int[] pBoundsMode = null,
                                  double[] pMin = null,
                                  double[] pMax = null,
                                  double[] pShiftValue = null,
                                  int idTwister = -1,
                                  byte[] error_bufer = null);

        /// <summary>
        /// A single buffer shared across instances and calls. It is read only immediately after a
        /// call returns zero.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// alpha, beta and lambda are required. This count is also the position of U and the
        /// starting offset passed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        private readonly ParameterInfo[] functionParameters;

        private string functionName = "LantarioLogGamma";

        public LantarioLogGamma()
        {
            // Eight slots: alpha, beta and lambda are mandatory, followed by U and four optional
            // arguments for CDistrExtendedParams. Empty cells are not converted to zero, so they
            // reach the checks in Evaluate as empty.
            functionParameters =
                new ParameterInfo[]
                {
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
        /// Volatile, so the function is re-evaluated on each recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(System.Collections.Generic.IList<ParameterValue> parameters,
                                          EvaluationContext context)
        {
            // Null means no extended arguments. Both native calls then get null bounds, min, max
            // and shift arrays.
            CDistrExtendedParams extractor = null;

            double _alpha = 0, _beta = 0, _lambda = 0;

            // Each of the three parameters must coerce to a double, otherwise an error string
            // naming it is returned.
            if (!Utils.coerce_to_double(parameters[0], ref _alpha))
                return "Error: alpha is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref _beta))
                return "Error: beta is not valid";
            if (!Utils.coerce_to_double(parameters[2], ref _lambda))
                return "Error: lambda is not valid";

            // If U is not supplied, -1 is what the native routine receives.
            double _U = -1;

            // Skipped when only alpha, beta and lambda are given. Four arguments read U only, and
            // five or more also build the extractor.
            if (!(parameters.Count < (LantarioLogGamma.BaseParametersCount + 1)))
            {
                // Inside this block the decision rests on Utils.param_is_missing for the fourth
                // argument, so U can be left blank while later arguments are still used.
                if (parameters.Count < (LantarioLogGamma.BaseParametersCount + 1)
                     || !Utils.param_is_missing(parameters[LantarioLogGamma.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioLogGamma.BaseParametersCount], ref _U))
                        return "Error: U is not valid";
                }

                // The extractor is needed only when there is at least one argument beyond U.
                if (parameters.Count > (LantarioLogGamma.BaseParametersCount + 1))
                {
                    // The extractor reads the caller's list starting after the three base
                    // arguments.
                    extractor = new CDistrExtendedParams(parameters, LantarioLogGamma.BaseParametersCount, false);
                    if (!extractor.ReflectDistribBounds())
                        return extractor.Error;
                    // A static value ends evaluation before the output range is measured or native
                    // code runs.
                    if (extractor.IsAllowedFixedTwister())
                        if (extractor.IsStaticValue())
                            return extractor.GetStaticValue();
                }
            }

            int nrows = 1, ncols = 1;

            // nrows and ncols give the shape of the calling range, and numel is the number of
            // cells to fill.
            int numel = Utils.GetOutputCellsCount(out nrows, out ncols, ref context);

            byte rc = 0;

            // One cell uses the scalar routine and its infinity mapping. Anything larger takes the
            // array path.
            if (numel == 1)
            {
                double result = 0;

                if (extractor == null)
                {
                    rc = LantarioLogGamma_Core(out result, _alpha, _beta, _lambda, ref _U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is included only when UseShiftValue holds, otherwise null.
                    rc = LantarioLogGamma_Core(out result, _alpha, _beta, _lambda, ref _U,
                                    extractor.pBoundsMode,
                                    extractor.pMin,
                                    extractor.pMax,
                                    extractor.UseShiftValue ? extractor.pShift : null,
                                    -1, error_buffer);
                    extractor = null;
                }

                // On failure, the message written into the shared buffer by this call is returned.
                if (rc == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Exact Double.MaxValue becomes INFINITE_POSITIVE and exact Double.MinValue
                // becomes INFINITE_NEGATIVE. These tests run before the general infinity check.
                if (result == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;

                if (result == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;

                // Other infinite values map to INFINITE_ALL, and finite values are returned
                // unchanged.
                if (Utils.is_infinity(result))
                    return Utils.INFINITE_ALL;

                return result;
            }
            else
            {
                // Allocated to numel elements, which matches the rc_len passed to the native
                // routine.
                double[] _result = new double[numel];

                if (extractor == null)
                {
                    rc = LantarioLogGammaArray_Core(_result, numel, _alpha, _beta, _lambda, ref _U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioLogGammaArray_Core(_result, numel, _alpha, _beta, _lambda, ref _U,
                        extractor.pBoundsMode,
                        extractor.pMin,
                        extractor.pMax,
                        extractor.UseShiftValue ? extractor.pShift : null,
                        -1, error_buffer);
                    extractor = null;
                }

                if (rc == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Cells are filled row by row from a flat array. For a 2x2 range, _result[2] lands
                // at row 1, column 0.
                DevExpress.Spreadsheet.CellValue[,] output_cellvalue = new DevExpress.Spreadsheet.CellValue[nrows, ncols];

                int index = 0;

                // The loops consume nrows * ncols results, so numel must not be smaller than that
                // product.
                for (int ir = 0; ir < nrows; ir++)
                {
                    for (int ic = 0; ic < ncols; ic++)
                        output_cellvalue[ir, ic] = Utils.return_distrib_value(_result[index++]);
                }

                return output_cellvalue;
            }
        }

        /// <summary>
        /// The name is identical for all cultures.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
