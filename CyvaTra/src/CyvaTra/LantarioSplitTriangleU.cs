/*
 * Exposes a spreadsheet custom function, registered as LantarioSplitTriangleU, that returns values
 * from the native LantarioSplitTriangle routines in ModelRisk_CoreForLIB.dll. Evaluate reads six
 * required numbers (low, medium, high, lowP, mediumP and highP), then an optional U. When more
 * arguments follow, CDistrExtendedParams gathers the bounds, shift and twister settings. The size
 * of the calling cell range decides the path: one cell calls the scalar core routine, and a larger
 * range calls the array routine and spreads its buffer over the range. Both paths report failure
 * through a zero status byte and the static error_buffer, which every evaluation of the class
 * shares.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    public class LantarioSplitTriangleU : ICustomFunction
    {
        /// <summary>
        /// Returns a status byte that is zero on failure, with the message written into
        /// error_bufer. U goes by reference. The bounds, limit and shift arrays may be null, which
        /// the plain calls below rely on.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSplitTriangle_Core(out double rc, double low, double medium, double high,
                double lowP, double mediumP, double highP, ref double U,
                int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
                byte[] error_bufer = null);

        /// <summary>
        /// Array form of the core call: fills rc with rc_len values in one native call, using the
        /// same status and error conventions as the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSplitTriangleArray_Core(double[] rc, int rc_len,
                    double low, double medium, double high,
                    double lowP, double mediumP, double highP, ref double U,
                    int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
                    byte[] error_bufer = null);

        /// <summary>
        /// One buffer shared by every instance and call of this class. A failing native call writes
        /// its message here, and ReturnErrorStr reads it straight after.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioSplitTriangleU";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Number of parameters before U, so U is read at index 6. The same count is handed to
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 6;
        public LantarioSplitTriangleU()
        {
            // Eleven slots: six required inputs, U, then four optional extras.
            // ConvertEmptyValueToZero is false so an empty cell reaches Evaluate as empty rather
            // than as 0.
            functionParameters = new ParameterInfo[] {new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // low
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // medium
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // high
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // lowP
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // mediumP
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // highP
                                                      // U should be >= 0, not possible -1
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
            // Non-volatile, so the engine recalculates the cell only when its inputs change.
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams Par = null;

            double dlow = 0;
            // Each input that fails coercion ends evaluation with its own error string, so later
            // parameters are not examined.
            if (!Utils.coerce_to_double(parameters[0], ref dlow))
                return "Error: low is not valid";

            double dmedium = 0;
            if (!Utils.coerce_to_double(parameters[1], ref dmedium))
                return "Error: medium is not valid";

            double dhigh = 0;
            if (!Utils.coerce_to_double(parameters[2], ref dhigh))
                return "Error: high is not valid";

            double dlowP = 0;
            if (!Utils.coerce_to_double(parameters[3], ref dlowP))
                return "Error: lowP is not valid";

            double dmediumP = 0;
            if (!Utils.coerce_to_double(parameters[4], ref dmediumP))
                return "Error: mediumP is not valid";

            double dhighP = 0;
            if (!Utils.coerce_to_double(parameters[5], ref dhighP))
                return "Error: highP is not valid";

            // Stays -1 when U is absent or empty. The constructor comment says a given U is >= 0,
            // so -1 cannot clash with a real value.
            double dU = -1;
            
            // Entered only when at least seven arguments exist, that is, when U's slot is present.
            // With exactly six arguments, Par stays null and dU stays -1.
            if (!(parameters.Count < (BaseParametersCount + 1)))
            {
                if (!Utils.param_is_missing(parameters[(int)(BaseParametersCount)]))
                {
                    if (!Utils.coerce_to_double(parameters[(int)(BaseParametersCount)], ref dU))
                        return "Error: U is not valid";
                }

                // Extended settings are built only from an eighth argument onward: eight arguments
                // create Par, seven do not.
                if (parameters.Count > (BaseParametersCount + 1))
                {

                    Par = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Bounds that fail this check end evaluation with Par.Error before any native
                    // call.
                    if (!Par.ReflectDistribBounds())
                        return Par.Error;

                    // When Par allows a fixed twister and holds a static value, that value is
                    // returned at once and no native routine runs.
                    if (Par.IsAllowedFixedTwister())
                    {
                        if (Par.IsStaticValue())
                            return Par.GetStaticValue();
                    }
                }
            }

            int nOutRows = 1; int nOutCols = 1;
            // Fills nOutRows and nOutCols from the calling context. A count of 1 selects the
            // scalar path and anything else the array path.
            int nOutputCount = Utils.GetOutputCellsCount(out nOutRows, out nOutCols, ref context);

            byte ret;
            if (nOutputCount == 1)
            // single value
            {
                double result = 0;
                if (Par == null)
                {
                    // Without Par, all optional arrays are null. The twister id is -1 in both
                    // branches.
                    ret = LantarioSplitTriangle_Core(out result, dlow, dmedium, dhigh, dlowP, dmediumP, dhighP, ref dU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when Par.UseShiftValue is set, otherwise
                    // null.
                    ret = LantarioSplitTriangle_Core(out result, dlow, dmedium, dhigh, dlowP, dmediumP, dhighP, ref dU, Par.pBoundsMode, Par.pMin, Par.pMax, Par.UseShiftValue ? Par.pShift : null, -1, error_buffer);
                    Par = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Sentinel results become the Utils infinity markers, checked in order:
                // double.MaxValue, then double.MinValue, then any true infinity.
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
                // One slot per output cell, so the native routine is asked for exactly as many
                // values as the range holds.
                int cnt_added_values = nOutputCount;

                // allocate a buffer
                double[] rc = new double[cnt_added_values];

                if (Par == null)
                {
                    ret = LantarioSplitTriangleArray_Core(rc, cnt_added_values, dlow, dmedium, dhigh, dlowP, dmediumP, dhighP, ref dU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioSplitTriangleArray_Core(rc, cnt_added_values, dlow, dmedium, dhigh, dlowP, dmediumP, dhighP, ref dU, Par.pBoundsMode, Par.pMin, Par.pMax, Par.UseShiftValue ? Par.pShift : null, -1, error_buffer);
                    Par = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // return an array into Excell matrix
                CellValue[,] result = new CellValue[nOutRows, nOutCols];
                int rc_p = 0;
                // Copies rc row by row. For 2 rows by 3 columns, rc[0..2] fill row 0 and rc[4]
                // lands in result[1,1]. Each value passes through return_distrib_value, without
                // the scalar path's sentinel checks.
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
