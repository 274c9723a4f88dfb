/*
 * Implements two spreadsheet functions, LantarioInvGaussU and LantarioInvHypergeoU, each of which
 * passes its numeric arguments, an optional U and optional bounds and twister arguments to its own
 * pair of native entry points. Both classes follow the same path through Evaluate. Leading
 * arguments are turned into doubles, and trailing ones may become a CDistrExtendedParams that can
 * reject them or return a static value. The count of output cells in the evaluation context then
 * picks the scalar or the array native call. Each class keeps its own static error buffer, read
 * only after a native call reports failure. The classes differ only in how many leading arguments
 * come before U (two or three) and in the native functions they call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using HelpMarkup;


namespace CyvaTra
{
    /// <summary>
    /// DEVEXPRESS FUNCTION - LantarioInvGaussU(mu, lambda [, U] [, Bounds] [, twister])
    /// </summary>
    public class LantarioInvGaussU : ICustomFunction
    {
        /// <summary>
        /// Two leading arguments (mu, lambda), so U sits at index 2 and CDistrExtendedParams reads
        /// bounds and twister arguments from index 3 onward; being public, static and writable,
        /// changing it moves all of those indexes.
        /// </summary>
        public static int BaseParametersCount = 2;
        string functionName = "LantarioInvGaussU";
        private readonly ParameterInfo[] functionParameters;
        public LantarioInvGaussU()
        {
            // ConvertEmptyValueToZero = false on every slot keeps a blank cell distinct from 0,
            // which the missing-U check in Evaluate depends on.
            functionParameters = new ParameterInfo[]
            {
                 new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},


                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},

                 new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                  new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                  new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                  new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        /// <summary>
        /// Scalar native call: a returned byte of 0 signals failure and leaves a message in
        /// error_bufer; otherwise rc holds the result. Null bound arrays with idTwister -1 request
        /// an unbounded result.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioInvGauss_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvGauss_Core(out double rc, double mu, double lambda, ref double U,
                                    int[] pBoundsMode = null,
                                    double[] pMin = null,
                                    double[] pMax = null,
                                    double[] pShiftValue = null,
                                    int idTwister = -1,
                                    byte[] error_bufer = null);

        /// <summary>
        /// Array native call: fills rc_len entries of the caller-owned rc with the same status and
        /// error buffer rules as the scalar call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioInvGaussArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvGaussArray_Core(double[] rc, int rc_len, double mu, double lambda, ref double U,
                                    int[] pBoundsMode = null,
                                    double[] pMin = null,
                                    double[] pMax = null,
                                    double[] pShiftValue = null,
                                    int idTwister = -1,
                                    byte[] error_bufer = null);

        /// <summary>
        /// Shared by every instance and call of LantarioInvGaussU; a later native call may
        /// overwrite it, so the message is read right after the failing call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        /// <summary>
        /// Declaring an array return type lets Evaluate return a plain number, an error string or a
        /// CellValue[,].
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Remains null when no arguments follow U; null routes both native calls to the form
            // with no bound or shift arrays.
            CDistrExtendedParams pe = null;

            double p1 = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref p1))
                return "Error: mu is not valid";

            double p2 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref p2))
                return "Error: lambda is not valid";

            // Default for U when it is absent or blank; the native call receives it by ref.
            double p3 = -1.0;

            if (parameters.Count >= BaseParametersCount + 1) // there are optional parameters
            {
                // A blank U is accepted and keeps -1.0, so bounds or a twister can be given
                // without a U.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref p3))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1) // <--- bounds or twister are used
                {
                    // Reached only with more than three arguments; if ReflectDistribBounds fails,
                    // pe.Error is the cell result and no native call is made.
                    pe = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pe.ReflectDistribBounds())
                        return pe.Error;

                    // When a fixed twister is allowed and the value is static, pe supplies the
                    // result and native code is skipped.
                    if (pe.IsAllowedFixedTwister())
                        if (pe.IsStaticValue())
                            return pe.GetStaticValue();
                }
            }

            int rows;
            int columns;
            // calc_count is the number of cells the formula spans; rows and columns come back with
            // it and shape the output grid.
            int calc_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            byte return_code = 0;

            if (calc_count == 1)
            {
                double retv;
                if (pe == null)
                {
                    return_code = LantarioInvGauss_Core(out retv, p1, p2, ref p3, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pe.pShift is sent only when pe.UseShiftValue is true, otherwise null;
                    // idTwister stays -1.
                    return_code = LantarioInvGauss_Core(out retv, p1, p2, ref p3, pe.pBoundsMode, pe.pMin, pe.pMax, (pe.UseShiftValue ? pe.pShift : null), -1, error_buffer);
                    pe = null;
                }

                // Status 0 means the message in error_buffer is returned; on success,
                // double.MaxValue and double.MinValue map to the positive and negative infinity
                // markers, then any other infinity maps to INFINITE_ALL.
                if (return_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (retv == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (retv == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(retv))
                    return Utils.INFINITE_ALL;
                else
                    return retv;
            }
            else // array function output
            {
                // Exactly calc_count slots, matching the rc_len given to the native call.
                double[] rc = new double[calc_count];

                if (pe == null)
                {
                    return_code = LantarioInvGaussArray_Core(rc, calc_count, p1, p2, ref p3, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    return_code = LantarioInvGaussArray_Core(rc, calc_count, p1, p2, ref p3, pe.pBoundsMode, pe.pMin, pe.pMax, (pe.UseShiftValue ? pe.pShift : null), -1, error_buffer);
                    pe = null;
                }

                if (return_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Row-major fill: with 3 rows and 2 columns, k runs 0..5 and rc[3] goes to
                    // [1,1]; rows*columns values are read, so calc_count must equal that product.
                    // Values pass through Utils.return_distrib_value.
                    CellValue[,] retv = new CellValue[rows, columns];

                    int k = 0;
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < columns; j++)
                            retv[i, j] = Utils.return_distrib_value(rc[k++]);

                    }

                    return retv;
                }

            }
        }

        /// <summary>
        /// Culture does not change the name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

    }

    /// <summary>
    /// DEVEXPRESS FUNCTION - LantarioInvHypergeoU(s, D, M [, U] [, Bounds] [, twister])
    /// </summary>
    public class LantarioInvHypergeoU : ICustomFunction
    {
        /// <summary>
        /// Three leading arguments (s, D, M), so U is at index 3 and bounds and twister arguments
        /// start at index 4; the field is public, static and writable, so changing it moves those
        /// indexes.
        /// </summary>
        public static int BaseParametersCount = 3;
        string functionName = "LantarioInvHypergeoU";
        private readonly ParameterInfo[] functionParameters;
        public LantarioInvHypergeoU()
        {
            // The slots follow the order Evaluate reads them; ConvertEmptyValueToZero = false lets
            // a blank U be seen as missing instead of 0.
            functionParameters = new ParameterInfo[]
            {
                 new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},

                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},

                 new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                  new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                  new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                  new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        /// <summary>
        /// Returns 0 on failure with the message in error_bufer, nonzero with rc set on success;
        /// null bounds and idTwister -1 request an unbounded result.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioInvHypergeo_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvHypergeo_Core(out double rc, double s, double D, double M, ref double U,
                                    int[] pBoundsMode = null,
                                    double[] pMin = null,
                                    double[] pMax = null,
                                    double[] pShiftValue = null,
                                    int idTwister = -1,
                                    byte[] error_bufer = null);

        /// <summary>
        /// Array form: the caller allocates rc and passes its length as rc_len; status and error
        /// reporting match the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioInvHypergeoArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvHypergeoArray_Core(double[] rc, int rc_len, double s, double D, double M, ref double U,
                                    int[] pBoundsMode = null,
                                    double[] pMin = null,
                                    double[] pMax = null,
                                    double[] pShiftValue = null,
                                    int idTwister = -1,
                                    byte[] error_bufer = null);

        /// <summary>
        /// One buffer for all LantarioInvHypergeoU instances and calls, separate from the
        /// LantarioInvGaussU buffer; its contents matter only straight after a failed native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Null until more than four arguments are seen; while null, the native calls get no
            // bound or shift arrays.
            CDistrExtendedParams pe = null;

            double p1 = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref p1))
                return "Error: s is not valid";

            double p2 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref p2))
                return "Error: D is not valid";

            double p3 = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref p3))
                return "Error: M is not valid";

            // -1.0 stands for U when it is omitted or blank, and is passed by ref.
            double p4 = -1.0;

            if (parameters.Count >= BaseParametersCount + 1) // there are optional parameters
            {
                // Skipping a blank U rather than failing lets bounds or a twister follow an empty
                // U slot.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref p4))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1) // <--- bounds or twister are used
                {
                    // With more than four arguments, pe parses the bounds and twister arguments
                    // from index 4; if ReflectDistribBounds fails, its Error text becomes the
                    // result.
                    pe = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pe.ReflectDistribBounds())
                        return pe.Error;

                    // Both conditions must hold to return pe.GetStaticValue() and skip native
                    // code.
                    if (pe.IsAllowedFixedTwister())
                        if (pe.IsStaticValue())
                            return pe.GetStaticValue();
                }
            }

            int rows;
            int columns;
            // A single output cell selects the scalar call; otherwise rows and columns describe
            // the grid to fill.
            int calc_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            byte return_code = 0;

            if (calc_count == 1)
            {
                double retv;
                if (pe == null)
                {
                    return_code = LantarioInvHypergeo_Core(out retv, p1, p2, p3, ref p4, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift values go only when pe.UseShiftValue is set; the twister id sent is
                    // always -1.
                    return_code = LantarioInvHypergeo_Core(out retv, p1, p2, p3, ref p4, pe.pBoundsMode, pe.pMin, pe.pMax, (pe.UseShiftValue ? pe.pShift : null), -1, error_buffer);
                    pe = null;
                }

                // Status 0 returns the message from error_buffer; otherwise the double.MaxValue
                // and double.MinValue sentinels and any infinity become marker strings before a
                // finite value is returned.
                if (return_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (retv == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (retv == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(retv))
                    return Utils.INFINITE_ALL;
                else
                    return retv;
            }
            else // array function output
            {
                // calc_count slots, the same number passed as rc_len.
                double[] rc = new double[calc_count];

                if (pe == null)
                {
                    return_code = LantarioInvHypergeoArray_Core(rc, calc_count, p1, p2, p3, ref p4, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    return_code = LantarioInvHypergeoArray_Core(rc, calc_count, p1, p2, p3, ref p4, pe.pBoundsMode, pe.pMin, pe.pMax, (pe.UseShiftValue ? pe.pShift : null), -1, error_buffer);
                    pe = null;
                }

                if (return_code == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Filled row-major from rc with k = i*columns + j, e.g. 2 rows by 2 columns
                    // puts rc[2] at [1,0]; this reads rows*columns entries, so calc_count must
                    // equal that product.
                    CellValue[,] retv = new CellValue[rows, columns];

                    int k = 0;
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < columns; j++)
                            retv[i, j] = Utils.return_distrib_value(rc[k++]);

                    }

                    return retv;
                }

            }
        }

        /// <summary>
        /// Same name for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
