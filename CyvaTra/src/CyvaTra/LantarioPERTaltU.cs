/*
 * Exposes a spreadsheet function that draws samples for a five-input distribution (low, mode,
 * high, lowP, highP) from a native core library. Evaluate checks the five inputs in order, reads
 * an optional U, and, when arguments follow U, builds a CDistrExtendedParams from them. It then
 * asks the spreadsheet how many cells the formula fills. For one cell it calls the single-value
 * entry point and maps sentinel results to infinity markers. For several cells it calls the array
 * entry point once and spreads the results over a two-dimensional CellValue block. Any core
 * failure is reported as text read from a static buffer that all instances share.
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
    /// Worksheet function LantarioPERTAltU: validates five distribution inputs plus U, then asks
    /// the native engine for one sample or for one sample per cell of the calling array range.
    /// </summary>
    public class LantarioPERTAltU : ICustomFunction
    {
        /// <summary>
        /// Built once in the constructor; the order of the entries must match the argument indices
        /// that Evaluate reads.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native single-sample call: writes one value to rc and returns 0 on failure, with the
        /// message left in error_bufer; the four setting arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTAlt_Core(
            out double rc,
            double low,
            double mode,
            double high,
            double lowP,
            double highP,
            ref double U,
            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,
            int idTwister = -1,
            byte[] error_bufer = null
            );

        /// <summary>
        /// Native multi-sample call: fills rc_len values into the rc array, which the caller
        /// allocates at that length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTAltArray_Core(
            double[] rc,
            int rc_len,
            double low,
            double mode,
            double high,
            double lowP,
            double highP,
            ref double U,
            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,
            int idTwister = -1,
            byte[] error_bufer = null
            );

        private string functionName = "LantarioPERTAltU";
        /// <summary>
        /// Shared by every instance of this class and handed to every core call;
        /// Utils.ReturnErrorStr decodes it only when a call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Count of leading distribution arguments, which is also the index of U: here U sits at
        /// index 5 and the extended settings start at index 6.
        /// </summary>
        public static int BaseParametersCount = 5;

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

        public LantarioPERTAltU()
        {
            // Ten descriptors: five distribution inputs, U, then BoundsMode, Min, Max and
            // ShiftValue; ConvertEmptyValueToZero = false keeps an empty argument from turning
            // into 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // low
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // mode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // high
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // lowP
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // highP

                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // U

                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // BoundsMode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Max
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  // ShiftValue

            };
        }

        /// <summary>
        /// Reported as non-volatile, so the spreadsheet engine does not mark it for recalculation
        /// on every change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Runs in this order: parse inputs, resolve U and the extended settings, size the output,
        /// call the core, then shape the result.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtendedParams = null;

            double low = 0;
            // Inputs are coerced in order, and the first one that fails returns a text error
            // naming it; later inputs are never read.
            if (!Utils.coerce_to_double(parameters[0], ref low))
                return "Error: low is not valid";

            double mode = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mode))
                return "Error: mode is not valid";

            double high = 0;
            if (!Utils.coerce_to_double(parameters[2], ref high))
                return "Error: high is not valid";

            double lowP = 0;
            if (!Utils.coerce_to_double(parameters[3], ref lowP))
                return "Error: lowP is not valid";

            double highP = 0;
            if (!Utils.coerce_to_double(parameters[4], ref highP))
                return "Error: highP is not valid";

            // U keeps -1 when there is no U argument or the argument is missing, and that value
            // goes to the core unchanged.
            double U = (double)-1;
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extended settings are built only when at least one argument follows U. For
                // example, 6 arguments give no settings, while 7 or more build them from index 6
                // on.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    pExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Bounds that do not resolve end evaluation with the settings object's own
                    // error text.
                    if (!pExtendedParams.ReflectDistribBounds())
                        return pExtendedParams.Error;

                    // When a fixed generator is allowed and the settings give a static value, that
                    // value is returned without calling the core.
                    if (pExtendedParams.IsAllowedFixedTwister())
                        if (pExtendedParams.IsStaticValue())
                            return pExtendedParams.GetStaticValue();
                }
            }

            int dim1 = 1, dim2 = 1;
            // dim1 and dim2 receive the extent of the calling range; a count of 1 means a
            // single-cell formula.
            int outputCellsCount = Utils.GetOutputCellsCount(out dim1, out dim2, ref context);
            byte retval = 0;

            // get array of results
            if (outputCellsCount == 1)
            {
                double rc = 0;
                if (pExtendedParams == null)
                {
                    // With no extended settings, all four arrays are null and idTwister is -1.
                    retval = LantarioPERTAlt_Core(
                          out rc,
                          low,
                          mode,
                          high,
                          lowP,
                          highP,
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
                    // The shift array is passed only when UseShiftValue is set; otherwise the core
                    // receives null for it.
                    retval = LantarioPERTAlt_Core(
                          out rc,
                          low,
                          mode,
                          high,
                          lowP,
                          highP,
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


                // A zero return means the core failed, and its message is waiting in error_buffer.
                if (retval == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The core signals bounds through sentinels. double.MaxValue becomes the
                    // positive-infinity marker, double.MinValue the negative one, and any other
                    // infinity INFINITE_ALL. Every other value is returned as the number itself.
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
                // One buffer slot per output cell; the same count goes to the core as rc_len.
                double[] pOutput = new double[outputCellsCount];

                if (pExtendedParams == null)
                {
                    retval = LantarioPERTAltArray_Core(
                          pOutput,          // rc[]
                          outputCellsCount, // rc_len
                          low,
                          mode,
                          high,
                          lowP,
                          highP,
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
                    retval = LantarioPERTAltArray_Core(
                          pOutput,          // rc[]
                          outputCellsCount, // rc_len
                          low,
                          mode,
                          high,
                          lowP,
                          highP,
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

                // On failure the whole range gets one error string instead of a value per cell.
                if (retval == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // write the results in cells
                    DevExpress.Spreadsheet.CellValue[,] result = new DevExpress.Spreadsheet.CellValue[dim1, dim2];
                    int i = 0;
                    // pOutput is consumed in order with d2 varying fastest. With dim1 = 2 and dim2
                    // = 3, indices 0–2 fill result[0, 0..2] and indices 3–5 fill result[1, 0..2].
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
        /// The name is the same whatever culture is asked for.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
