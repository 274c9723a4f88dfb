/*
 * Turns six numeric arguments (three value/probability pairs), an optional percentile U and
 * optional extra arguments into a cell result by calling a native core routine. Evaluate coerces
 * each argument in order and builds CDistrExtendedParams when extra arguments are present. It then
 * picks the scalar or array native entry point by how many cells the formula fills, and maps
 * sentinel results to infinity markers. Native failures come back as text through the static
 * error_buffer, which is read only when a native call returns 0.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using Microsoft.Extensions.Logging;
using NLog.Fluent;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that returns a LantarioPERTAlt6 value at percentile U from three
    /// value/probability pairs, either as one number or as an array that fills the calling range.
    /// </summary>
    public class LantarioPERTAlt6U : ICustomFunction
    {
            readonly ParameterInfo[] functionParameters;
            /// <summary>
            /// Static, so one buffer is shared by every instance and every evaluation; the native
            /// call writes its error text here, and Utils.ReturnErrorStr reads it when the call
            /// returns 0.
            /// </summary>
            private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
            private string functionName = "LantarioPERTAlt6U";
            /// <summary>
            /// Count of leading distribution arguments; it is also the zero-based index of U (6
            /// here) and the offset given to CDistrExtendedParams for the arguments after it.
            /// </summary>
            public static int BaseParametersCount = 6;

            /// <summary>
            /// Scalar entry point: writes one result to rc, can write back to U through the ref,
            /// and returns 0 on failure; the bound, min, max and shift arrays may be null.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
            public static extern Byte LantarioPERTAlt6_Core([Out] out Double rc, double value1, double probability1, double value2, double probability2, double value3, double probability3, ref double U, [In] Int32[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, [Out] byte[] error_bufer = null);
            /// <summary>
            /// Array entry point: fills rc_len values into the caller's rc array, with the same
            /// arguments and the same 0-on-failure rule as the scalar call.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
            public static extern Byte LantarioPERTAlt6Array_Core([Out] double[] rc, int rc_len, double value1, double probability1, double value2, double probability2, double value3, double probability3, ref double U, [In] Int32[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, [Out] byte[] error_bufer = null);

            public LantarioPERTAlt6U()
            {
                // Eleven descriptors: indices 0-5 are the three pairs, 6 is U, and 7-10 are
                // optional extra arguments. ConvertEmptyValueToZero = false keeps blank cells from
                // becoming 0, so a blank U is seen as missing instead of as zero.
                functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                                                               new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                                                               new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                                                               new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                                                               new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                                                               new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                                                               new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                                                               new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                                                               new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                                                               new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                                                               new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}};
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
                get { return ParameterType.Number; }
            }

            bool IFunction.Volatile
            {
                get { return false; }
            }

            /// <summary>
            /// Returns a text error, a static value from the extra arguments, a single number, or a
            /// CellValue array filled in row-major order. The first argument that fails coercion
            /// ends evaluation with its own message.
            /// </summary>
            ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
            {
                CDistrExtendedParams distr_ext_params = null;

                double value1 = 0, probability1 = 0, value2 = 0, probability2 = 0, value3 = 0, probability3 = 0;

                if (!Utils.coerce_to_double(parameters[0], ref value1))
                    return "Error: value1 is not valid";

                if (!Utils.coerce_to_double(parameters[1], ref probability1))
                    return "Error: probability1 is not valid";

                if (!Utils.coerce_to_double(parameters[2], ref value2))
                    return "Error: value2 is not valid";

                if (!Utils.coerce_to_double(parameters[3], ref probability2))
                    return "Error: probability2 is not valid";

                if (!Utils.coerce_to_double(parameters[4], ref value3))
                    return "Error: value3 is not valid";

                if (!Utils.coerce_to_double(parameters[5], ref probability3))
                    return "Error: probability3 is not valid";

                // -1 is what the native call receives when U is absent or left blank.
                double U = -1;
                // True only when a U slot exists, that is with 7 or more arguments here.
                if (parameters.Count >= BaseParametersCount + 1)
                {
                    if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    {
                        if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                            return "Error: U is not valid";
                    }

                    // Eight or more arguments here means at least one extra argument follows U.
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        distr_ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        // Bounds are checked before any native call; if they fail, the object's
                        // Error text becomes the cell result.
                        if (!distr_ext_params.ReflectDistribBounds())
                            return distr_ext_params.Error;

                        // When both checks pass, the extra arguments alone fix the result, so no
                        // native call is made.
                        if (distr_ext_params.IsAllowedFixedTwister())
                            if (distr_ext_params.IsStaticValue())
                                return distr_ext_params.GetStaticValue();
                    }
                }

            int rowCount = 1;
            int columnCount = 1;
            // A cellsCount of 1 selects the scalar path below; any other count selects the array
            // path.
            int cellsCount = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);

            byte ret = 0;
            if (cellsCount == 1)
            {                
                Double rc = 0;
                if (distr_ext_params == null)
                {
                    // Without extra arguments, all four bound arrays are null and idTwister stays
                    // -1.
                    ret = LantarioPERTAlt6_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise null
                    // goes in its place.
                    ret = LantarioPERTAlt6_Core(out rc, value1, probability1, value2, probability2, value3, probability3, ref U, distr_ext_params.pBoundsMode, distr_ext_params.pMin, distr_ext_params.pMax, distr_ext_params.UseShiftValue ? distr_ext_params.pShift : null, -1, error_buffer);
                    distr_ext_params = null;
                }
                // On success the result is mapped in this order: Double.MaxValue to
                // INFINITE_POSITIVE, Double.MinValue to INFINITE_NEGATIVE, any other infinity to
                // INFINITE_ALL, and a finite value is returned as is.
                if (ret == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else 
                if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                else return rc;
            }
            else
            {
                // One slot per output cell; the native call learns this length through rc_len.
                double[] rc = new double[cellsCount];
                if (distr_ext_params == null)
                {
                    ret = LantarioPERTAlt6Array_Core(rc, cellsCount, value1, probability1, value2, probability2, value3, probability3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioPERTAlt6Array_Core(rc, cellsCount, value1, probability1, value2, probability2, value3, probability3, ref U, distr_ext_params.pBoundsMode, distr_ext_params.pMin, distr_ext_params.pMax, distr_ext_params.UseShiftValue ? distr_ext_params.pShift : null, -1, error_buffer);
                    distr_ext_params = null;
                }
                // A failure returns one error text for the whole range, not an array of errors.
                if (ret == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // Filled row by row: with 2 rows and 3 columns, rc[0..2] go to row 0 and
                    // rc[3..5] to row 1. The loop reads rowCount * columnCount entries, so it
                    // relies on cellsCount being at least that product.
                    CellValue[,] array = new CellValue[rowCount, columnCount];
                    int cnt = 0;
                    for (int i = 0; i < rowCount; i++)
                    {
                        for (int j = 0; j < columnCount; j++)
                            array[i, j] = Utils.return_distrib_value(rc[cnt++]);
                    }
                    return array;
                }
            }
        }

            /// <summary>
            /// Returns the same name for every culture.
            /// </summary>
            string IFunction.GetName(CultureInfo culture)
            {
                return functionName;
            }
    }
}
