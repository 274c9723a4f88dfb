/*
 * Evaluates a two-parameter spreadsheet function: Lambda1 and Lambda2 are validated, an optional U
 * is read, and all of them go to a native core routine. Any arguments after U are handed to
 * CDistrExtendedParams. It can reject them, answer with a static value, or supply bound and shift
 * arrays for the native call. The size of the calling formula's output range selects a single
 * result or an array result. Native failures surface as text taken from a class-wide static error
 * buffer.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioBurntFingerPoissonU : ICustomFunction
    {
        readonly string functionName = "LantarioBurntFingerPoissonU";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This single buffer serves every instance. Its contents are meaningful only immediately
        /// after a native call has returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioBurntFingerPoissonU()
        {
            // There are seven slots: three without the Optional attribute and four optional ones.
            // Empty cells are kept empty rather than converted to zero, so a blank U slot counts
            // as missing.
            functionParameters = new ParameterInfo[] {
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
        /// With Lambda1 at index 0 and Lambda2 at index 1, U sits at parameters[2] and extended
        /// arguments begin after it.
        /// </summary>
        public static int BaseParametersCount = 2;


        /// <summary>
        /// A return of 0 is treated as failure, with text written to error_bufer. Otherwise rc
        /// holds the result. U is passed by reference, and the trailing arguments default to null
        /// and -1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBurntFingerPoisson_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBurntFingerPoisson_Core(out double rc, double Lambda1, double Lambda2, ref double U,
         int[]? pBoundsMode = null
        , double[]? pMin = null
       , double[]? pMax = null
       , double[]? pShiftValue = null
       , int idTwister = -1
        , byte[]? error_bufer = null);

        /// <summary>
        /// This takes the caller's array and its length instead of a single out value.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBurntFingerPoissonArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBurntFingerPoissonArray_Core(double[] rc, int rc_len, double Lambda1, double Lambda2, ref double U,
        int[]? pBoundsMode = null
      , double[]? pMin = null
      , double[]? pMax = null
      , double[]? pShiftValue = null
      , int idTwister = -1
      , byte[]? error_bufer = null);

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams? dop = null;

            double Lambda1 = 0;
            if (!Utils.coerce_to_double(parameters[0], ref Lambda1))
                return "Error: Lambda1 is not valid";

            double Lambda2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref Lambda2))
                return "Error:  Lambda2 is not valid";


            // The default of -1 reaches native code whenever the U slot is absent or blank.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // For example, four arguments give Count 4 > 3, so dop is built. Three arguments
                // only set U and keep the plain call.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    dop = new CDistrExtendedParams(parameters, BaseParametersCount);
                    // When the extended arguments fail the bound check, their error text becomes
                    // the cell result.
                    if (!dop.ReflectDistribBounds())
                        return dop.Error!;

                    // A static value short-circuits the whole evaluation, so no native routine is
                    // called.
                    if (dop.IsAllowedFixedTwister())
                        if (dop.IsStaticValue())
                            return (dop.GetStaticValue());
                }
            }

            int rows = 1;
            int cols = 1;
            // rows and cols receive the caller's range shape. Their product decides whether the
            // scalar or the array routine is used.
            int cellsCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte ret = 0;
            if (cellsCount == 1)
            {
                //Standard evaluation
                double rc = 0;
                if (dop == null) {
                    ret = LantarioBurntFingerPoisson_Core(out rc, Lambda1, Lambda2, ref U, null, null, null, null, -1, error_buffer);
                }
                else {
                    // The shift array is passed only when UseShiftValue is true; otherwise null
                    // goes in its place.
                    ret = LantarioBurntFingerPoisson_Core(out rc, Lambda1, Lambda2, ref U,
                        dop.pBoundsMode, dop.pMin, dop.pMax, dop.UseShiftValue ? dop.pShift : null, -1, error_buffer);
                    dop = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The sentinels double.MaxValue and double.MinValue are tested before
                    // is_infinity, so they get the positive and negative markers. Other infinities
                    // fall to INFINITE_ALL.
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
                    ret = LantarioBurntFingerPoissonArray_Core(value, cellsCount, Lambda1, Lambda2, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioBurntFingerPoissonArray_Core(value, cellsCount, Lambda1, Lambda2, ref U,
                     dop.pBoundsMode, dop.pMin, dop.pMax, dop.UseShiftValue ? dop.pShift : null, -1, error_buffer);
                    dop = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else {
                    // The flat array is copied row by row: in a 3x2 range, value[2] lands at
                    // res[1,0]. Each element passes through return_distrib_value.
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
