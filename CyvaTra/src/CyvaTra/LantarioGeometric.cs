/*
 * Exposes a volatile spreadsheet function with one required argument p, an optional U and optional
 * bound and shift arguments, all passed to native code that returns either one value or an array.
 * Evaluate coerces p, handles U and then the extended arguments, which may supply a static value
 * without calling native code. It chooses the scalar or array entry point from the size of the
 * calling range. A static error buffer shared by both entry points supplies the error text
 * whenever a native call returns zero.
 */
using System.Runtime.InteropServices;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// Reached by the engine through the explicit IFunction members. Name and GetName give the same
    /// fixed string.
    /// </summary>
    public class LantarioGeometric : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar native entry point. The caller treats a zero return as failure with error text in
        /// error_bufer. U is passed by reference, so its value may be changed by the call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGeometric_Core([Out] out double rc,
                                                    double p,
                                                    ref double U,
                                                    int[] pBoundsMode = null,
                                                    double[] pMin = null,
                                                    double[] pMax = null,
                                                    double[] pShiftValue = null,
                                                    int idTwister = -1,
                                                    byte[] error_bufer = null);

        /// <summary>
        /// Array native entry point. It takes a caller-allocated buffer and its length, followed by
        /// the same arguments as the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGeometricArray_Core(double[] rc,
                                                        int rc_len,
                                                        double p,
                                                        ref double U,
                                                        int[] pBoundsMode = null,
                                                        double[] pMin = null,
                                                        double[] pMax = null,
                                                        double[] pShiftValue = null,
                                                        int idTwister = -1,
                                                        byte[] error_bufer = null);

        /// <summary>
        /// Static, so one buffer serves every instance and both native calls. It is read by
        /// ReturnErrorStr only after a zero result.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        //------------------
        string functionName = "LantarioGeometric";
        //--------------------
        public static int BaseParametersCount = 1;
        //--------------------
        public string Name => functionName;

        public LantarioGeometric()
        {
            // Six slots: p at index 0 is required, U is at index 1, and indices 2–5 go to
            // CDistrExtendedParams. ConvertEmptyValueToZero is false throughout, so blank
            // arguments reach Evaluate without being turned into 0.
            functionParameters = new ParameterInfo[] 
            { 
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Default) { ConvertEmptyValueToZero = false  },//0
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  }
            };
        }
        //---------------------------------------------------------------
        ParameterInfo[] IFunction.Parameters => functionParameters;
        /// <summary>
        /// Declared as Number, although Evaluate can also return error text, marker values or a
        /// two-dimensional array.
        /// </summary>
        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// Volatile, so the engine re-evaluates the cell on every recalculation.
        /// </summary>
        bool IFunction.Volatile => true;
        //---------------------------------------------------------------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // This stays null unless there are arguments after U. Both native call sites branch on
            // that null.
            CDistrExtendedParams extended_distrib_parameters = null;
            double p = 0;
            // If p cannot be coerced, the cell gets a text error and no native call is made.
            if (!Utils.coerce_to_double(parameters[0], ref p))
                return "Error: p is not valid";

            // When the U slot is absent or reported missing, the native call receives this -1.0.
            var U = -1.0;
            // With BaseParametersCount = 1, a count of 2 supplies only U. Counts from 3 to 6 also
            // bring extended arguments.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // This object reads the arguments after U from the full list, using the base
                    // count to find them.
                    extended_distrib_parameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Rejected bounds return the object's Error text instead of a draw.
                    if (!extended_distrib_parameters.ReflectDistribBounds())
                        return extended_distrib_parameters.Error;
                    // If both checks hold, a precomputed value is returned and the native code is
                    // not called.
                    if (extended_distrib_parameters.IsAllowedFixedTwister())
                        if (extended_distrib_parameters.IsStaticValue())
                            return extended_distrib_parameters.GetStaticValue();
                }
            }
            //------------- возвращаемый массив
            int cells_count = Utils.GetOutputCellsCount(out int out_rows, out int out_columns, ref context);

            byte result = 0;
            // For a single output cell, the native scalar result is returned directly as a number.
            if (cells_count == 1)
            {
                double rc = 0;
                if (extended_distrib_parameters == null)
                {
                    // The null arrays and -1 twister match the declared defaults, while
                    // error_buffer is passed so failures can be read back.
                    result = LantarioGeometric_Core(out rc, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result = LantarioGeometric_Core(out rc, p, ref U,
                                                extended_distrib_parameters.pBoundsMode,
                                                extended_distrib_parameters.pMin,
                                                extended_distrib_parameters.pMax,
                                                extended_distrib_parameters.UseShiftValue ? extended_distrib_parameters.pShift : null,
                                                -1, error_buffer);
                    // This only drops the local reference, which nothing later in this branch
                    // reads.
                    extended_distrib_parameters = null;
                }
                // A zero return makes the shared buffer's text the cell result.
                if (result == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // double.MaxValue and double.MinValue are tested before is_infinity, so those two
                // exact values get signed markers. Any other value that is_infinity accepts
                // becomes INFINITE_ALL.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }
            //--------------------------------
            var arr_of_doubles = new double[cells_count];
            // For more than one cell, one array native call fills arr_of_doubles.
            if (extended_distrib_parameters == null)
            {
                result = LantarioGeometricArray_Core(arr_of_doubles, cells_count, p, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                result = LantarioGeometricArray_Core(arr_of_doubles, cells_count, p, ref U,
                                                extended_distrib_parameters.pBoundsMode,
                                                extended_distrib_parameters.pMin,
                                                extended_distrib_parameters.pMax,
                                                extended_distrib_parameters.UseShiftValue ? extended_distrib_parameters.pShift : null,
                                                -1, error_buffer);
                extended_distrib_parameters = null;
            }

            // Same error path as the scalar call, reading the same shared buffer.
            if (result == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            //---------------------------------
            var return_array = new CellValue[out_rows, out_columns];
            // The buffer is copied row by row. For a 1×4 output, slots 0–3 fill columns 0–3 of row
            // 0, each passed through return_distrib_value.
            int index = 0;
            for (int i = 0; i < out_rows; i++)
            {
                for (int j = 0; j < out_columns; j++)
                    return_array[i, j] = Utils.return_distrib_value(arr_of_doubles[index++]);
            }

            // The CellValue[,] becomes the ParameterValue result spread over the output range.
            return return_array;
        }
        //---------------------------------------------------------------
        string IFunction.GetName(CultureInfo culture)
        {
            // The culture argument is ignored.
            return functionName;
        }
    }

}
