/*
 * Exposes a spreadsheet custom function that reads nu and an optional U, gathers any further
 * arguments into CDistrExtendedParams, and computes its result through a native entry point.
 * Evaluate checks the arguments in order and returns an error string at the first bad one. It may
 * return a static value early from the extended parameters. Otherwise it picks the single-value or
 * array native call from the output cell count that Utils.GetOutputCellsCount reports. A failing
 * native call is reported from a static error buffer that every call of this class shares.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioStudentU : ICustomFunction
    {
        /// <summary>
        /// Argument descriptors returned through IFunction.Parameters; they are filled once in the
        /// constructor and never replaced.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native single-value entry point: it writes the result to rc and returns a byte, where 0
        /// means failure and the error text is then read from error_bufer. U is passed by
        /// reference, so the native side can write to it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        unsafe public static extern byte LantarioStudent_Core(out double rc, double nu, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array variant: it fills rc, sized rc_len, and uses the same failure byte, optional
        /// bounds, shift and twister arguments as the single-value call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        unsafe public static extern byte LantarioStudentArray_Core(double[] rc, int rc_len, double nu, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        private string functionName = "LantarioStudentU";
        /// <summary>
        /// The buffer is static, so every instance and every evaluation share it; after a failing
        /// native call its text is read back at once.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Count of distribution arguments before U: U sits at this index and extended arguments
        /// follow it. With 1, nu is index 0 and U is index 1.
        /// </summary>
        public static Int32 BaseParametersCount = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="LantarioStudentU"/> class.
        /// </summary>
        public LantarioStudentU()
        {
            // Six slots: nu, U, then four optional ones read through CDistrExtendedParams.
            // ConvertEmptyValueToZero is false so an empty cell is not turned into 0, which lets
            // param_is_missing see it.
            functionParameters = new[]
            {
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
        /// Returning false leaves the function non-volatile for the spreadsheet engine.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        unsafe ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? pExtendedParams = null;

            double nu = 0.0;

            if (!Utils.coerce_to_double(parameters[0], ref nu))
                return "Error: nu is not valid";

            // -1.0 is what the native call receives when U is absent or its cell is missing.
            double U = -1.0;
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid"; ;
                }

                // Extended handling starts only past U. With 3 arguments, 3 > 2, so
                // CDistrExtendedParams is built; with 2 it stays null and the native call gets
                // null bounds and shift.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    pExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // A false result ends evaluation with the object's Error text before any
                    // native call.
                    if (!pExtendedParams.ReflectDistribBounds())
                        return pExtendedParams.Error;

                    // Both checks must pass for the early return; the static value then replaces
                    // the native call and output cell counting.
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
            // Gives the number of cells the formula fills, plus their rows and columns, from the
            // evaluation context; 1 selects the single-value path.
            Int32 rc_len = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            byte ret = 0;
            if (rc_len == 1)
            {
                double rc = 0;
                if (pExtendedParams == null)
                {
                    ret = LantarioStudent_Core(out rc, nu, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; idTwister is -1 in
                    // every call here.
                    ret = LantarioStudent_Core(out rc, nu, ref U, pExtendedParams.pBoundsMode, pExtendedParams.pMin, pExtendedParams.pMax, pExtendedParams.UseShiftValue ? pExtendedParams.pShift : null, -1, error_buffer);
                    pExtendedParams = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Exact double.MaxValue and double.MinValue are tested before the general infinity
                // check, so they map to the signed markers rather than INFINITE_ALL.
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
                double[] rc = new double[rc_len];

                if (pExtendedParams == null)
                {
                    ret = LantarioStudentArray_Core(rc, rc_len, nu, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioStudentArray_Core(rc, rc_len, nu, ref U, pExtendedParams.pBoundsMode, pExtendedParams.pMin, pExtendedParams.pMax, pExtendedParams.UseShiftValue ? pExtendedParams.pShift : null, -1, error_buffer);
                    pExtendedParams = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Row-major fill: uu runs across columns within a row. For 2 rows by 3 columns,
                // rc[0..2] go to row 0 and rc[3..5] to row 1, each converted by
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
            // The same name is returned for every culture; the culture argument is not read.
            return functionName;
        }
    }
}
