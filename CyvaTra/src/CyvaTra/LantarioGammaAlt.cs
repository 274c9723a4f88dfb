/*
 * Exposes a volatile spreadsheet function whose six required numeric arguments, three
 * value/probability pairs, are forwarded in declared order to native code, together with an
 * optional U and optional bound and shift arguments. Evaluate coerces each required argument in
 * turn and stops at the first one that fails, returning an error message that names it. It then
 * handles U and the extended arguments. Depending on the number of output cells, it makes one
 * scalar or one array native call and maps the result onto the cell or range. A static error
 * buffer shared by both native calls supplies the error text whenever a call returns zero.
 */
using System.Runtime.InteropServices;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// The engine calls Evaluate, Parameters, ReturnType, Volatile and GetName through the explicit
    /// IFunction implementations. Name is the public view of the same string.
    /// </summary>
    public class LantarioGammaAlt : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar native entry point. The six required arguments follow the same order as the
        /// spreadsheet slots. The result comes back in rc, and a zero return byte is read by the
        /// caller as failure with text in error_bufer. U is by reference and may be changed by the
        /// native side.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGammaAlt_Core([Out] out double rc,
                                                    double value1,
                                                    double probability1,
                                                    double value2,
                                                    double probability2,
                                                    double value3,
                                                    double probability3,
                                                    ref double U,
                                                    int[] pBoundsMode = null,
                                                    double[] pMin = null,
                                                    double[] pMax = null,
                                                    double[] pShiftValue = null,
                                                    int idTwister = -1,
                                                    byte[] error_bufer = null);

        /// <summary>
        /// Array native entry point. It receives a buffer allocated by the caller and its length in
        /// rc_len, plus the same six arguments and optional settings as the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGammaAltArray_Core(double[] rc,
                                                        int rc_len,
                                                        double value1,
                                                        double probability1,
                                                        double value2,
                                                        double probability2,
                                                        double value3,
                                                        double probability3,
                                                        ref double U,
                                                        int[] pBoundsMode = null,
                                                        double[] pMin = null,
                                                        double[] pMax = null,
                                                        double[] pShiftValue = null,
                                                        int idTwister = -1,
                                                        byte[] error_bufer = null);

        /// <summary>
        /// Static, so one buffer is shared by all instances and both entry points. ReturnErrorStr
        /// reads it after a zero native result.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Fixed name reported to the engine for every culture.
        /// </summary>
        string functionName = "LantarioGammaAlt";
        //--------------------
        public static int BaseParametersCount = 6;
        //--------------------
        public string Name => functionName;

        public LantarioGammaAlt()
        {
            // Eleven slots. Indices 0–5 are the required pairs, index 6 is U, and indices 7–10 go
            // to CDistrExtendedParams. ConvertEmptyValueToZero is false on every slot, so blanks
            // are not silently read as 0, which matters for telling a missing U apart from a
            // supplied 0.
            functionParameters = new ParameterInfo[] 
            { 
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Default) { ConvertEmptyValueToZero = false  },//0
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Default) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Default) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Default) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Default) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Default) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
            };
        }
        //---------------------------------------------------------------
        ParameterInfo[] IFunction.Parameters => functionParameters;
        /// <summary>
        /// The declared return type is Number, yet Evaluate can also return text errors, marker
        /// values or a two-dimensional array.
        /// </summary>
        ParameterType IFunction.ReturnType => ParameterType.Number;

        //---------------------------------------------------------------
        bool IFunction.Volatile => true;
        //---------------------------------------------------------------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // This remains null unless at least one argument after U is present. That null check
            // later decides whether the native calls get bound and shift arrays.
            CDistrExtendedParams extended_distrib_parameters = null;

            double value1 = 0;
            // Each required argument is coerced separately. The first failure returns its own
            // message, so with a bad probability2 the cell shows the probability2 error and value3
            // is never read.
            if (!Utils.coerce_to_double(parameters[0], ref value1))
                return "Error: value1 is not valid";
            double probability1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref probability1))
                return "Error: probability1 is not valid";

            double value2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref value2))
                return "Error: value2 is not valid";
            double probability2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref probability2))
                return "Error: probability2 is not valid";

            double value3 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref value3))
                return "Error: value3 is not valid";
            double probability3 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref probability3))
                return "Error: probability3 is not valid";

            // -1.0 is what the native call receives whenever the U slot is absent or reported
            // missing.
            var U = -1.0;
            // With BaseParametersCount = 6, a count of 7 supplies only U. Counts from 8 up to 11
            // also carry extended arguments and reach the inner block.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // The whole argument list and the base count are passed, so the object locates
                    // the arguments after U itself.
                    extended_distrib_parameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failed bound check returns the object's Error text as the cell value
                    // before any native call.
                    if (!extended_distrib_parameters.ReflectDistribBounds())
                        return extended_distrib_parameters.Error;
                    // When a fixed twister is allowed and a static value applies, that value is
                    // returned directly and the native code is skipped.
                    if (extended_distrib_parameters.IsAllowedFixedTwister())
                        if (extended_distrib_parameters.IsStaticValue())
                            return extended_distrib_parameters.GetStaticValue();
                }
            }
            //------------- возвращаемый массив
            int cells_count = Utils.GetOutputCellsCount(out int out_rows, out int out_columns, ref context);

            byte result = 0;
            // For a single output cell, the result is returned as a scalar, not as a 1×1 array.
            if (cells_count == 1)
            {
                double rc = 0;
                if (extended_distrib_parameters == null)
                {
                    // The null arrays and -1 twister equal the declared defaults. error_buffer is
                    // passed explicitly so failures write into the shared buffer.
                    result = LantarioGammaAlt_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set. Otherwise null
                    // goes in its place, the same as when there are no extended parameters at all.
                    result = LantarioGammaAlt_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U,
                                                extended_distrib_parameters.pBoundsMode,
                                                extended_distrib_parameters.pMin,
                                                extended_distrib_parameters.pMax,
                                                extended_distrib_parameters.UseShiftValue ? extended_distrib_parameters.pShift : null,
                                                -1, error_buffer);
                    // This only drops the local reference; the code below in this branch does not
                    // use it.
                    extended_distrib_parameters = null;
                }
                // A zero byte from the native call means failure, and the text in the shared
                // buffer is returned instead of rc.
                if (result == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // The exact extremes double.MaxValue and double.MinValue are matched first, so
                // they get the signed markers and not the generic one.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                // Any other value that is_infinity accepts is reported as INFINITE_ALL.
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }
            //--------------------------------
            var arr_of_doubles = new double[cells_count];
            // The multi-cell path allocates cells_count doubles and fills them with one array
            // native call.
            if (extended_distrib_parameters == null)
            {
                result = LantarioGammaAltArray_Core(arr_of_doubles, cells_count, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                // The same extended arrays, the same shift rule and the same shared error buffer
                // as the scalar call.
                result = LantarioGammaAltArray_Core(arr_of_doubles, cells_count, value1, probability1, value2, probability2, value3, probability3, ref U,
                                                extended_distrib_parameters.pBoundsMode,
                                                extended_distrib_parameters.pMin,
                                                extended_distrib_parameters.pMax,
                                                extended_distrib_parameters.UseShiftValue ? extended_distrib_parameters.pShift : null,
                                                -1, error_buffer);
                extended_distrib_parameters = null;
            }

            // Failure text is read back the same way as on the scalar path.
            if (result == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            //---------------------------------
            var return_array = new CellValue[out_rows, out_columns];
            // index walks the flat buffer in row-major order. In a 3×2 output, slot 4 lands in row
            // 2, column 0.
            int index = 0;
            for (int i = 0; i < out_rows; i++)
            {
                // Each element goes through return_distrib_value. The scalar path instead applies
                // its own marker checks.
                for (int j = 0; j < out_columns; j++)
                    return_array[i, j] = Utils.return_distrib_value(arr_of_doubles[index++]);
            }

            // The CellValue[,] is returned as the ParameterValue result for the whole output
            // range.
            return return_array;
        }
        //---------------------------------------------------------------
        string IFunction.GetName(CultureInfo culture)
        {
            // The culture is ignored, so the name is the same in every locale.
            return functionName;
        }
    }

}
