/*
 * Wraps the native ...D sampler, which takes min, max and paired values and probabilities ranges,
 * as a custom spreadsheet function with the same argument layout as LantarioCumulA. Evaluate
 * validates min and max, loads both ranges through CDigitsArray.InitArray and requires equal
 * lengths. It then reads an optional U and builds bound and shift settings from any trailing
 * arguments. A single output cell uses the scalar entry point with inline sentinel mapping; a
 * multi-cell range draws rows*cols samples through the array entry point and places them row by
 * row. Any zero native status is turned into a text error read from this class's static
 * error_buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioCumulD : ICustomFunction
    {
        /// <summary>
        /// Scalar entry point that receives each array with its element count and writes one sample
        /// into rc. A zero return byte signals failure, and error_bufer then holds the message. U
        /// travels by reference, and the optional arrays are null without extended settings.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioCumulD_Core(out Double rc,
            Double min,
            Double max,
            Double[] values,
            Int32 values_count,
            Double[] probabilities,
            Int32 probabilities_count,
            ref Double U,
            int[] pBoundsMode = null,
            Double[] pMin = null,
            Double[] pMax = null,
            Double[] pShiftValue = null,
            Int32 idTwister = -1,
            Byte[] error_bufer = null);


        /// <summary>
        /// Array variant that fills a caller-allocated rc of rc_len slots in one call and uses the
        /// same status convention.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioCumulDArray_Core(Double[] rc,
            int rc_len,
            Double min,
            Double max,
            Double[] values,
            Int32 values_count,
            Double[] probabilities,
            Int32 probabilities_count,
            ref Double U,
            int[] pBoundsMode = null,
            Double[] pMin = null,
            Double[] pMax = null,
            Double[] pShiftValue = null,
            Int32 idTwister = -1,
            Byte[] error_bufer = null);


        /// <summary>
        /// Static buffer shared across every instance and call of this class. It is consulted only
        /// after a native call returns zero.
        /// </summary>
        private static Byte[] error_buffer = new Byte[0x190];


        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Nine parameters: min and max (numbers), values and probabilities (arrays), all required,
        /// followed by U and four optional numbers read by CDistrExtendedParams. With
        /// ConvertEmptyValueToZero false, an empty cell is not supplied as 0.
        /// </summary>
        public LantarioCumulD()
        {
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] 
            {
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }


        string functionName = "LantarioCumulD";
        public string Name
        {
            get { return functionName; }
        }

        /// <summary>
        /// U is at index 4 because four fixed arguments precede it. This value also goes to
        /// CDistrExtendedParams with the whole list.
        /// </summary>
        public static int BaseParametersCount = 4;


        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// Recalculated on every recalculation, so each one triggers a fresh native call rather
        /// than a cached value.
        /// </summary>
        bool IFunction.Volatile => true;

        /// <summary>
        /// Validation runs top to bottom and returns a text error at the first failing argument.
        /// Native code runs only after every supplied argument has been accepted or a static value
        /// has been returned.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distr_extended = null;
            Double min = 0;
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: min is not valid";

            Double max = 0;
            if (!Utils.coerce_to_double(parameters[1], ref max))
                return "Error: max is not valid";

            Double[] values;
            int values_len;
            // InitArray yields both the array and its element count, and that count is what the
            // native calls receive.
            if (!CDigitsArray.InitArray(parameters[2], out values, out values_len, false))
            {
                return "Error: values is not valid";
            }

            Double[] probabilities;
            int probabilities_len;
            if (!CDigitsArray.InitArray(parameters[3], out probabilities, out probabilities_len, false))
            {
                return "Error: values is not valid";
            }
            // Values and probabilities must pair element by element; for instance, five values
            // with four probabilities stop here. No other link between the two arrays is checked
            // in this method.
            if(values_len != probabilities_len)
                return "Error: Values and Probabilities arrays must be same size";


            // Stays -1 for the native call when U is absent or empty.
            Double U = -1;
            // Entered only when at least five arguments exist, so U's slot is present.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // A sixth or later argument switches on the extended settings; with five
                // arguments, distr_extended stays null.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    distr_extended = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // A ReflectDistribBounds failure returns its Error text. A fixed twister
                    // together with a static value returns GetStaticValue and skips native code.
                    if(!distr_extended.ReflectDistribBounds())
                        return distr_extended.Error;
                    if(distr_extended.IsAllowedFixedTwister())
                        if (distr_extended.IsStaticValue())
                            return distr_extended.GetStaticValue();
                }
            }

            int rows = 1;
            int cols = 1;
            // The size of the calling range decides whether one sample or rows*cols samples are drawn.
            int retCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            // Starts at the failure value and is replaced by the result of whichever native call
            // runs.
            Byte ret = 0;
            if (retCount == 1)
            {
                Double rc = 0;
                if (distr_extended == null)
                {
                    // No extended settings, so all optional arrays are null and idTwister is -1.
                    ret = LantarioCumulD_Core(out rc, min, max, values, values_len, probabilities, probabilities_len, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift values go only when UseShiftValue is set, while the bounds mode, min
                    // and max arrays always go with extended settings.
                    ret = LantarioCumulD_Core(out rc, min, max, values, values_len, probabilities, probabilities_len, ref U,
                        distr_extended.pBoundsMode,
                        distr_extended.pMin,
                        distr_extended.pMax,
                        distr_extended.UseShiftValue ? distr_extended.pShift : null, -1, error_buffer);
                    // distr_extended is not read after this call.
                    distr_extended = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Exact Double.MaxValue and Double.MinValue become the positive and negative
                    // Utils markers, other values is_infinity accepts become INFINITE_ALL, and
                    // anything else, such as 7.0, is returned unchanged.
                    if (rc == Double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (rc == Double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(rc))
                        return Utils.INFINITE_ALL;
                    else
                        return rc;
                }
            }
            else
            {
                // A single caller-owned buffer for the whole range; a 2 by 4 range, for example,
                // receives 8 samples from one native call.
                Double[] rc = new Double[retCount];
                if (distr_extended == null)
                {
                    ret = LantarioCumulDArray_Core(rc, retCount, min, max, values, values_len, probabilities, probabilities_len, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioCumulDArray_Core(rc, retCount, min, max, values, values_len, probabilities, probabilities_len, ref U,
                        distr_extended.pBoundsMode,
                        distr_extended.pMin,
                        distr_extended.pMax,
                        distr_extended.UseShiftValue ? distr_extended.pShift : null, -1, error_buffer);
                    distr_extended = null;
                }

                if (ret == 0)
                {
                    // A zero status replaces the whole range with one error text, and the partly
                    // filled array is discarded.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The flat results fill the matrix with the first index outermost. For
                    // example, with rows=3 and cols=2, rc[0] and rc[1] go to i=0, rc[2] and rc[3] to
                    // i=1, and rc[4] and rc[5] to i=2.
                    var resultMatrix = new DevExpress.Spreadsheet.CellValue[rows, cols];
                    int n = 0;
                    // Every sample is converted by Utils.return_distrib_value, unlike the inline
                    // checks on the single-cell path.
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < cols; j++)
                            resultMatrix[i, j] = Utils.return_distrib_value(rc[n++]);
                    }
                    return resultMatrix;
                }
            }

        }

        /// <summary>
        /// Returns the same name regardless of culture.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
