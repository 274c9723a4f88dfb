/*
 * Backs a spreadsheet function with four shape arguments a, b, c and d plus an optional U, which
 * are computed by a native core library. Evaluate coerces each argument in order and returns the
 * first error as cell text. A CDistrExtendedParams object is created only if arguments follow U.
 * It may return a static value or add bound and shift arrays to the native call. The caller's
 * output range determines a scalar call or an array call. Failures from either call are read from
 * a static error buffer common to all instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
namespace CyvaTra
{
    public class LantarioBurrU : ICustomFunction
    {
        readonly string functionName = "LantarioBurrU";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Both native entry points write into this one static buffer. ReturnErrorStr reads it
        /// straight after a zero return, before another call can overwrite it.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioBurrU()
        {
            // The list has nine slots: five without the Optional attribute, then four optional
            // extended ones. Disabling ConvertEmptyValueToZero lets a blank U slot be detected as
            // missing instead of read as 0.
            functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.None){ ConvertEmptyValueToZero=false},
            new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.None){ ConvertEmptyValueToZero=false},
            new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.None){ ConvertEmptyValueToZero=false},
            new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.None){ ConvertEmptyValueToZero=false},
            new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.None){ ConvertEmptyValueToZero=false},

            new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false},
            new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false},
            new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false},
            new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false}
            };

        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.FloatingPoint;

        bool IFunction.Volatile => false;

        /// <summary>
        /// The arguments a to d take indices 0 to 3, so U is parameters[4]. Extended arguments
        /// start at parameters[5].
        /// </summary>
        public static int BaseParametersCount = 4;


        /// <summary>
        /// This is the scalar call, whose result comes back through rc. A zero return is handled as
        /// failure, with the message in error_bufer. U is passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBurr_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBurr_Core(out double rc, double a, double b, double c, double d, ref double U,
         int[]? pBoundsMode = null
        , double[]? pMin = null
       , double[]? pMax = null
       , double[]? pShiftValue = null
       , int idTwister = -1
        , byte[]? error_bufer = null);

        /// <summary>
        /// This is the array form: it fills the caller's array of length rc_len and uses the same
        /// argument order and return convention.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBurrArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBurrArray_Core(double[] rc, int rc_len, double a, double b, double c, double d, ref double U,
        int[]? pBoundsMode = null
      , double[]? pMin = null
      , double[]? pMax = null
      , double[]? pShiftValue = null
      , int idTwister = -1
      , byte[]? error_bufer = null);

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams? dop = null;

            double a = 0;
            if (!Utils.coerce_to_double(parameters[0], ref a))
                return "Error: a is not valid";

            double b = 0;
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: b is not valid";

            double c = 0;
            if (!Utils.coerce_to_double(parameters[2], ref c))
                return "Error: c is not valid";

            double d = 0;
            if (!Utils.coerce_to_double(parameters[3], ref d))
                return "Error: d is not valid";


            // If U is absent or left blank, the native routine receives -1.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // For example, six arguments give Count 6 > 5 and create dop. Exactly five
                // arguments go to the native call with null arrays.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    dop = new CDistrExtendedParams(parameters, BaseParametersCount);
                    // A bounds failure stops evaluation before any native call and returns
                    // dop.Error as text.
                    if (!dop.ReflectDistribBounds())
                        return dop.Error!;

                    // Only when both the fixed twister is allowed and the value is static is
                    // GetStaticValue returned instead of a native result.
                    if (dop.IsAllowedFixedTwister())
                        if (dop.IsStaticValue())
                            return (dop.GetStaticValue());
                }
            }

            int rows = 1;
            int cols = 1;
            // The output shape comes from the evaluation context. A single cell takes the scalar
            // branch; any larger range takes the array branch.
            int cellsCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte ret = 0;
            if (cellsCount == 1)
            {
                //Standard evaluation
                double rc = 0;
                if (dop == null) {
                    ret = LantarioBurr_Core(out rc, a, b, c, d, ref U, null, null, null, null, -1, error_buffer);
                }
                else {
                    // The shift is included only when UseShiftValue is set. idTwister is always -1
                    // here.
                    ret = LantarioBurr_Core(out rc, a, b, c, d, ref U,
                        dop.pBoundsMode, dop.pMin, dop.pMax, dop.UseShiftValue ? dop.pShift : null, -1, error_buffer);
                    dop = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Exact MaxValue and MinValue map to the signed infinity markers before the
                    // broader is_infinity check catches any remaining infinite value.
                    if (rc == double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    if (rc == double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    if (Utils.is_infinity(rc))
                        return Utils.INFINITE_ALL;

                    return rc;
                }
            }
            else
            {
                //Array evaluation
                double[] value = new double[cellsCount];
                if (dop == null)
                {
                    ret = LantarioBurrArray_Core(value, cellsCount, a, b, c, d, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioBurrArray_Core(value, cellsCount, a, b, c, d, ref U,
                     dop.pBoundsMode, dop.pMin, dop.pMax, dop.UseShiftValue ? dop.pShift : null, -1, error_buffer);
                    dop = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else {
                    // Row-major copy: for a 2x2 range, value[0] and value[1] fill row 0, and
                    // value[2] and value[3] fill row 1.
                    CellValue[,] res = new CellValue[rows, cols];
                    int iIndex = 0;
                    for (int r = 0; r < rows; r++)
                    {
                        // The loop variable is col rather than c because c already names the third
                        // shape argument in this method.
                        for (int col = 0; col < cols; col++)
                            res[r, col] = Utils.return_distrib_value(value[iIndex++]);
                    }

                    return res;
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
