/*
 * Wraps the native LantarioStepUniform routines from ModelRisk_CoreForLIB.dll as the spreadsheet
 * function LantarioStepUniformU. It takes min, max and step, an optional U, and optional bounds,
 * shift and twister settings. Evaluate coerces the inputs to doubles and builds
 * CDistrExtendedParams only when arguments follow U, letting that object short-circuit with a
 * static value. The output range size then picks either the scalar core call or the array call,
 * whose buffer is laid out over the range. Native failures return a zero status and leave their
 * text in a static buffer shared by all evaluations of the class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra {
    public class LantarioStepUniformU : ICustomFunction {
        /// <summary>
        /// Status byte is zero on failure, with the text placed in error_bufer. U is passed by
        /// reference, and unused option arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStepUniform_Core(out double rc, double min, double max, double step,
                                                        ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                                        int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Fills rc with rc_len values in a single native call for multi-cell ranges.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStepUniformArray_Core(double[] rc, int rc_len,
                                                            double min, double max, double step, ref double U,int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                                            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Shared by every instance and call of this class, and read only right after a call that
        /// returned zero.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioStepUniformU";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Three parameters precede U, so U sits at index 3 and this count is passed to
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;
        public LantarioStepUniformU() {
            // Eight slots: min, max and step marked required, then U and four extras optional.
            // Empty cells are kept empty instead of being converted to 0.
            functionParameters = new ParameterInfo[] {new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // min
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // max
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // step
                                                      // U should be >= 0, not possible -1
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Min
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Max
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // shift
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } }; // twiter        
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
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams Par = null;

            double dmin = 0;
            if (!Utils.coerce_to_double(parameters[0], ref dmin))
                return "Error: min is not valid";

            double dmax = 0;
            if (!Utils.coerce_to_double(parameters[1], ref dmax))
                return "Error: max is not valid";

            double dstep = 1;
            // step keeps its default of 1 when the list stops before it or the cell is missing. A
            // present but non-numeric step is an error. For example, min 0 and max 10 with no step
            // leave dstep at 1.
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    if (!Utils.coerce_to_double(parameters[2], ref dstep))
                        return "Error: step is not valid";
                }
            }

            // -1 marks U as not supplied, which the constructor comment rules out as a real U.
            double dU = -1;
            
            // Entered only when U's slot exists (four or more arguments). Otherwise dU stays -1
            // and Par stays null.
            if (!(parameters.Count < (BaseParametersCount + 1)))
            {
                if (!Utils.param_is_missing(parameters[(int)(BaseParametersCount)]))
                {
                    if (!Utils.coerce_to_double(parameters[(int)(BaseParametersCount)], ref dU))
                        return "Error: U is not valid";
                }

                // A fifth argument or more triggers the extended settings.
                if (parameters.Count > (BaseParametersCount + 1))
                {

                    Par = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!Par.ReflectDistribBounds())
                        return Par.Error;

                    // A fixed twister with a static value returns that value directly, skipping
                    // the native routine.
                    if (Par.IsAllowedFixedTwister())
                    {
                        if (Par.IsStaticValue())
                            return Par.GetStaticValue();
                    }
                }
            }

            int nOutRows = 1; int nOutCols = 1;
            // Row and column counts come from the calling range. One cell takes the scalar branch.
            int nOutputCount = Utils.GetOutputCellsCount(out nOutRows, out nOutCols, ref context);

            byte ret;
            if (nOutputCount == 1)
            // single value
            {
                double result = 0;
                if (Par == null)
                {
                    ret = LantarioStepUniform_Core(out result, dmin, dmax, dstep, ref dU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift is passed only when Par.UseShiftValue is set. The twister id is always
                    // -1 in these calls.
                    ret = LantarioStepUniform_Core(out result, dmin, dmax, dstep, ref dU, Par.pBoundsMode, Par.pMin, Par.pMax, Par.UseShiftValue ? Par.pShift : null, -1, error_buffer);
                    Par = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Maps the double.MaxValue and double.MinValue sentinels, then true infinities, to
                // the Utils infinity markers.
                if (result == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;

                if (result == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;

                if (Utils.is_infinity(result))
                    return Utils.INFINITE_ALL;

                return result;
            }
            else
            // array
            {
                // Buffer length equals the number of output cells requested from the native
                // routine.
                int cnt_added_values = nOutputCount;

                // allocate a buffer
                double[] rc = new double[cnt_added_values];

                if (Par == null)
                {
                    ret = LantarioStepUniformArray_Core(rc, cnt_added_values, dmin, dmax, dstep, ref dU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioStepUniformArray_Core(rc, cnt_added_values, dmin, dmax, dstep, ref dU, Par.pBoundsMode, Par.pMin, Par.pMax, Par.UseShiftValue ? Par.pShift : null, -1, error_buffer);
                    Par = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // return an array into Excell matrix
                CellValue[,] result = new CellValue[nOutRows, nOutCols];
                int rc_p = 0;
                // Row-major copy: with 3 rows by 2 columns, rc[3] goes to result[1,1]. Array
                // values skip the scalar sentinel checks and go through return_distrib_value.
                for (int r = 0; r < nOutRows; r++)
                {
                    for (int c = 0; c < nOutCols; c++)
                        result[r, c] = Utils.return_distrib_value(rc[rc_p++]);
                }
                return result;
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
