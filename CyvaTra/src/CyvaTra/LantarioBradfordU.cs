/*
 * Reads theta, minimum, maximum and an optional U from a spreadsheet formula, passes them to a
 * native core library and turns its output into one cell value or a block of them. Evaluate
 * validates the base arguments first. When arguments follow U, it builds CDistrExtendedParams,
 * which supplies bound and shift arrays or returns a static value without calling native code. The
 * size of the caller's output range picks the scalar or the array entry point. Both report failure
 * through one static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioBradfordU : ICustomFunction
    {
        readonly string functionName = "LantarioBradfordU";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This buffer is shared by every instance and call. A native call that returns zero leaves
        /// its message here, and ReturnErrorStr must read it right after that call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioBradfordU()
        {
            // There are eight slots: four without the Optional attribute, then four optional ones.
            // ConvertEmptyValueToZero is false, so an empty cell is not turned into 0, and
            // param_is_missing can tell an omitted U from a real zero.
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.None){ ConvertEmptyValueToZero=false},
                 new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.None){ ConvertEmptyValueToZero=false},
                 new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.None){ ConvertEmptyValueToZero=false},
                 new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.None){ ConvertEmptyValueToZero=false}
                 ,new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false}
                 ,new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false}
                 ,new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false}
                 ,new ParameterInfo(ParameterType.FloatingPoint, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false}
            };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.FloatingPoint;

        bool IFunction.Volatile => false;

        /// <summary>
        /// This is the index of U, since theta, minimum and maximum take slots 0 to 2. Everything
        /// after parameters[3] goes to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;


        /// <summary>
        /// This is the scalar entry point; the code treats a return of 0 as failure, with the
        /// message in error_bufer. U is passed by reference. The bound and shift arrays default to
        /// null and idTwister to -1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBradford_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBradford_Core(out double rc, double theta, double minimum, double maximum, ref double U,
         int[]? pBoundsMode = null
        , double[]? pMin = null
       , double[]? pMax = null
       , double[]? pShiftValue = null
       , int idTwister = -1
        , byte[]? error_bufer = null);

        /// <summary>
        /// This is the array counterpart: it receives the result array with its length rc_len and
        /// follows the same return convention.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBradfordArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBradfordArray_Core(double[] rc, int rc_len, double theta, double minimum, double maximum, ref double U,
        int[]? pBoundsMode = null
      , double[]? pMin = null
      , double[]? pMax = null
      , double[]? pShiftValue = null
      , int idTwister = -1
      , byte[]? error_bufer = null);

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams? dop = null;

            double theta = 0;
            if (!Utils.coerce_to_double(parameters[0], ref theta))
                return "Error: theta is not valid";

            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[1], ref minimum))
                return "Error: minimum is not valid";

            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[2], ref maximum))
                return "Error: maximum is not valid";

            // U stays -1 when its slot is absent or empty, and that -1 is passed to native code
            // unchanged.
            double U = -1;
            if(parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // For example, five arguments give Count 5 > 4 and build dop, while exactly four
                // leave dop null and take the plain native call.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    dop = new CDistrExtendedParams(parameters, BaseParametersCount);
                    if (!dop.ReflectDistribBounds())
                        return dop.Error!;

                    // When both checks pass, GetStaticValue answers directly and no native routine
                    // runs.
                    if (dop.IsAllowedFixedTwister())
                        if (dop.IsStaticValue())
                            return (dop.GetStaticValue());
                }
            }

            int rows = 1;
            int cols = 1;
            int cellsCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte ret = 0;
            if (cellsCount == 1)
            {
                //Standard evaluation
                double rc = 0;
                if (dop == null) {
                    ret = LantarioBradford_Core(out rc, theta, minimum, maximum, ref U,null,null,null,null,-1,error_buffer);
                }
                else {
                    // The shift array goes only when UseShiftValue is set. idTwister is -1 on
                    // every path.
                    ret = LantarioBradford_Core(out rc, theta, minimum, maximum, ref U,
                        dop.pBoundsMode, dop.pMin, dop.pMax, dop.UseShiftValue ? dop.pShift : null, -1, error_buffer);
                    dop = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The exact MaxValue and MinValue checks come before the general infinity
                    // test, so they map to the signed markers. Any other infinity yields
                    // INFINITE_ALL.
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
                    ret = LantarioBradfordArray_Core(value, cellsCount, theta, minimum, maximum, ref U,null,null,null,null,-1, error_buffer);
                }
                else
                {
                    ret = LantarioBradfordArray_Core(value, cellsCount, theta, minimum, maximum, ref U,
                     dop.pBoundsMode, dop.pMin, dop.pMax, dop.UseShiftValue ? dop.pShift : null, -1, error_buffer);
                    dop = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else {
                    // Values fill the range row by row: for a 2x3 range, value[0..2] fill row 0
                    // and value[3..5] fill row 1.
                    CellValue[,] res = new CellValue[rows, cols];
                    int iIndex = 0;
                    for (int r = 0; r < rows; r++)
                    {
                        for (int c = 0; c < cols; c++)
                            res[r, c] = Utils.return_distrib_value(value[iIndex++]);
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
