/*
 * Exposes a spreadsheet function that draws three-point PERT samples (minimum, mode, maximum) from
 * a native core library. Evaluate reads the three inputs, an optional U, and, when more arguments
 * follow U, a CDistrExtendedParams built from them. The size of the calling range then chooses
 * between the single-value entry point and one array call. Array results are reshaped into a
 * CellValue block, and single results have sentinel values mapped to infinity markers. Errors from
 * the core are read from a static buffer that all instances share.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Worksheet function LantarioPERTU: three-point PERT sample from minimum, mode and maximum
    /// with an optional U and extended settings; fills a whole range when called as an array
    /// formula.
    /// </summary>
    public class LantarioPERTU : ICustomFunction
    {
        /// <summary>
        /// Created in the constructor; the order of the entries must line up with the indices used
        /// in Evaluate.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native single-sample PERT call: returns 0 on failure, leaving text in error_bufer, and
        /// otherwise writes the sample to rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERT_Core(
            out double rc,
            double minimum,
            double mode,
            double maximum,
            ref double U,

            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,

            int idTwister = -1,
            byte[] error_bufer = null
            );

        /// <summary>
        /// Native multi-sample PERT call that writes rc_len values into the caller-allocated rc
        /// array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTArray_Core(
            double[] rc,
            int rc_len,
            double minimum,
            double mode,
            double maximum,
            ref double U,

            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,

            int idTwister = -1,
            byte[] error_bufer = null
            );

        private string functionName = "LantarioPERTU";
        /// <summary>
        /// Static, shared by every instance of this class, and decoded by Utils.ReturnErrorStr only
        /// when a core call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Three base arguments: U is at index 3 and the extended settings start at index 4.
        /// </summary>
        public static int BaseParametersCount = 3;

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

        public LantarioPERTU()
        {
            // Eight descriptors: minimum, mode, maximum, U, then BoundsMode, Min, Max and
            // ShiftValue; empty arguments are kept as empty rather than zero.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // minimum
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // mode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // maximum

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
        /// Validates the three PERT inputs, resolves U and the optional settings, then calls the
        /// core once for the whole calling range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtendedParams = null;

            double minimum = 0;
            // Inputs are checked in order minimum, mode, maximum, and the first failure returns
            // its own message.
            if (!Utils.coerce_to_double(parameters[0], ref minimum))
                return "Error: minimum is not valid";

            double mode = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mode))
                return "Error: mode is not valid";

            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[2], ref maximum))
                return "Error: maximum is not valid";

            // -1 remains in U when there is no U argument or it is missing.
            double U = (double)-1;
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extended settings need at least one argument after U: 4 arguments give none,
                // while 5 or more build them from index 4.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    pExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Unresolvable bounds return the error text held by the settings object.
                    if (!pExtendedParams.ReflectDistribBounds())
                        return pExtendedParams.Error;

                    // Both checks must hold for the static-value shortcut, which skips the core
                    // call.
                    if (pExtendedParams.IsAllowedFixedTwister())
                        if (pExtendedParams.IsStaticValue())
                            return pExtendedParams.GetStaticValue();
                }
            }

            int dim1 = 1, dim2 = 1;
            // The evaluation context gives the extent of the calling range, and 1 means a
            // single-cell formula.
            int outputCellsCount = Utils.GetOutputCellsCount(out dim1, out dim2, ref context);
            byte retval = 0;

            // get array of results
            if (outputCellsCount == 1)
            {
                double rc = 0;
                if (pExtendedParams == null)
                {
                    // Plain PERT call with null setting arrays and idTwister -1.
                    retval = LantarioPERT_Core(
                          out rc,
                          minimum,
                          mode,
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
                    // The setting arrays come from the settings object, and the shift array is
                    // sent only if UseShiftValue is true.
                    retval = LantarioPERT_Core(
                          out rc,
                          minimum,
                          mode,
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

                // The core returns 0 on failure, and the buffer text becomes the result.
                if (retval == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Sentinel mapping: double.MaxValue gives the positive-infinity marker and
                    // double.MinValue the negative one. Other infinities give INFINITE_ALL, and
                    // ordinary values are returned directly.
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
                // One slot per output cell, matching the rc_len passed below.
                double[] pOutput = new double[outputCellsCount];

                if (pExtendedParams == null)
                {
                    retval = LantarioPERTArray_Core(
                          pOutput,          // rc[]
                          outputCellsCount, // rc_len
                          minimum,
                          mode,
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
                    retval = LantarioPERTArray_Core(
                          pOutput,          // rc[]
                          outputCellsCount, // rc_len
                          minimum,
                          mode,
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

                // A failed array call returns one error string for the whole range.
                if (retval == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // write the results in cells
                    DevExpress.Spreadsheet.CellValue[,] result = new DevExpress.Spreadsheet.CellValue[dim1, dim2];
                    int i = 0;
                    // The flat results are placed with d2 moving fastest. With dim1 = 2 and dim2 =
                    // 2, pOutput[0], [1], [2] and [3] go to result[0,0], [0,1], [1,0] and [1,1].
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
        /// The culture argument has no effect on the name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
