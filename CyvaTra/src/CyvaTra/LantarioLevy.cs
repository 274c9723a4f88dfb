/*
 * Exposes a two-argument distribution, with parameters c and a, as a volatile spreadsheet formula.
 * Evaluate first validates both required numbers, then an optional U, and with further arguments
 * builds CDistrExtendedParams, which may return an error or a static value before any sampling.
 * Then the output cell count decides whether the scalar native function returns a single mapped
 * double or the array native function fills a buffer that is reshaped into a rows-by-cols
 * CellValue grid. Both native paths report failure by returning zero, and the message is read from
 * the static error buffer that all instances of the class share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// The spreadsheet engine calls Evaluate through this class for every cell whose formula uses
    /// functionName.
    /// </summary>
    public class LantarioLevy : ICustomFunction
    {
        /// <summary>
        /// Seven slots: c and a are required, then U and four more optional numbers.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Single-result native call; a zero return is handled by Evaluate as an error, and U
        /// travels by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLevy_Core(out double rc, double c, double a, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, Byte[] error_bufer = null);

        /// <summary>
        /// Writes into the caller-allocated rc array of rc_len doubles instead of a single out
        /// value.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLevyArray_Core(double[] rc, int rc_len, double c, double a, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, Byte[] error_bufer = null);

        private string functionName = "LantarioLevy";
        /// <summary>
        /// Static and shared across instances; it is only read right after a native call returns
        /// zero.
        /// </summary>
        private  static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Two required arguments, so U sits at index 2.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioLevy()
        {
            // Empty cells stay empty instead of becoming 0, so an absent optional U can be told
            // apart from a zero.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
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
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            // The cell recalculates every time the sheet does, not just on input changes.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Non-null only when arguments follow U; its null state selects the plain native calls
            // below.
            CDistrExtendedParams   pextParams = null;

            //----------------------------------------------------

            double c = 0;

            // Returns as soon as c fails, before a is examined.
            if (!Utils.coerce_to_double(parameters[0], ref c))
                return "Error: c is not valid";

            //----------------------------------------------------

            double a = 0;

            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";

            //----------------------------------------------------

            double U = -1.0;

            //----------------------------------------------------

            if (parameters.Count >= BaseParametersCount + 1)
            {
                // Entered only if index 2 exists. A blank U leaves -1.0, and a non-numeric U
                // returns an error.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                //---------------------------------------------

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Needs at least four arguments; with three, only U is read from the optional
                    // part.
                    pextParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Returns the Error text when ReflectDistribBounds fails.
                    if (!pextParams.ReflectDistribBounds())
                        return pextParams.Error;

                    // With both conditions true, GetStaticValue is returned and no native call is
                    // made.
                    if (pextParams.IsAllowedFixedTwister())
                    if (pextParams.IsStaticValue())
                        return pextParams.GetStaticValue();
                }

            }

            //-------------------------------------------- -------

            int rows = 1;
            int cols = 1;
            // rows and cols are set by the call; 1 cell chooses the scalar branch.
            int length = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            //----------------------------------------------------

            Byte ret = 0;

            if (length == 1)
            {
                double rc = 0;

                if (pextParams == null)
                {
                    // Default call with null extended arrays and twister id -1.
                    ret = LantarioLevy_Core(out rc, c, a, ref U, null, null, null, null, -1,
                        error_buffer);
                }
                else
                {
                    // The shift array goes through only when UseShiftValue is set.
                    ret = LantarioLevy_Core(out rc, c, a, ref U, pextParams.pBoundsMode,
                        pextParams.pMin, pextParams.pMax, (pextParams.UseShiftValue) ? pextParams.pShift : null,
                        -1, error_buffer);
                    // The reference is not used again after the call.
                    pextParams = null;
                }

                if (ret == 0)
                {
                    // On failure the result is the error text from error_buffer, not rc.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                      // The MaxValue and MinValue sentinels are compared exactly and first;
                      // is_infinity catches the remaining infinite cases as INFINITE_ALL.
                      if (rc == double.MaxValue)
                            return Utils.INFINITE_POSITIVE;
                        else
                        if (rc == double.MinValue)
                            return Utils.INFINITE_NEGATIVE;
                        else
                        if (Utils.is_infinity(rc))
                            return Utils.INFINITE_ALL;
                        else
                            return rc;
                }

            }
            else
            {
                // The buffer length and rc_len come from the same variable.
                double[] results = new double[length];

                if (pextParams == null)
                {
                    ret = LantarioLevyArray_Core(results, length, c, a, ref U, null, null, null, null, -1,
                        error_buffer);
                }
                else
                {
                    // Extended arguments are forwarded just as in the single-cell call.
                    ret = LantarioLevyArray_Core(results, length, c, a, ref U,
                        pextParams.pBoundsMode, pextParams.pMin, pextParams.pMax,
                        (pextParams.UseShiftValue) ? pextParams.pShift : null, -1,
                        error_buffer);
                    pextParams = null;
                }

                if (ret == 0)
                {
                   // The whole range receives one error string.
                   return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    CellValue[,] valueArray = new CellValue[rows, cols];

                    int i = 0;
                    // Copies in row-major order, e.g. results[5] fills [1,2] of a 2-by-3 grid,
                    // converting each value through return_distrib_value.
                    for (int row = 0; row < rows; ++row)
                    {
                        for (int col = 0; col < cols; ++col)
                            valueArray[row, col] = Utils.return_distrib_value(results[i++]);
                    }

                    return valueArray;
                }
            }
        }

        /// <summary>
        /// Culture is not consulted.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
		{
            return functionName;
		}
     }

}
