/*
 * Exposes a spreadsheet function that passes two numeric arguments, nu1 and nu2, with an optional
 * U and optional extension arguments, to the native core in ModelRisk_CoreForLIB.dll. Evaluate
 * checks the arguments in order and returns a text result at the first one that fails to coerce.
 * When extensions are present, CDistrExtendedParams can reject the bounds or provide a fixed value
 * that skips native code. The size of the output range then selects the scalar or array export.
 * All calls share one static error buffer for failure messages.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioF : ICustomFunction
    {
        /// <summary>
        /// Two required descriptors for nu1 and nu2, followed by five optional ones: U at index 2
        /// and four extension slots read from the parameter list by CDistrExtendedParams.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioF";

        /// <summary>
        /// Offset of U and the start index handed to CDistrExtendedParams. With 2, extensions are
        /// built only when four or more arguments are supplied.
        /// </summary>
        public static int BaseParametersCount = 2;

        /// <summary>
        /// Scalar export. The status byte is zero on failure, in which case the message is read
        /// from the buffer passed as error_bufer. The result is returned through rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioF_Core(out double rc, double nu1, double nu2, ref double U,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array export. It fills rc_len values of rc in one native call, with the same status byte
        /// convention.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioFArray_Core(double[] rc, int rc_len, double nu1, double nu2, ref double U,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        public LantarioF() : base()
        {
            // With ConvertEmptyValueToZero false on every descriptor, blank cells reach Evaluate
            // as missing values, so a blank U is skipped instead of read as 0.
            this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
                    { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required)
                    { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                    { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                    { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                    { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                    { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                    { ConvertEmptyValueToZero = false }
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        /// <summary>
        /// Volatile: recalculated on every sheet recalculation, so the core is asked again each
        /// time.
        /// </summary>
        bool IFunction.Volatile => true;

        /// <summary>
        /// Static and shared by all evaluations of LantarioF. Core calls can overwrite it, and
        /// ReturnErrorStr reads it after a zero status.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams mr_extensions = null;

            // get the distribution parameters
            double nu1 = 0.0;
            // Example: a text value in the first argument returns "Error: nu1 is not valid" before
            // nu2 is examined.
            if (!Utils.coerce_to_double(parameters[0], ref nu1))
                return "Error: nu1 is not valid";

            double nu2 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref nu2))
                return "Error: nu2 is not valid";

            // Default -1.0 is what the core gets when U is absent or blank. It is passed by ref
            // and may be changed by the core.
            double U = -1.0;
            if ((parameters.Count >= (BaseParametersCount + 1)))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // get extensions
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    mr_extensions = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Rejected bounds end evaluation with the extension object's Error string.
                    if (!mr_extensions.ReflectDistribBounds())
                        return mr_extensions.Error;

                    // check if distribution is fixed and set static to static result
                    if (mr_extensions.IsAllowedFixedTwister())
                        if (mr_extensions.IsStaticValue())
                            return mr_extensions.GetStaticValue();
                }
            }

            int row_count = 1;
            int col_count = 1;
            // Rows and columns shape the returned array, and the total alone decides between the
            // scalar and array branches.
            int total_cells_count = Utils.GetOutputCellsCount(out row_count, out col_count, ref context);

            byte error = 0;
            if (total_cells_count == 1)
            {
                double x = 0.0;
                // The plain call sends null arrays. The extended call sends bounds mode, min and
                // max, and pShift only if UseShiftValue is set. idTwister is always -1 here.
                if (mr_extensions == null)
                {
                    // call CORE
                    error = LantarioF_Core(out x, nu1, nu2, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // call CORE with extensions
                    error = LantarioF_Core(out x, nu1, nu2, ref U, mr_extensions.pBoundsMode, mr_extensions.pMin,
                        mr_extensions.pMax, (mr_extensions.UseShiftValue ? mr_extensions.pShift : null), -1,
                        error_buffer);
                    mr_extensions = null;
                }

                // A zero status returns the buffered message. double.MaxValue and double.MinValue
                // are treated as sentinels for the positive and negative infinity constants, any
                // other infinity becomes INFINITE_ALL, and other values are returned as numbers.
                if (error == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (x == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (x == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(x))
                    return Utils.INFINITE_ALL;
                else
                    return x;
            }
            else
            {
                // Length matches total_cells_count, which is also given to the core as rc_len.
                double[] x = new double[total_cells_count];

                if (mr_extensions == null)
                {
                    // call CORE array
                    error = LantarioFArray_Core(x, total_cells_count, nu1, nu2, ref U, null, null, null, null, -1,
                        error_buffer);
                }
                else
                {
                    // call CORE array with extensions
                    error = LantarioFArray_Core(x, total_cells_count, nu1, nu2, ref U, mr_extensions.pBoundsMode,
                        mr_extensions.pMin, mr_extensions.pMax,
                        (mr_extensions.UseShiftValue ? mr_extensions.pShift : null), -1,
                        error_buffer);
                    mr_extensions = null;
                }

                if (error == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // prepare distribution array result
                    CellValue[,] retArr = new CellValue[row_count, col_count];
                    // Copies x into the range row by row. For a 2 by 2 range, x[0] and x[1] go to
                    // row 0, and x[2] and x[3] go to row 1. The loop consumes row_count times
                    // col_count values, so that product must not exceed total_cells_count.
                    int index = 0;
                    for (int i = 0; i < row_count; i++)
                    {
                        for (int j = 0; j < col_count; j++)
                            retArr[i, j] = Utils.return_distrib_value(x[index++]);
                    }

                    return retArr;
                }
            }
        }

        /// <summary>
        /// Returns the fixed function name whatever the culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
