/*
 * Turns two numeric arguments, alpha and beta, an optional percentile U and optional extra
 * arguments into a cell result through a native core routine. Evaluate validates alpha and beta
 * first and reads U when its slot exists. When more arguments follow, it hands them to
 * CDistrExtendedParams, which can reject the bounds or supply a static result. Otherwise the range
 * size chosen by Utils.GetOutputCellsCount decides between the scalar and array native calls, and
 * errors are read from the shared static error_buffer when a call returns 0.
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
    /// Spreadsheet function that returns a LantarioPearson5 value at percentile U, either as one
    /// number or as an array that fills the calling range.
    /// </summary>
    public class LantarioPearson5U : ICustomFunction
    {
            readonly ParameterInfo[] functionParameters;
            /// <summary>
            /// One static buffer shared by all instances and calls; the native routine writes error
            /// text into it, read back only when a call returns 0.
            /// </summary>
            private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
            private string functionName = "LantarioPearson5U";
            /// <summary>
            /// Two leading arguments, so U sits at index 2 and the extra arguments begin right
            /// after it.
            /// </summary>
            public static int BaseParametersCount = 2;

            /// <summary>
            /// Scalar native call: result in rc, U passed by reference, 0 returned on failure; the
            /// optional arrays may be null.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
            public static extern Byte LantarioPearson5_Core([Out] out Double rc, double alpha, double beta, ref Double U, [In] Int32[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, [Out] byte[] error_bufer = null);
            /// <summary>
            /// Array native call: writes rc_len results into rc, with the same failure convention
            /// as the scalar call.
            /// </summary>
            [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
            public static extern Byte LantarioPearson5Array_Core([Out] double[] rc, int rc_len, double alpha, double beta, ref Double U, [In] Int32[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, [Out] byte[] error_bufer = null);



            public LantarioPearson5U()
            {
                // Seven descriptors: alpha, beta, the U slot, then four optional extra arguments.
                // Blank cells are not turned into 0, so a blank U can be recognised as missing.
                functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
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
            /// Alpha is checked before beta, so when both are invalid only the alpha message is
            /// returned.
            /// </summary>
            ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
            {
                CDistrExtendedParams distr_ext_params = null;

                double alpha = 0, beta = 0;            

                if (!Utils.coerce_to_double(parameters[0], ref alpha))
                    return "Error: alpha is not valid";

                if (!Utils.coerce_to_double(parameters[1], ref beta))
                    return "Error: beta is not valid";

                // Stays -1 when the U slot is absent or blank, and is passed to the native call in
                // that form.
                double U = -1;
                // A third argument means the U slot is present, even if the cell is blank.
                if (parameters.Count >= BaseParametersCount + 1)
                {
                    if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    {
                        if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                            return "Error: U is not valid";
                    }

                    // Four or more arguments here means extra arguments follow U.
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        distr_ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        // Rejected bounds end evaluation before any native call, returning the
                        // object's Error text.
                        if (!distr_ext_params.ReflectDistribBounds())
                            return distr_ext_params.Error;

                        // Both checks must pass for the static value to be returned; otherwise
                        // evaluation goes on to the native call.
                        if (distr_ext_params.IsAllowedFixedTwister())
                            if (distr_ext_params.IsStaticValue())
                                return distr_ext_params.GetStaticValue();
                    }
                }

            int rowCount = 1;
            int columnCount = 1;
            // Fills rowCount and columnCount from the evaluation context; the returned count
            // chooses between the scalar and array paths.
            int cellsCount = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);

            byte ret = 0;
            if (cellsCount == 1)
            {                
                Double rc = 0;
                // No extra arguments: every bound, min, max and shift array is passed as null.
                if (distr_ext_params == null)
                {
                    ret = LantarioPearson5_Core(out rc, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array goes in only when UseShiftValue is set.
                    ret = LantarioPearson5_Core(out rc, alpha, beta, ref U, distr_ext_params.pBoundsMode, distr_ext_params.pMin, distr_ext_params.pMax, distr_ext_params.UseShiftValue ? distr_ext_params.pShift : null, -1, error_buffer);
                    distr_ext_params = null;
                }
                // A zero return means failure and yields the buffered error text; otherwise
                // Double.MaxValue and Double.MinValue become the positive and negative infinity
                // markers, any other infinity becomes INFINITE_ALL, and finite values pass
                // through.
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
                // Sized to cellsCount, which rc_len reports to the native call.
                double[] rc = new double[cellsCount];
                if (distr_ext_params == null)
                {
                    ret = LantarioPearson5Array_Core(rc, cellsCount, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioPearson5Array_Core(rc, cellsCount, alpha, beta, ref U, distr_ext_params.pBoundsMode, distr_ext_params.pMin, distr_ext_params.pMax, distr_ext_params.UseShiftValue ? distr_ext_params.pShift : null, -1, error_buffer);
                    distr_ext_params = null;
                }
                // One error text is returned for the whole range when the native call fails.
                if (ret == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                else
                {
                    // Row-major fill: with 1 row and 4 columns, rc[0] through rc[3] go to columns
                    // 0-3. The nested loop reads rowCount * columnCount entries, so it relies on
                    // cellsCount being at least that product.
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

            string IFunction.GetName(CultureInfo culture)
            {
                return functionName;
            }
    }
}
