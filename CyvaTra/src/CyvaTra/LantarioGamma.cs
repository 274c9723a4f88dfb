/*
 * Exposes a volatile spreadsheet function that takes alpha and beta, an optional U and further
 * optional bound and shift arguments, and returns either one number or an array of numbers
 * computed by native code. Evaluate checks the arguments in a fixed order and builds the extended
 * bound settings only when arguments beyond U are present. It then calls the scalar or the array
 * native entry point, depending on how many output cells the formula spans. Both native entry
 * points write into one static error buffer, and that buffer is turned into the returned error
 * text whenever a call returns zero.
 */
using System.Runtime.InteropServices;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// The spreadsheet engine reaches this class through the explicitly implemented IFunction
    /// members below. The public Name and IFunction.GetName return the same fixed name.
    /// </summary>
    public class LantarioGamma : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar entry point. The single result comes back through rc, and the caller treats a
        /// zero return byte as failure, with error text in error_bufer. U is passed by reference,
        /// so the native side may change the caller's copy.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGamma_Core([Out] out double rc,
                                                    double alpha,
                                                    double beta,
                                                    ref double U,
                                                    int[] pBoundsMode = null,
                                                    double[] pMin = null,
                                                    double[] pMax = null,
                                                    double[] pShiftValue = null,
                                                    int idTwister = -1,
                                                    byte[] error_bufer = null);

        /// <summary>
        /// Array entry point. The caller allocates rc and passes its length in rc_len. The optional
        /// bound, shift, twister and error arguments match the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGammaArray_Core(double[] rc,
                                                        int rc_len,
                                                        double alpha,
                                                        double beta,
                                                        ref double U,
                                                        int[] pBoundsMode = null,
                                                        double[] pMin = null,
                                                        double[] pMax = null,
                                                        double[] pShiftValue = null,
                                                        int idTwister = -1,
                                                        byte[] error_bufer = null);

        /// <summary>
        /// Static, so every instance and both native entry points share one buffer. The buffer is
        /// passed on each native call and read by ReturnErrorStr after a zero result.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Returned unchanged for every culture in GetName.
        /// </summary>
        string functionName = "LantarioGamma";
        //--------------------
        public static int BaseParametersCount = 2;
        //--------------------

        public string Name => functionName;
        public LantarioGamma()
        {
            // Seven slots: alpha (0) and beta (1) are required, slot 2 is U, and slots 3 to 6 are
            // handed to CDistrExtendedParams. ConvertEmptyValueToZero is false on each slot, so a
            // blank argument is not turned into 0 before Evaluate sees it.
            functionParameters = new ParameterInfo[] 
            { 
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Default) { ConvertEmptyValueToZero = false  },//0
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Default) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false  }
            };
        }
        //---------------------------------------------------------------
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// A volatile function is recomputed on every recalculation, so each recalculation asks the
        /// native code for new values.
        /// </summary>
        bool IFunction.Volatile => true;
        //---------------------------------------------------------------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // This stays null unless more arguments than U are supplied. Both native call sites
            // test it to choose between plain nulls and the bound and shift arrays.
            CDistrExtendedParams extended_distrib_parameters = null;
            double alpha = 0;
            // If alpha cannot be coerced, the function returns a text error to the cell and stops
            // before any native call. Beta is checked the same way next.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            // This -1.0 reaches the native call unchanged when the U slot is absent or reported
            // missing.
            var U = -1.0;
            // With BaseParametersCount = 2, a count of 3 means only U is supplied. A count of 4 to
            // 7 also triggers the extended parameters at the inner check.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // The object receives the whole argument list and the base count, and reads
                    // the arguments that follow U.
                    extended_distrib_parameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bound arguments are rejected, the object's own Error text becomes the
                    // cell result.
                    if (!extended_distrib_parameters.ReflectDistribBounds())
                        return extended_distrib_parameters.Error;
                    // When both checks hold, the function returns a precomputed value and never
                    // calls the native code.
                    if (extended_distrib_parameters.IsAllowedFixedTwister())
                        if (extended_distrib_parameters.IsStaticValue())
                            return extended_distrib_parameters.GetStaticValue();
                }
            }
            //------------- возвращаемый массив
            int cells_count = Utils.GetOutputCellsCount(out int out_rows, out int out_columns, ref context);

            byte result = 0;
            // A single-cell formula takes the scalar path and returns a plain number instead of a
            // one-element array.
            if (cells_count == 1)
            {
                double rc = 0;
                if (extended_distrib_parameters == null)
                {
                    // The explicit nulls and -1 equal the declared defaults. error_buffer is
                    // passed explicitly so that failure text lands in the shared buffer.
                    result = LantarioGamma_Core(out rc, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result = LantarioGamma_Core(out rc, alpha, beta, ref U,
                                                extended_distrib_parameters.pBoundsMode,
                                                extended_distrib_parameters.pMin,
                                                extended_distrib_parameters.pMax,
                                                extended_distrib_parameters.UseShiftValue ? extended_distrib_parameters.pShift : null,
                                                -1, error_buffer);
                    // This only drops the local reference; nothing later in this branch reads it.
                    extended_distrib_parameters = null;
                }
                if (result == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Exact double.MaxValue and double.MinValue are mapped to their own markers before
                // the general infinity test. For example, rc = double.MaxValue returns
                // INFINITE_POSITIVE, not a huge number.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                // Any remaining value that is_infinity accepts becomes the generic INFINITE_ALL
                // marker.
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }
            //--------------------------------
            var arr_of_doubles = new double[cells_count];
            // The multi-cell path makes one native call to fill arr_of_doubles instead of calling
            // the scalar entry point once per cell.
            if (extended_distrib_parameters == null)
            {
                result = LantarioGammaArray_Core(arr_of_doubles, cells_count, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
            }
            else
            {
                result = LantarioGammaArray_Core(arr_of_doubles, cells_count, alpha, beta, ref U,
                                                extended_distrib_parameters.pBoundsMode,
                                                extended_distrib_parameters.pMin,
                                                extended_distrib_parameters.pMax,
                                                extended_distrib_parameters.UseShiftValue ? extended_distrib_parameters.pShift : null,
                                                -1, error_buffer);
                extended_distrib_parameters = null;
            }

            // Same failure handling as the scalar path, using the same shared buffer.
            if (result == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            //---------------------------------
            var return_array = new CellValue[out_rows, out_columns];
            // The flat buffer is read in row-major order. For a 2×3 output, slots 0–2 fill row 0
            // and slots 3–5 fill row 1. Unlike the scalar path, each element goes through
            // return_distrib_value.
            int index = 0;
            for (int i = 0; i < out_rows; i++)
            {
                for (int j = 0; j < out_columns; j++)
                    return_array[i, j] = Utils.return_distrib_value(arr_of_doubles[index++]);
            }

            // The two-dimensional CellValue array is returned as the ParameterValue result, so it
            // spills over the formula's output range.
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
