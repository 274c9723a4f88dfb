/*
 * Exposes LantarioLifetimeExp as a DevExpress custom spreadsheet function that forwards two
 * parameters, a and b, to native code in ModelRisk_CoreForLIB.dll. Evaluate checks a and b,
 * optionally reads U from the third argument, and passes anything after it to
 * CDistrExtendedParams. That object can reject the call or return a static value before any native
 * work. The size of the formula's output range then picks either the scalar or the array entry
 * point. Both entry points write their failure text into a static buffer that every call of this
 * class shares.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Instances carry only the parameter list and name, so evaluations share no per-instance state
    /// beyond those.
    /// </summary>
    public class LantarioLifetimeExp : ICustomFunction
    {
        /// <summary>
        /// Single-value entry point. A zero return is read by Evaluate as failure, with the reason
        /// left in error_bufer. U is marshalled by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioLifetimeExp_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLifetimeExp_Core(out double rc,
                                  double a,
                                  double b,
                                  ref double U,
                                  int[] pBoundsMode = null,
                                  double[] pMin = null,
                                  double[] pMax = null,
                                  double[] pShiftValue = null,
                                  int idTwister = -1,
                                  byte[] error_bufer = null);


        /// <summary>
        /// Fills rc with rc_len values. Evaluate sizes rc to exactly that count.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioLifetimeExpArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLifetimeExpArray_Core(double[] rc,
                                  int rc_len,
                                  double a,
                                  double b,
                                  ref double U,
                                  int[] pBoundsMode = null,
                                  double[] pMin = null,
                                  double[] pMax = null,
                                  double[] pShiftValue = null,
                                  int idTwister = -1,
                                  byte[] error_bufer = null);

        /// <summary>
        /// Shared by all evaluations of this class. Its contents are only meaningful right after a
        /// call that returned zero.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Two required arguments, a and b. This value is also the index of U and the offset from
        /// which CDistrExtendedParams reads.
        /// </summary>
        public static int BaseParametersCount = 2;

        private readonly ParameterInfo[] functionParameters;

        private string functionName = "LantarioLifetimeExp";

        public LantarioLifetimeExp()
        {
            // Seven slots: a and b are required, then U and four further optional arguments.
            // Disabling ConvertEmptyValueToZero lets empty cells be told apart from a real 0.
            functionParameters =
                new ParameterInfo[]
                {
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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
            get { return ParameterType.Scalar; }
        }

        /// <summary>
        /// Marked volatile, so every recalculation reruns Evaluate and requests fresh values from
        /// the native side.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(System.Collections.Generic.IList<ParameterValue> parameters,
                                          EvaluationContext context)
        {
            // Remains null with three or fewer arguments, and the native calls then get null for
            // all four optional arrays.
            CDistrExtendedParams extractor = null;

            double _a = 0, _b = 0;

            // A value that cannot be coerced stops evaluation with an error naming that parameter.
            if (!Utils.coerce_to_double(parameters[0], ref _a))
                return "Error: a is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref _b))
                return "Error: b is not valid";

            // Default -1 is used whenever the third argument is absent or missing.
            double _U = -1;

            // Example: with two arguments nothing here runs. With three, U may be read. With four
            // or more, the extractor is built as well.
            if (!(parameters.Count < (LantarioLifetimeExp.BaseParametersCount + 1)))
            {
                // Effectively tests only Utils.param_is_missing on the third argument, so a blank
                // U does not block the trailing arguments.
                if (parameters.Count < (LantarioLifetimeExp.BaseParametersCount + 1)
                     || !Utils.param_is_missing(parameters[LantarioLifetimeExp.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioLifetimeExp.BaseParametersCount], ref _U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > (LantarioLifetimeExp.BaseParametersCount + 1))
                {
                    // The false argument and the offset BaseParametersCount are passed through
                    // unchanged; how they are used is up to CDistrExtendedParams.
                    extractor = new CDistrExtendedParams(parameters, LantarioLifetimeExp.BaseParametersCount, false);
                    // On failure the extractor's Error text becomes the cell result.
                    if (!extractor.ReflectDistribBounds())
                        return extractor.Error;
                    // If a fixed twister is allowed and the value is static, that value is
                    // returned and the native code is never called.
                    if (extractor.IsAllowedFixedTwister())
                        if (extractor.IsStaticValue())
                            return extractor.GetStaticValue();
                }
            }

            int nrows = 1, ncols = 1;

            // The cell count of the calling range selects between the scalar path and the array
            // path.
            int numel = Utils.GetOutputCellsCount(out nrows, out ncols, ref context);

            byte rc = 0;

            if (numel == 1)
            {
                double result = 0;

                // No extended arguments, so bounds, min, max and shift are all null.
                if (extractor == null)
                {
                    rc = LantarioLifetimeExp_Core(out result, _a, _b, ref _U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift data is sent only when UseShiftValue is true.
                    rc = LantarioLifetimeExp_Core(out result, _a, _b, ref _U,
                                    extractor.pBoundsMode,
                                    extractor.pMin,
                                    extractor.pMax,
                                    extractor.UseShiftValue ? extractor.pShift : null,
                                    -1, error_buffer);
                    extractor = null;
                }

                // Failure returns the text left in error_buffer by the call just made.
                if (rc == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Double.MaxValue and Double.MinValue are matched exactly and shown as the
                // positive and negative infinity markers.
                if (result == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;

                if (result == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;

                // Any remaining infinite value is shown with the unsigned marker INFINITE_ALL.
                if (Utils.is_infinity(result))
                    return Utils.INFINITE_ALL;

                return result;
            }
            else
            {
                // Multi-cell path: the buffer holds numel results from one native call.
                double[] _result = new double[numel];

                if (extractor == null)
                {
                    rc = LantarioLifetimeExpArray_Core(_result, numel, _a, _b, ref _U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioLifetimeExpArray_Core(_result, numel, _a, _b, ref _U,
                        extractor.pBoundsMode,
                        extractor.pMin,
                        extractor.pMax,
                        extractor.UseShiftValue ? extractor.pShift : null,
                        -1, error_buffer);
                    extractor = null;
                }

                if (rc == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Filled row-major. In a 3x2 range, _result[3] goes to row 1, column 1, because
                // index grows by one per column and wraps at ncols.
                DevExpress.Spreadsheet.CellValue[,] output_cellvalue = new DevExpress.Spreadsheet.CellValue[nrows, ncols];

                int index = 0;

                for (int ir = 0; ir < nrows; ir++)
                {
                    // Every element passes through Utils.return_distrib_value. The loops rely on
                    // numel covering nrows * ncols entries.
                    for (int ic = 0; ic < ncols; ic++)
                        output_cellvalue[ir, ic] = Utils.return_distrib_value(_result[index++]);
                }

                return output_cellvalue;
            }
        }

        /// <summary>
        /// The name does not depend on culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
