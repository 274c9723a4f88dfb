/*
 * Exposes a volatile spreadsheet function with six required numbers (three values and three
 * matching P values), an optional U and optional extended bound arguments, whose result comes from
 * a native library. Evaluate coerces the six required inputs in order and stops at the first
 * invalid one. It then reads U and any extended arguments, which may yield a static value with no
 * native call. Otherwise it sizes the output from the evaluation context and calls the scalar or
 * array entry point. Native failures are signalled by a zero return, with the message left in a
 * static byte buffer.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioSplitTriangle : ICustomFunction
    {
        /// <summary>
        /// Eleven slots: six required doubles, then five optional ones. Slot 6 is U, and
        /// CDistrExtendedParams reads from slot 6 onward.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns zero on failure and puts its message in error_bufer; rc receives the single
        /// value. Evaluate passes null for the bounds, min, max and shift arrays when no extended
        /// arguments are present.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSplitTriangle_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSplitTriangle_Core(out Double rc, double low, double medium, double high,
          double lowP, double mediumP, double highP, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null
           , int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Fills rc_len entries of rc, which Evaluate allocates to exactly that size.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSplitTriangleArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSplitTriangleArray_Core(Double[] rc, int rc_len, double low, double medium, double high,
          double lowP, double mediumP, double highP, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null
           , int idTwister = -1, byte[] error_bufer = null);
                // Constructor
        string functionName = "LantarioSplitTriangle";
public LantarioSplitTriangle()
        {
            functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Double, ParameterAttributes.None), new ParameterInfo(ParameterType.Double, ParameterAttributes.None), new ParameterInfo(ParameterType.Double, ParameterAttributes.None),
        new ParameterInfo(ParameterType.Double, ParameterAttributes.None), new ParameterInfo(ParameterType.Double, ParameterAttributes.None), new ParameterInfo(ParameterType.Double, ParameterAttributes.None),
        new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional), new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional),
        new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional), new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional),
        new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional)
        };
            // Lets Utils.param_is_missing see an empty optional cell as missing; otherwise an
            // empty U would arrive as 0.
            for (int l = 0; l < functionParameters.Length; ++l)
                functionParameters[l].ConvertEmptyValueToZero = false;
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
            get { return ParameterType.Double; }
        }

        /// <summary>
        /// The spreadsheet re-evaluates a volatile formula on every recalculation, whether or not
        /// its inputs changed.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }


        /// <summary>
        /// Errors are returned as string cell values, never thrown, so one bad cell does not stop
        /// the sheet.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
{

         
            CDistrExtendedParams specialParametersObj = null;
            Double low = 0;
            if (!Utils.coerce_to_double(parameters[0], ref low))
                return "Error: low is not valid";



            Double medium = 0;
            if (!Utils.coerce_to_double(parameters[1], ref medium))
                return "Error: medium is not valid";

            Double high = 0;
            if (!Utils.coerce_to_double(parameters[2], ref high))
                return "Error: high is not valid";

            // The required arguments are checked strictly in order: if lowP fails, its message is
            // returned and mediumP and highP are never read.
            Double lowP = 0;
            if (!Utils.coerce_to_double(parameters[3], ref lowP))
                return "Error: lowP is not valid";

            Double mediumP = 0;
            if (!Utils.coerce_to_double(parameters[4], ref mediumP))
                return "Error: mediumP is not valid";

            Double highP = 0;
            if (!Utils.coerce_to_double(parameters[5], ref highP))
                return "Error: highP is not valid";


            // get U now
            Double U = -1;
            // BaseParametersCount is 6, so a seventh argument is U, and an eighth or later one
            // triggers the extended block. Seven arguments set only U; nine set U and build
            // CDistrExtendedParams.
            if (parameters.Count >= BaseParametersCount + 1)  // are there some more parameters?
            {
            // here the U parameter can be empty
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)  //  are there some additional xtended params U, Bounds etc?
                {
                    // Receives the whole list with offset 6, so it sees U together with the bound
                    // arguments after it.
                    specialParametersObj = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A bound conversion failure returns the object's Error text. If a fixed value
                    // is allowed and present, it is returned before any output sizing or native
                    // call.
                    if (!specialParametersObj.ReflectDistribBounds())
                        return specialParametersObj.Error; // there were some problem in the special parameters convert
                    // check if we need static value - can we have fixed U here? in that case we return the static value
                    if (specialParametersObj.IsAllowedFixedTwister())
                        if (specialParametersObj.IsStaticValue())
                            return specialParametersObj.GetStaticValue();
                }
            }

            int row_high;
            int column_high;
            // row_high and column_high receive the shape of the output cells; count decides
            // between one value and an array.
            int count = Utils.GetOutputCellsCount(out row_high, out column_high, ref context);

            byte rc_corr = 0;

if (count == 1)
            {
                Double rc = 0;

                if (specialParametersObj == null)
                {
                    // idTwister is always -1 here. U is passed by reference and may be written by
                    // native code, but Evaluate ignores it afterwards.
                    rc_corr = LantarioSplitTriangle_Core(out rc, low, medium, high, lowP, mediumP, highP, ref U, null, null, null, null, -1, error_buffer
                        );
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is true; otherwise null
                    // takes its place.
                    rc_corr = LantarioSplitTriangle_Core(out rc, low, medium, high, lowP, mediumP, highP, ref U, specialParametersObj.pBoundsMode,
                         specialParametersObj.pMin, specialParametersObj.pMax, specialParametersObj.UseShiftValue ? specialParametersObj.pShift : null
                        , -1, error_buffer);
                    specialParametersObj = null; // erase any special parameters 
                }

                // On a nonzero return, Double.MaxValue and Double.MinValue become the Utils
                // positive and negative infinity markers, any other infinity becomes INFINITE_ALL,
                // and finite values pass through.
                if (rc_corr == 0)  // an error
                {
                    // Builds the error text from what the failed native call just wrote into
                    // error_buffer.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                else return rc;
            }
            else
            {
                // Exactly count long, matching the rc_len argument.
                Double[] rc = new Double[count];
                if (specialParametersObj == null)
                {
                    rc_corr = LantarioSplitTriangleArray_Core(rc, count, low, medium, high, lowP, mediumP, highP, ref U, null, null, null, null, -1, error_buffer
                    );
                }
                else
                {
                    rc_corr = LantarioSplitTriangleArray_Core(rc, count, low, medium, high, lowP, mediumP, highP, ref U, specialParametersObj.pBoundsMode,
                  specialParametersObj.pMin, specialParametersObj.pMax, specialParametersObj.UseShiftValue ? specialParametersObj.pShift : null
                        , -1, error_buffer);
                    specialParametersObj = null; // erase any special parameters 
                }

                if (rc_corr == 0)  // an error
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // rc is laid out row by row: for 2 rows of 4 columns, rc[0..3] fill row 0 and
                    // rc[4..7] fill row 1. This assumes count equals row_high times column_high.
                    // Each element passes through return_distrib_value rather than the scalar
                    // sentinel checks.
                    CellValue[,] value = new CellValue[row_high, column_high];
                    int index = 0;
                    for (int i = 0; i < row_high; i++)
                        for (int j = 0; j < column_high; j++)
                            value[i, j] = Utils.return_distrib_value(rc[index++]);
                    return value;
                }
            }
}
        /// <summary>
        /// Static, so every instance and every call of this class writes to and reads from the same
        /// buffer; after a failure it holds the latest native message.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// The culture argument is not used, so the name is identical in every locale.
        /// </summary>
        public string GetName(CultureInfo culture)
        {
            return functionName;
        }
        /// <summary>
        /// The number of required arguments and the index of U. It must match the six required
        /// slots declared in the constructor, or U and the extended arguments would be read from
        /// the wrong positions.
        /// </summary>
        public static int BaseParametersCount = 6;
    }
}
