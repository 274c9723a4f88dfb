/*
 * Exposes a spreadsheet custom function that takes minimum, mode, X and P, plus an optional U and
 * extended bound or shift arguments, and computes its result through a native entry point.
 * Evaluate converts the four leading arguments in order and stops at the first failure with its
 * own message. It reads U at index BaseParametersCount and builds CDistrExtendedParams only when
 * arguments follow U, which may return a static value early. Otherwise it calls the single-value
 * or array native routine, depending on how many cells the formula covers, and turns the output
 * into a double, a Utils marker or a CellValue grid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioThreePointEstimateU : ICustomFunction
    {
        /// <summary>
        /// Descriptors assigned once in the constructor and handed to the engine through
        /// IFunction.Parameters.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Single-value native call: the result comes back in rc, and a returned byte of 0 means
        /// failure, with text expected in error_bufer. U is passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        unsafe public static extern byte LantarioThreePointEstimate_Core(out double rc, double minimum, double mode, double X, double P, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array form: it fills rc, sized rc_len, in one call, with the same failure byte and
        /// optional arguments as the single-value version.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        unsafe public static extern byte LantarioThreePointEstimateArray_Core(double[] rc, int rc_len, double minimum, double mode, double X, double P, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        private string functionName = "LantarioThreePointEstimateU";
        /// <summary>
        /// Shared by all instances and calls because it is static; each failure's message is read
        /// from it straight after the failing native call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Four leading arguments, so U is index 4 and extended arguments start at index 5.
        /// </summary>
        public static Int32 BaseParametersCount = 4;

        /// <summary>
        /// Initializes a new instance of the <see cref="LantarioThreePointEstimateU"/> class.
        /// </summary>
        public LantarioThreePointEstimateU()
        {
            // Nine slots: minimum, mode, X, P and U, then four optional extended ones. Empty cells
            // are not converted to zero, so a missing U can be detected rather than read as 0.
            functionParameters = new[]
            {
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Double,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                };
        }

        /// <summary>
        /// Gets the name of the function.
        /// </summary>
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
        /// false keeps the function non-volatile for the spreadsheet engine.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        unsafe ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? pExtendedParams = null;

            double minimum = 0.0;

            // Each leading argument must convert to a double; the first that fails returns its
            // named error string, and later arguments are not examined.
            if (!Utils.coerce_to_double(parameters[0], ref minimum))
                return "Error: minimum is not valid";

            double mode = 0.0;

            if (!Utils.coerce_to_double(parameters[1], ref mode))
                return "Error: mode is not valid";

            double X = 0.0;

            if (!Utils.coerce_to_double(parameters[2], ref X))
                return "Error: X is not valid";

            double P = 0.0;

            if (!Utils.coerce_to_double(parameters[3], ref P))
                return "Error: P is not valid";

            // U stays -1.0 when fewer than five arguments are given or the fifth is missing; that
            // value goes to the native call.
            double U = -1.0;
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid"; ;
                }

                // CDistrExtendedParams is built only when an argument exists past U. With 6
                // arguments, 6 > 5, so it is built; with 5 it stays null.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    pExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Bound reflection failure returns the object's Error text and skips the
                    // native call.
                    if (!pExtendedParams.ReflectDistribBounds())
                        return pExtendedParams.Error;

                    // The static value is returned only when the fixed twister is allowed and the
                    // extended arguments describe a static value; no output cells are counted
                    // then.
                    if (pExtendedParams.IsAllowedFixedTwister())
                    {
                        if (pExtendedParams.IsStaticValue())
                        {
                            return pExtendedParams.GetStaticValue();
                        }
                    }
                }
            }

            Int32 rows = 1, columns = 1;
            // Fills rows and columns from the evaluation context and returns the cell count; 1
            // means a single-cell formula.
            Int32 rc_len = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            byte ret = 0;
            if (rc_len == 1)
            {
                double rc = 0;
                if (pExtendedParams == null)
                {
                    // Without extended arguments the bounds, minima, maxima and shift are all
                    // passed as null, and idTwister as -1.
                    ret = LantarioThreePointEstimate_Core(out rc, minimum, mode, X, P, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift goes through only when UseShiftValue is set; otherwise null is
                    // passed in its place.
                    ret = LantarioThreePointEstimate_Core(out rc, minimum, mode, X, P, ref U, pExtendedParams.pBoundsMode, pExtendedParams.pMin, pExtendedParams.pMax, pExtendedParams.UseShiftValue ? pExtendedParams.pShift : null, -1, error_buffer);
                    pExtendedParams = null;
                }

                // Error text is taken from the shared buffer, so it must be read before another
                // failing call of this class overwrites it.
                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The order matters: exact double.MaxValue and double.MinValue get the signed
                // infinity markers before is_infinity sends any other infinite value to
                // INFINITE_ALL.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                else
                    return rc;
            }
            else
            {
                // Sized to the cell count that GetOutputCellsCount returned.
                double[] rc = new double[rc_len];

                if (pExtendedParams == null)
                {
                    ret = LantarioThreePointEstimateArray_Core(rc, rc_len, minimum, mode, X, P, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioThreePointEstimateArray_Core(rc, rc_len, minimum, mode, X, P, ref U, pExtendedParams.pBoundsMode, pExtendedParams.pMin, pExtendedParams.pMax, pExtendedParams.UseShiftValue ? pExtendedParams.pShift : null, -1, error_buffer);
                    pExtendedParams = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The grid is filled row by row from rc in order. With rows 3 and columns 2, rc[0]
                // and rc[1] form row 0 and rc[4] and rc[5] form row 2, each passed through
                // Utils.return_distrib_value.
                var result = new DevExpress.Spreadsheet.CellValue[rows, columns];
                int uu = 0;
                for (int ee = 0; ee < rows; ++ee)
                {
                    for (int ii = 0; ii < columns; ++ii)
                        result[ee, ii] = Utils.return_distrib_value(rc[uu++]);
                }
                return result;
            }
        }

        /// <summary>
        /// Gets the name in the specific culture.
        /// </summary>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        string IFunction.GetName(CultureInfo culture)
        {
            // Culture-independent: the same functionName is returned whatever culture is asked
            // for.
            return functionName;
        }
    }
}
