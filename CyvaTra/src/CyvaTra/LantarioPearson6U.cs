/*
 * Turns three numeric arguments, alpha1, alpha2 and beta, an optional percentile U and optional
 * extra arguments into a cell result using a native core routine. Evaluate validates the three
 * arguments in order, then reads U when its slot is present and blank cells leave it at -1. Extra
 * arguments after U go to CDistrExtendedParams, which may reject the bounds or supply a static
 * result that skips the native call. Otherwise the range size selects the scalar or array entry
 * point, and on a 0 return the error text is taken from the static error_buffer.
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
    /// Spreadsheet function that returns a LantarioPearson6 value at percentile U, either as one
    /// number or as an array that fills the calling range.
    /// </summary>
    public class LantarioPearson6U : ICustomFunction
    {
            readonly ParameterInfo[] functionParameters;
            /// <summary>
            /// Static buffer shared across instances and evaluations; native calls write error text
            /// here, and it is read only after a call returns 0.
            /// </summary>
            private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
            private string functionName = "LantarioPearson6U";
            /// <summary>
            /// Three leading arguments, so U is at index 3 and CDistrExtendedParams reads the
            /// arguments that follow it.
            /// </summary>
            public static int BaseParametersCount = 3;

            /// <summary>
            /// Scalar native call: writes one value to rc, takes U by reference, and returns 0 on
            /// failure; the optional arrays may be null.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
            public static extern Byte LantarioPearson6_Core([Out] out Double rc, double alpha1, double alpha2, double beta, ref Double U, [In] Int32[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, [Out] byte[] error_bufer = null);
            /// <summary>
            /// Array native call: fills rc_len entries of rc and reports failure the same way as
            /// the scalar call.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
            public static extern Byte LantarioPearson6Array_Core([Out] double[] rc, int rc_len, double alpha1, double alpha2, double beta, ref Double U, [In] Int32[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, [Out] byte[] error_bufer = null);

            public LantarioPearson6U()
            {
                // Eight descriptors: alpha1, alpha2, beta, the U slot, then four optional extra
                // arguments. ConvertEmptyValueToZero = false keeps a blank U from being read as 0.
                functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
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
            /// The first of alpha1, alpha2 and beta that fails coercion decides the error message
            /// returned.
            /// </summary>
            ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
            {
                CDistrExtendedParams distr_ext_params = null;

                double alpha1 = 0, alpha2 = 0, beta = 0;

                if (!Utils.coerce_to_double(parameters[0], ref alpha1))
                    return "Error: alpha1 is not valid";

                if (!Utils.coerce_to_double(parameters[1], ref alpha2))
                    return "Error: alpha2 is not valid";

                if (!Utils.coerce_to_double(parameters[2], ref beta))
                    return "Error: beta is not valid";


                // -1 is what the native call receives when U is missing or blank.
                double U = -1;
                // Four or more arguments here means the U slot exists.
                if (parameters.Count >= BaseParametersCount + 1)
                {
                    if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    {
                        if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                            return "Error: U is not valid";
                    }

                    // Five or more arguments here means at least one extra argument follows U.
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        distr_ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        // Invalid bounds stop evaluation before the native call, returning the
                        // Error text they produced.
                        if (!distr_ext_params.ReflectDistribBounds())
                            return distr_ext_params.Error;

                        // A static value is returned only when both checks pass; otherwise the
                        // native routine computes the result.
                        if (distr_ext_params.IsAllowedFixedTwister())
                            if (distr_ext_params.IsStaticValue())
                                return distr_ext_params.GetStaticValue();
                    }
                }

            int rowCount = 1;
            int columnCount = 1;
            // A count of 1 takes the scalar path; any larger range takes the array path.
            int cellsCount = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);

            byte ret = 0;
            if (cellsCount == 1)
            {                
                Double rc = 0;
                if (distr_ext_params == null)
                {
                    // Without extra arguments the bound, min, max and shift arrays are all null.
                    ret = LantarioPearson6_Core(out rc, alpha1, alpha2, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set, and null
                    // otherwise.
                    ret = LantarioPearson6_Core(out rc, alpha1, alpha2, beta, ref U, distr_ext_params.pBoundsMode, distr_ext_params.pMin, distr_ext_params.pMax, distr_ext_params.UseShiftValue ? distr_ext_params.pShift : null, -1, error_buffer);
                    distr_ext_params = null;
                }
                // Zero means failure and returns the buffered error; otherwise Double.MaxValue
                // maps to INFINITE_POSITIVE, Double.MinValue to INFINITE_NEGATIVE, any other
                // infinity to INFINITE_ALL, and finite values are returned unchanged.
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
                // One entry per output cell, with the length passed as rc_len.
                double[] rc = new double[cellsCount];
                if (distr_ext_params == null)
                {
                    ret = LantarioPearson6Array_Core(rc, cellsCount, alpha1, alpha2, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioPearson6Array_Core(rc, cellsCount, alpha1, alpha2, beta, ref U, distr_ext_params.pBoundsMode, distr_ext_params.pMin, distr_ext_params.pMax, distr_ext_params.UseShiftValue ? distr_ext_params.pShift : null, -1, error_buffer);
                    distr_ext_params = null;
                }
                // On failure the whole range gets a single error text.
                if (ret == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // Filled row by row: with 3 rows and 1 column, rc[0], rc[1] and rc[2] land in
                    // rows 0, 1 and 2. The loop reads rowCount * columnCount entries, so
                    // cellsCount must be at least that product.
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
            /// The culture is ignored, so every locale sees the same function name.
            /// </summary>
            string IFunction.GetName(CultureInfo culture)
            {
                return functionName;
            }
    }
}
