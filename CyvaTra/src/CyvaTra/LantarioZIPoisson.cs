/*
 * Exposes LantarioZIPoisson as a volatile DevExpress spreadsheet function whose values come from a
 * native core library. Evaluate converts lambda and pi to doubles and reads an optional U. Any
 * arguments after U go to CDistrExtendedParams, which can reject the bounds or return a fixed
 * value without sampling. Otherwise Utils reports the size of the calling range, and either the
 * scalar or the array native entry point is called. Both entry points signal failure by returning
 * 0 and leave the message in the shared static error_buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// DevExpress calls Evaluate when the formula is computed and matches the formula text through
    /// Name and GetName.
    /// </summary>
    public class LantarioZIPoisson : ICustomFunction
    {
        /// <summary>
        /// The scalar native entry point writes one value into rc and returns 0 on failure. U is
        /// passed by reference, so the native side may change it. Bounds, shift and twister default
        /// to null or -1 when left out.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIPoisson_Core(out double rc, double lambda, double pi, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// The array counterpart fills rc_len entries of the caller-allocated rc, so rc must hold
        /// at least rc_len elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIPoissonArray_Core(double[] rc, int rc_len, double lambda, double pi, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        private string functionName = "LantarioZIPoisson";

        /// <summary>
        /// This is a static buffer, so one instance serves every instance and every call of this
        /// class. Its contents are read only right after a native call returned 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// This is the number of required arguments, and it doubles as the index of U (2 here). It
        /// is also the start index handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;

        private readonly ParameterInfo[] functionParameters;
        public LantarioZIPoisson()
        {
            // There are two required numbers, lambda and pi, followed by five optional ones: U and
            // then the extended arguments. ConvertEmptyValueToZero = false keeps a blank argument
            // from arriving as 0, so an empty U can be told apart from U = 0.
            functionParameters = new ParameterInfo[] {
             new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// Volatile, so the formula is recomputed on every sheet recalculation and produces fresh
        /// values.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extended_prms = null;
            double lambda = 0;
            if (!Utils.coerce_to_double(parameters[0], ref lambda)) return "Error: lambda is not valid";
            double pi = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pi)) return "Error: pi is not valid";
            // -1 is the value that reaches the native core when U is absent or left empty.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1) //U is set
            {
                // An empty U is skipped rather than rejected, so U keeps -1.
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) { if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid"; }
                if (parameters.Count > BaseParametersCount + 1) //static value is possible only if there are other (more than zero) parameters
                {
                    // Reached only with at least one argument after U. For example, lambda, pi, U
                    // and one more argument give parameters.Count = 4 > 3.
                    extended_prms = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extended_prms.ReflectDistribBounds()) return extended_prms.Error;
                    // When a fixed value is both allowed and requested, it is returned directly
                    // and no native call is made.
                    if (extended_prms.IsAllowedFixedTwister())
                        if (extended_prms.IsStaticValue())
                            return extended_prms.GetStaticValue();
                }
            }
            
            int rows_no = 1;
            int columns_no = 1;
            // rows_no and columns_no describe the calling range, and cells_no selects the scalar
            // or the array path.
            int cells_no = Utils.GetOutputCellsCount(out rows_no, out columns_no, ref context);
            byte is_distribAr = 0;

            // handle the case with only one cell
            if (cells_no == 1)
            {
                double rc = 0;
                if (extended_prms == null)
                {
                    is_distribAr = LantarioZIPoisson_Core(out rc, lambda, pi, ref U, error_bufer: error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise null
                    // goes through, as in the call without extended arguments.
                    is_distribAr = LantarioZIPoisson_Core(out rc, lambda, pi, ref U, extended_prms.pBoundsMode, extended_prms.pMin, extended_prms.pMax, extended_prms.UseShiftValue ? extended_prms.pShift : null, error_bufer: error_buffer);
                    extended_prms = null; //set to release (dotnet reference to these value, does not increase underlying reference count)
                }
                
                if (is_distribAr == 0) //error occurred
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The core reports infinite results as sentinel doubles. MaxValue and MinValue
                    // are tested before the general infinity check, so each maps to its signed
                    // marker.
                    if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE; //positive infinity
                    else if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE; //negative infinity
                    else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL; //all infinity
                    else return rc;
                }     
            }
            else //array formula supported by DevExpress
            {
                // The native call fills this array, and the loop below reads rows_no * columns_no
                // entries from it, so cells_no must cover that product.
                double[] rc = new double[cells_no];
                if (extended_prms == null)
                {
                    is_distribAr = LantarioZIPoissonArray_Core(rc, cells_no, lambda, pi, ref U, error_bufer: error_buffer);
                }
                else
                {
                   is_distribAr = LantarioZIPoissonArray_Core(rc, cells_no, lambda, pi, ref U, extended_prms.pBoundsMode, extended_prms.pMin, extended_prms.pMax, extended_prms.UseShiftValue ? extended_prms.pShift : null, error_bufer: error_buffer);
                   extended_prms = null; //set to release (dotnet reference to these value, does not increase underlying reference count)
                }

                if (is_distribAr == 0) //error occured
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The grid is filled row by row. With 2 rows and 3 columns, rc[0..2] go to row
                    // 0 and rc[3..5] to row 1, each converted by return_distrib_value.
                    CellValue[,] results = new CellValue[rows_no, columns_no];
                    int count = 0;
                    for (int row = 0; row < rows_no; row++)
                        for (int column = 0; column < columns_no; column++)
                            results[row, column] = Utils.return_distrib_value(rc[count++]);

                    return results;
                }
            }
        }

        /// <summary>
        /// The culture is ignored, so every locale sees the same name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
