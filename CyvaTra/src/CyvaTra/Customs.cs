/*
 * Three DevExpress spreadsheet functions, each of which passes its cell arguments to a native
 * routine in ModelRisk_CoreForLIB.dll and turns the result into a number or a filled output range.
 * Each class gives its name and argument list to the engine through ICustomFunction, and Evaluate
 * does the work. Evaluate coerces the leading numeric arguments, reads the optional U (default
 * -1.0), and builds CDistrExtendedParams from any arguments after U. It then asks Utils how many
 * cells the formula covers and calls either the scalar or the array entry point, passing a
 * per-class static error buffer that Utils.ReturnErrorStr reads when the call returns 0. The
 * classes differ only in their leading arguments and native entry points.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    ///////////////// ZIBetaNegBinU ////////////////////
    public class LantarioZIBetaNegBinU : ICustomFunction
    {
        /// <summary>
        /// Argument layout given to the engine: nine numeric slots, with s, alpha, beta and pi at
        /// positions 0–3, U at position 4, and the values read by CDistrExtendedParams at positions
        /// 5–8. Only the last four carry ParameterAttributes.Optional.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar entry point. It writes one value into rc and returns a byte that Evaluate treats
        /// as failure when it is 0, after which the message is read from the buffer passed as
        /// error_bufer. The nullable arrays default to null, so bounds and shift can be left out.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaNegBin_Core(out double rc, double s, double alpha, double beta, double pi, ref double U, Int32[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null,
            double[]? pShiftValue = null, Int32 idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array entry point. SizeParamIndex = 1 tells the marshaller that rc_len, the second
        /// argument, is the element count of rc, and [Out] copies the filled values back into the
        /// managed array. Evaluate passes the array's own length as rc_len.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaNegBinArray_Core([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] rc, Int32 rc_len, double s, double alpha, double beta, double pi, ref double U, Int32[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null,
            double[]? pShiftValue = null, Int32 idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Returned by both Name and GetName, so the formula has the same name in every culture.
        /// </summary>
        string functionName = "LantarioZIBetaNegBinU";

        public LantarioZIBetaNegBinU()
        {
            // ConvertEmptyValueToZero = false on every slot keeps an empty argument from arriving
            // as 0. This is what lets Evaluate's param_is_missing check tell an omitted U apart
            // from U = 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /// <summary>
        /// Implements the <see cref="IFunction.Name"/> property.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.Parameters"/> property.
        /// </summary>
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.ReturnType"/> property.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.Volatile"/> property.
        /// </summary>
        bool IFunction.Volatile
        {
            // Non-volatile, so the engine recalculates the formula only when its inputs change,
            // not on every recalculation of the sheet.
            get { return false; }
        }

        /// <summary>
        /// Index of U in the argument list and also the number of leading distribution arguments.
        /// Evaluate reads U at this index and hands the same index to CDistrExtendedParams. It is
        /// public static and not readonly, so changing it changes how every later call splits the
        /// arguments.
        /// </summary>
        public static int BaseParametersCount = 4;

        /// <summary>
        /// Shared by all instances and calls of this class. Every native call receives this buffer,
        /// and Utils.ReturnErrorStr reads it only after a call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Implements the <see cref="IFunction.Evaluate"/> method.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distr_additional_params = null;

            Double s = 0.0;
            // The required arguments are coerced in order, and the first one that fails ends the
            // call with text naming it. The returned string becomes the cell's value through
            // ParameterValue's implicit conversion, even though ReturnType says Number.
            if (!Utils.coerce_to_double(parameters[0], ref s)) return "Error: s is not valid";

            Double alpha = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";

            Double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";

            Double pi = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref pi)) return "Error: pi is not valid";

            // -1.0 is the value the native call receives when U is omitted, left empty, or the
            // list ends before index 4.
            Double U = -1.0; //U is optional parameter

            // Example: =LantarioZIBetaNegBinU(2, 3, 4, 0.1) has four arguments, so this block is
            // skipped and U stays -1.0. A fifth argument makes U readable, and six or more also
            // build the extended parameters.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // An empty U slot is treated like an omitted one, so the default survives when
                // later extended arguments need a placeholder at position 4.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }
                // or extended params:
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // ReflectDistribBounds must succeed before the bounds, min, max and shift
                    // arrays are passed to the native call. If it fails, its Error text becomes
                    // the cell result.
                    distr_additional_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distr_additional_params.ReflectDistribBounds()) return distr_additional_params.Error;

                    // When both checks pass, GetStaticValue supplies the result and no native
                    // routine runs. On this path the output shape from GetOutputCellsCount is
                    // never consulted.
                    if (distr_additional_params.IsAllowedFixedTwister())
                        if (distr_additional_params.IsStaticValue()) return distr_additional_params.GetStaticValue();
                }
            }

            Int32 cols, rows;
            // Number of cells the formula covers, with the range's rows and cols returned through
            // the out arguments. One cell takes the scalar path and anything larger takes the
            // array path.
            var result_array_elements = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte isOk;

            if (result_array_elements == 1)
            {
                Double tmp_value;
                if (distr_additional_params == null)
                {
                    // With no extended arguments, every optional native argument is null.
                    // idTwister is given as -1, its declared default, because the arguments are
                    // positional and error_buffer comes after it.
                    isOk = LantarioZIBetaNegBin_Core(out tmp_value, s, alpha, beta, pi, ref U,
                        null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is sent only when UseShiftValue is set; otherwise null goes
                    // in its place and pShift is not passed.
                    isOk = LantarioZIBetaNegBin_Core(out tmp_value, s, alpha, beta, pi, ref U,
                        distr_additional_params.pBoundsMode, distr_additional_params.pMin, distr_additional_params.pMax, 
                        distr_additional_params.UseShiftValue ? distr_additional_params.pShift : null,
                        -1, error_buffer);
                    distr_additional_params = null;
                }

                // The exact comparisons run before is_infinity, so a result equal to
                // Double.MaxValue (1.7976931348623157E+308) is reported as INFINITE_POSITIVE and
                // Double.MinValue as INFINITE_NEGATIVE. Other values that is_infinity accepts
                // become INFINITE_ALL, and any remaining result is returned as a plain number.
                if (isOk == 0) return Utils.ReturnErrorStr(ref error_buffer);
                else
                    if ((tmp_value == Double.MaxValue)) return Utils.INFINITE_POSITIVE;
                    else if ((tmp_value == Double.MinValue)) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(tmp_value)) return Utils.INFINITE_ALL;
                    else return tmp_value;
            }
            else
            {
                // Sized from result_array_elements and passed to the native call with that same
                // length, so the marshaller copies back exactly this many values.
                Double[] data_values = new Double[result_array_elements];
                if (distr_additional_params == null)
                {
                    isOk = LantarioZIBetaNegBinArray_Core(data_values, result_array_elements, s, alpha, beta, pi, ref U,
                        null, null, null, null, -1, error_buffer);
                }
                else
                {
                    isOk = LantarioZIBetaNegBinArray_Core(data_values, result_array_elements, s, alpha, beta, pi, ref U,
                        distr_additional_params.pBoundsMode, distr_additional_params.pMin, distr_additional_params.pMax, 
                        distr_additional_params.UseShiftValue ? distr_additional_params.pShift : null, 
                        -1, error_buffer);
                    distr_additional_params = null;
                }

                if (isOk == 0) return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // Fills the output row by row: for a 2×3 range, indexes 0–2 go to row 0 and
                    // 3–5 to row 1. The loop reads rows × cols values, so the count from
                    // GetOutputCellsCount has to equal rows × cols for every read to stay inside
                    // data_values.
                    CellValue[,] tmp_result = new CellValue[rows, cols];
                    int index = 0;
                    for (int row = 0; row < rows; ++row)
                    {
                        // Each array element is converted by Utils.return_distrib_value, while the
                        // single-cell path applies its sentinel checks inline.
                        for (int column = 0; column < cols; ++column) tmp_result[row, column] = Utils.return_distrib_value(data_values[index++]);
                    }
                    return tmp_result;
                }
            }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.GetName"/> method.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    ///////////////// ZIBinomialU ////////////////////
    public class LantarioZIBinomialU : ICustomFunction
    {
        /// <summary>
        /// Eight slots here: n, p and pi at 0–2, U at 3, and the four values for
        /// CDistrExtendedParams at 4–7. Only the last four are marked Optional.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar core with the same byte-status and error-buffer contract as the other classes,
        /// taking n, p and pi ahead of U.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBinomial_Core(out double rc, double n, double p, double pi, ref double U, Int32[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null,
            double[]? pShiftValue = null, Int32 idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array variant, where rc_len supplies rc's length to the marshaller through
        /// SizeParamIndex = 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBinomialArray_Core([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] rc, Int32 rc_len, double n, double p, double pi, ref double U, Int32[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null,
            double[]? pShiftValue = null, Int32 idTwister = -1, byte[]? error_bufer = null);

        string functionName = "LantarioZIBinomialU";

        public LantarioZIBinomialU()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /// <summary>
        /// Implements the <see cref="IFunction.Name"/> property.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.Parameters"/> property.
        /// </summary>
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.ReturnType"/> property.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.Volatile"/> property.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Three leading arguments, so U sits at index 3 and the extended arguments start after it.
        /// This value has to stay in step with the slot list built in the constructor.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// A static buffer separate from those of the other two classes, shared by every
        /// LantarioZIBinomialU call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Implements the <see cref="IFunction.Evaluate"/> method.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distr_additional_params = null;

            Double n = 0.0;
            // No range is checked here, only that each value coerces to a number.
            if (!Utils.coerce_to_double(parameters[0], ref n)) return "Error: n is not valid";

            Double p = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref p)) return "Error: p is not valid";

            Double pi = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref pi)) return "Error: pi is not valid";

            Double U = -1.0; //U is optional parameter
            // Example: =LantarioZIBinomialU(10, 0.3, 0.2, 0.5) has four arguments, which meets
            // BaseParametersCount + 1, so U = 0.5 is read. The count is not above 4, so no
            // CDistrExtendedParams is built.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }
                // or extended params:
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built with index 3, the position of U in this function, rather than the 4
                    // used by the other two classes.
                    distr_additional_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distr_additional_params.ReflectDistribBounds()) return distr_additional_params.Error;

                    if (distr_additional_params.IsAllowedFixedTwister())
                        if (distr_additional_params.IsStaticValue()) return distr_additional_params.GetStaticValue();
                }

            }

            Int32 cols, rows;
            // rows and cols are filled here and used only when the array path builds the CellValue
            // grid.
            var result_array_elements = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte isOk;

            if (result_array_elements == 1)
            {
                Double tmp_value;
                if (distr_additional_params == null)
                {
                    isOk = LantarioZIBinomial_Core(out tmp_value, n, p, pi, ref U,
                        null, null, null, null, -1, error_buffer);
                }
                else
                {
                    isOk = LantarioZIBinomial_Core(out tmp_value, n, p, pi, ref U,
                        distr_additional_params.pBoundsMode, distr_additional_params.pMin, distr_additional_params.pMax, 
                        distr_additional_params.UseShiftValue ? distr_additional_params.pShift : null, 
                        -1, error_buffer);
                    distr_additional_params = null;
                }

                // A 0 status returns the buffer's message as text. Otherwise the same sentinel
                // mapping applies as in the other classes: Double.MaxValue, then Double.MinValue,
                // then is_infinity, then the plain value.
                if (isOk == 0) return Utils.ReturnErrorStr(ref error_buffer);
                else
                    if ((tmp_value == Double.MaxValue)) return Utils.INFINITE_POSITIVE;
                    else if ((tmp_value == Double.MinValue)) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(tmp_value)) return Utils.INFINITE_ALL;
                    else return tmp_value;
            }
            else
            {
                Double[] data_values = new Double[result_array_elements];
                if (distr_additional_params == null)
                {
                    // Same argument order as the scalar call, with the output array and its length
                    // placed first.
                    isOk = LantarioZIBinomialArray_Core(data_values, result_array_elements, n, p, pi, ref U,
                        null, null, null, null, -1, error_buffer);
                }
                else
                {
                    isOk = LantarioZIBinomialArray_Core(data_values, result_array_elements, n, p, pi, ref U,
                        distr_additional_params.pBoundsMode, distr_additional_params.pMin, distr_additional_params.pMax, 
                        distr_additional_params.UseShiftValue ? distr_additional_params.pShift : null,
                        -1, error_buffer);
                    distr_additional_params = null;
                }

                if (isOk == 0) return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // For a 4×1 column range, the four values go to rows 0–3 of column 0 in the
                    // order the native call wrote them.
                    CellValue[,] tmp_result = new CellValue[rows, cols];
                    int index = 0;
                    for (int row = 0; row < rows; ++row)
                    {
                        for (int column = 0; column < cols; ++column) tmp_result[row, column] = Utils.return_distrib_value(data_values[index++]);
                    }
                    return tmp_result;
                }
            }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.GetName"/> method.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    ///////////////// ZIDelaporteU ////////////////////
    public class LantarioZIDelaporteU : ICustomFunction
    {
        /// <summary>
        /// Nine slots: alpha, beta, lambda and pi at 0–3, U at 4, and the extended values at 5–8.
        /// Only the last four are Optional.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar core taking alpha, beta, lambda and pi in the order the user enters them,
        /// followed by U by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIDelaporte_Core(out double rc, double alpha, double beta, double lambda, double pi, ref double U, Int32[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null,
            double[]? pShiftValue = null, Int32 idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array core whose rc length comes from rc_len through SizeParamIndex = 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIDelaporteArray_Core([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] rc, Int32 rc_len, double alpha, double beta, double lambda, double pi, ref double U, Int32[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null,
            double[]? pShiftValue = null, Int32 idTwister = -1, byte[]? error_bufer = null);

        string functionName = "LantarioZIDelaporteU";

        public LantarioZIDelaporteU()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /// <summary>
        /// Implements the <see cref="IFunction.Name"/> property.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.Parameters"/> property.
        /// </summary>
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.ReturnType"/> property.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.Volatile"/> property.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Same split as LantarioZIBetaNegBinU: four leading arguments and U at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;

        /// <summary>
        /// This class's own static buffer, shared by every LantarioZIDelaporteU call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Implements the <see cref="IFunction.Evaluate"/> method.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distr_additional_params = null;

            Double alpha = 0.0;
            // Coercion order is alpha, beta, lambda, pi, so when several arguments are bad the
            // message names only the first.
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: alpha is not valid";

            Double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref beta)) return "Error: beta is not valid";

            Double lambda = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref lambda)) return "Error: lambda is not valid";

            Double pi = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref pi)) return "Error: pi is not valid";

            Double U = -1.0; //U is optional parameter

            // Example: six arguments (alpha, beta, lambda, pi, U and one extended argument) give a
            // count of 6, which is above BaseParametersCount + 1 = 5. So U is read and
            // CDistrExtendedParams is built with index 4.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }
                // or extended params:
                if (parameters.Count > BaseParametersCount + 1)
                {
                    distr_additional_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distr_additional_params.ReflectDistribBounds()) return distr_additional_params.Error;

                    // A passing pair of checks returns GetStaticValue straight away, before any
                    // output-cell count or native call.
                    if (distr_additional_params.IsAllowedFixedTwister())
                        if (distr_additional_params.IsStaticValue()) return distr_additional_params.GetStaticValue();
                }
            }

            Int32 cols, rows;
            // A single-cell formula gives 1 and takes the scalar branch; a 3×2 range gives the
            // array branch with rows 3 and cols 2.
            var result_array_elements = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte isOk;

            if (result_array_elements == 1)
            {
                Double tmp_value;
                if (distr_additional_params == null)
                {
                    isOk = LantarioZIDelaporte_Core(out tmp_value, alpha, beta, lambda, pi, ref U,
                        null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The bound, min and max arrays come from CDistrExtendedParams after
                    // ReflectDistribBounds has succeeded. The shift array is included only when
                    // UseShiftValue is set.
                    isOk = LantarioZIDelaporte_Core(out tmp_value, alpha, beta, lambda, pi, ref U,
                        distr_additional_params.pBoundsMode, distr_additional_params.pMin, distr_additional_params.pMax, 
                        distr_additional_params.UseShiftValue ? distr_additional_params.pShift : null,
                        -1, error_buffer);
                    distr_additional_params = null;
                }

                // On a 0 status, ReturnErrorStr turns the shared buffer's contents into the cell's
                // text.
                if (isOk == 0) return Utils.ReturnErrorStr(ref error_buffer);
                else
                    if ((tmp_value == Double.MaxValue)) return Utils.INFINITE_POSITIVE;
                    else if ((tmp_value == Double.MinValue)) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(tmp_value)) return Utils.INFINITE_ALL;
                    else return tmp_value;
            }
            else
            {
                Double[] data_values = new Double[result_array_elements];
                if (distr_additional_params == null)
                {
                    isOk = LantarioZIDelaporteArray_Core(data_values, result_array_elements, alpha, beta, lambda, pi, ref U,
                        null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Extended arrays are passed exactly as in the scalar branch, with the output
                    // array and its length in front.
                    isOk = LantarioZIDelaporteArray_Core(data_values, result_array_elements, alpha, beta, lambda, pi, ref U,
                        distr_additional_params.pBoundsMode, distr_additional_params.pMin, distr_additional_params.pMax,
                        distr_additional_params.UseShiftValue ? distr_additional_params.pShift : null,
                        -1, error_buffer);
                    distr_additional_params = null;
                }

                if (isOk == 0) return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // For a 3×2 range, data_values[0] and [1] fill row 0, [2] and [3] fill row 1,
                    // and [4] and [5] fill row 2.
                    CellValue[,] tmp_result = new CellValue[rows, cols];
                    int index = 0;
                    for (int row = 0; row < rows; ++row)
                    {
                        for (int column = 0; column < cols; ++column) tmp_result[row, column] = Utils.return_distrib_value(data_values[index++]);
                    }
                    return tmp_result;
                }
            }
        }

        /// <summary>
        /// Implements the <see cref="IFunction.GetName"/> method.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // The culture argument is ignored, so localized sheets see the same name as Name.
            return functionName;
        }
    }
}
