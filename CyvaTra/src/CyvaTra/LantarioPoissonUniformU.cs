/*
 * Exposes a spreadsheet function that samples from a native core library using a Min and Max pair
 * as its distribution inputs. Evaluate coerces the two bounds, reads an optional U, and builds
 * CDistrExtendedParams when arguments follow U. It then asks the context how many cells to fill.
 * One cell uses the single-value entry point with sentinel-to-infinity mapping; more cells use the
 * array entry point and a two-dimensional CellValue result. Core failures are reported through a
 * static error buffer shared across instances.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using CyvaTra;

namespace CyvaTra
{
    /// <summary>
    /// Worksheet function LantarioPoissonUniformU: sample driven by a Min and Max pair, with the
    /// shared U and extended-setting handling.
    /// </summary>
    public class LantarioPoissonUniformU : ICustomFunction
    {
        /// <summary>
        /// Built by the constructor; its order defines the argument positions Evaluate relies on.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native single-sample call taking the Min and Max bounds: returns 0 on failure, with the
        /// message in error_bufer, and otherwise writes rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonUniform_Core(
            out double rc,
            double Min,
            double Max,
            ref double U,

            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,

            int idTwister = -1,
            byte[] error_bufer = null
            );

        /// <summary>
        /// Native multi-sample call that fills rc_len entries of the caller's rc array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonUniformArray_Core(
            double[] rc,
            int rc_len,
            double Min,
            double Max,
            ref double U,

            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,

            int idTwister = -1,
            byte[] error_bufer = null
            );

        private string functionName = "LantarioPoissonUniformU";
        /// <summary>
        /// One buffer for every instance of this class, passed to each core call and decoded only
        /// after a zero return.
        /// </summary>
        private static  byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Two base arguments, so U is at index 2 and the extended settings start at index 3.
        /// </summary>
        public static int BaseParametersCount = 2;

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

        public LantarioPoissonUniformU()
        {
            // Seven descriptors. The first Min and Max are the distribution inputs; the later Min
            // and Max at indices 4 and 5 belong to the extended settings and are read by
            // CDistrExtendedParams, not here.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // Min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // Max

                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // U

                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // BoundsMode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Max
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  // ShiftValue

            };
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Parses Min and Max, resolves U and the settings, then calls the single or array core
        /// based on the size of the calling range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtendedParams = null;

            double minimum = 0;
            // The bounds are read in order, and the first one that cannot be coerced returns its
            // own error text.
            if (!Utils.coerce_to_double(parameters[0], ref minimum))
                return "Error: Min is not valid";

            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[1], ref maximum))
                return "Error:  Max is not valid";

            // U stays -1 if no usable U argument is given, and is passed to the core as is.
            double U = (double)-1;
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Settings are built only when arguments follow U. For example, 3 arguments build
                // none, while 4 or more build them from index 3.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    pExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds cannot be resolved, the settings object's error text is the
                    // result.
                    if (!pExtendedParams.ReflectDistribBounds())
                        return pExtendedParams.Error;

                    // A static value, when the fixed generator allows it, is returned directly and
                    // no core call is made.
                    if (pExtendedParams.IsAllowedFixedTwister())
                        if (pExtendedParams.IsStaticValue())
                            return pExtendedParams.GetStaticValue();
                }
            }

            int dim1 = 1, dim2 = 1;
            // A result of 1 selects the scalar path; anything larger selects the array path with
            // dim1 × dim2 cells.
            int outputCellsCount = Utils.GetOutputCellsCount(out dim1, out dim2, ref context);
            byte retval = 0;

            // get array of results
            if (outputCellsCount == 1)
            {
                double rc = 0;
                if (pExtendedParams == null)
                {
                    // No settings: the four arrays are null and idTwister is -1.
                    retval = LantarioPoissonUniform_Core(
                          out rc,
                          minimum,
                          maximum,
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
                    // Settings arrays are passed through, and the shift array only when
                    // UseShiftValue is set.
                    retval = LantarioPoissonUniform_Core(
                          out rc,
                          minimum,
                          maximum,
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


                // Zero from the core means failure, and the message sits in error_buffer.
                if (retval == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The extreme double values are sentinels: MaxValue maps to positive infinity
                    // and MinValue to negative infinity. Any other infinite value becomes
                    // INFINITE_ALL, and finite values are returned as numbers.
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
                // The output array length equals the cell count given to the core as rc_len.
                double[] pOutput = new double[outputCellsCount];

                if (pExtendedParams == null)
                {
                    retval = LantarioPoissonUniformArray_Core(
                          pOutput,          // rc[]
                          outputCellsCount, // rc_len
                          minimum,
                          maximum,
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
                    retval = LantarioPoissonUniformArray_Core(
                          pOutput,          // rc[]
                          outputCellsCount, // rc_len
                          minimum,
                          maximum,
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

                // One error string replaces the whole range if the array call fails.
                if (retval == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // write the results in cells
                    DevExpress.Spreadsheet.CellValue[,] result = new DevExpress.Spreadsheet.CellValue[dim1, dim2];
                    int i = 0;
                    // The flat output is copied with d2 innermost. With dim1 = 1 and dim2 = 4,
                    // pOutput[0..3] land in result[0,0..3].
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
        /// Returns the fixed name for any culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
