/*
 * Exposes a spreadsheet function that draws Poisson-style samples for a single lambda input from a
 * native core library. Evaluate coerces lambda, reads an optional U, and builds
 * CDistrExtendedParams when further arguments follow. It then sizes the output from the calling
 * range and calls either the single-value or the array entry point. Single results have their
 * sentinel values mapped to infinity markers. Array results are laid into a CellValue block, and
 * failures come back as text from a static buffer shared by all instances.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;


namespace CyvaTra
{
    /// <summary>
    /// Worksheet function LantarioPoissonU: Poisson sample from lambda, with the same U and
    /// extended settings layout as the other functions.
    /// </summary>
    public class LantarioPoissonU : ICustomFunction
    {
        /// <summary>
        /// Filled by the constructor; the entry order fixes which argument index Evaluate treats as
        /// lambda, U and each setting.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native single-sample call: returns 0 on failure and writes the sample to rc on success;
        /// error text goes to error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoisson_Core(
            out double rc,
            double lambda,
            ref double U,

            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,

            int idTwister = -1,
            byte[] error_bufer = null
            );

        /// <summary>
        /// Native multi-sample call: writes rc_len values into a caller-allocated rc array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonArray_Core(
            double[] rc,
            int rc_len,
            double lambda,
            ref double U,

            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,

            int idTwister = -1,
            byte[] error_bufer = null
            );

        private string functionName = "LantarioPoissonU";
        /// <summary>
        /// Static, so one buffer serves every instance of this class; it is read through
        /// Utils.ReturnErrorStr only after a zero return.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// With one base argument, U is at index 1 and the extended settings begin at index 2.
        /// </summary>
        public static int BaseParametersCount = 1;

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
            get { return ParameterType.Value; }
        }

        public LantarioPoissonU()
        {
            // Six descriptors: lambda, U, and the four optional settings; empty arguments are not
            // converted to zero.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // lambda

                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // U

                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // BoundsMode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Max
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }   // ShiftValue

            };
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Converts lambda, resolves U and the optional settings, then picks the single or array
        /// core call from the size of the calling range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtendedParams = null;

            double lambda = 0;
            // A lambda that cannot be read as a number stops evaluation with a text error.
            if (!Utils.coerce_to_double(parameters[0], ref lambda))
                return "Error: lambda is not valid";

            // -1 is the value U keeps when the argument is absent or missing.
            double U = (double)-1;
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Settings objects exist only if at least one argument follows U: 2 arguments give
                // none, while 3 or more build them starting at index 2.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    pExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pExtendedParams.ReflectDistribBounds())
                        return pExtendedParams.Error;

                    // A static value from the settings short-circuits the core call entirely.
                    if (pExtendedParams.IsAllowedFixedTwister())
                        if (pExtendedParams.IsStaticValue())
                            return pExtendedParams.GetStaticValue();
                }
            }

            int dim1 = 1, dim2 = 1;
            // Both dimensions come from the evaluation context, and the count is the number of
            // cells the formula must fill.
            int outputCellsCount = Utils.GetOutputCellsCount(out dim1, out dim2, ref context);
            byte retval = 0;

            // get array of results
            if (outputCellsCount == 1)
            {
                double rc = 0;
                if (pExtendedParams == null)
                {
                    // Plain call with no setting arrays and idTwister -1.
                    retval = LantarioPoisson_Core(
                          out rc,
                          lambda,
                          ref U,

                          null,
                          null,
                          null,
                          null,
                          -1,

                          error_buffer
                          );
                }
                else
                {
                    // Bounds and limits come from the settings object, and the shift array is
                    // included only when UseShiftValue is true.
                    retval = LantarioPoisson_Core(
                          out rc,
                          lambda,
                          ref U,

                          pExtendedParams.pBoundsMode,
                          pExtendedParams.pMin,
                          pExtendedParams.pMax,
                          pExtendedParams.UseShiftValue ? pExtendedParams.pShift : null,
                          -1,

                          error_buffer
                          );

                    pExtendedParams = null;
                }

                // A zero return is the failure signal; the result is then the decoded buffer text.
                if (retval == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // double.MaxValue and double.MinValue stand for positive and negative
                    // infinity. Other infinities map to INFINITE_ALL, and finite values pass
                    // through.
                    if (rc == double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (rc == double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(rc))
                        return Utils.INFINITE_ALL;
                    else
                        return rc;
                }
            }
            else
            {
                // Sized to the exact cell count so the core can fill every slot.
                double[] pOutput = new double[outputCellsCount];

                if (pExtendedParams == null)
                {
                    retval = LantarioPoissonArray_Core(
                          pOutput,          // rc[]
                          outputCellsCount, // rc_len
                          lambda,
                          ref U,

                          null,             // pBoundsMode[]
                          null,             // pMin[]
                          null,             // pMax[]
                          null,             // pShiftValue[]
                          -1,               // idTwister,
                          error_buffer
                          );
                }
                else
                {
                    retval = LantarioPoissonArray_Core(
                          pOutput,          // rc[]
                          outputCellsCount, // rc_len
                          lambda,
                          ref U,

                          pExtendedParams.pBoundsMode,
                          pExtendedParams.pMin,
                          pExtendedParams.pMax,
                          pExtendedParams.UseShiftValue ? pExtendedParams.pShift : null,
                          -1,

                          error_buffer
                          );

                    pExtendedParams = null;
                }

                // A failed array call yields a single error string for the whole range.
                if (retval == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // write the results in cells
                    DevExpress.Spreadsheet.CellValue[,] result = new DevExpress.Spreadsheet.CellValue[dim1, dim2];
                    int i = 0;
                    // Results are copied in order with the inner index moving fastest. A 3×1 range
                    // takes pOutput[0], [1] and [2] into result[0,0], [1,0] and [2,0].
                    for (int d1 = 0; d1 < dim1; d1++)
                    {
                        for (int d2 = 0; d2 < dim2; d2++)
                            result[d1, d2] = Utils.return_distrib_value(pOutput[i++]);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// The culture is ignored.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
