/*
 * Registers a volatile spreadsheet function that returns Normal samples defined by two value and
 * probability pairs rather than by mu and sigma. Evaluate coerces the four required numbers, reads
 * an optional U at index 4, and lets CDistrExtendedParams handle any later slots, which may end
 * evaluation with an error or a static value. It then sizes the output from the evaluation context
 * and calls the native scalar or array entry point with all four numbers. Errors from either entry
 * point come back through one static buffer shared by the class.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Returns random value of Normal distribution for given Alternative Parameters parameters. 
    /// </summary>
    public class LantarioNormalAlt : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNormalAlt";

        public LantarioNormalAlt()
        {
            // Nine slots: Value1, Prob1, Value2 and Prob2 are required, followed by five optional
            // slots beginning with U at index BaseParametersCount.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Value){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Value){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Value){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Value){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.AllowMissing){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.AllowMissing){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.AllowMissing){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.AllowMissing){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.AllowMissing){ConvertEmptyValueToZero = false}
            };
        }


        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Number;
        /// <summary>
        /// Volatile evaluation means every recalculation produces a new draw.
        /// </summary>
        bool IFunction.Volatile => true;
        /// <summary>
        /// Evaluate function core
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            double Value1 = 0;
            // Each of the four required numbers is checked in turn, and the first one that cannot
            // be coerced is named in the returned error text.
            if (!Utils.coerce_to_double(parameters[0], ref Value1)) return "Error: Value1 is not valid";

            double Prob1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref Prob1)) return "Error: Prob1 is not valid";

            double Value2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref Value2)) return "Error: Value2 is not valid";

            double Prob2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref Prob2)) return "Error: Prob2 is not valid";

            // -1.0 is sent to the core when the call has fewer than 5 arguments or leaves the
            // fifth missing.
            double U = -1.0;
            // With BaseParametersCount at 4, a count of 5 supplies U, and a count of 6 or more, as
            // in =LantarioNormalAlt(5, 0.1, 15, 0.9, , 1), also builds extended parameters.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // The bounds validation runs before the static-value check, so an invalid
                    // setup always returns extParams.Error first.
                    if (!extParams.ReflectDistribBounds()) return extParams.Error;
                    if (extParams.IsAllowedFixedTwister()) if (extParams.IsStaticValue()) return extParams.GetStaticValue();


                }
            }

            int RowsCount = 1;
            int ColsCount = 1;
            // The cell count, rows and columns come from the context; exactly one cell selects the
            // scalar path.
            int CellsCount = Utils.GetOutputCellsCount(out RowsCount, out ColsCount, ref context);


            byte err = 0;

            if (CellsCount == 1)
            {
                double rc = 0;

                if (extParams == null)
                {
                    // Without extended parameters, the call receives null for every bounds and
                    // shift array and -1 as idTwister.
                    err = LantarioNormalAlt_Core(out rc, Value1, Prob1, Value2, Prob2, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // When extended parameters exist, their bounds mode, minimum and maximum
                    // arrays are forwarded. pShift is forwarded only if UseShiftValue is set.
                    err = LantarioNormalAlt_Core(out rc, Value1, Prob1, Value2, Prob2, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                        extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }
                // A return of 0 from the core means failure, and the message comes from
                // error_buffer through Utils.ReturnErrorStr.
                if (err == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The sentinel Double.MaxValue and Double.MinValue are mapped to the spreadsheet's
                // positive and negative infinity results. They are tested before any other
                // infinity, and a finite result is returned as is.
                if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;
            }
            else
            {
                // The buffer holds one value per target cell, and its length is passed alongside
                // as rc_len.
                double[] pRc = new double[CellsCount];

                if (extParams == null)
                {
                    err = LantarioNormalAltArray_Core(pRc, CellsCount, Value1, Prob1, Value2, Prob2, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The array call receives the same four numbers, U and extended arrays as the
                    // scalar call, plus the buffer and its length.
                    err = LantarioNormalAltArray_Core(pRc, CellsCount, Value1, Prob1, Value2, Prob2, ref U, extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                        extParams.UseShiftValue ? extParams.pShift : null, -1, error_buffer);
                    extParams = null;
                }
                if (err == 0)
                {
                    // If the array call fails, the formula returns only the error string and
                    // ignores pRc.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                CellValue[,] res = new CellValue[RowsCount, ColsCount];

                int ind = 0;
                // Values are placed row by row: for a 1 by 4 range, pRc[0..3] fill the single row
                // from left to right. Each value is converted by Utils.return_distrib_value.
                for (int i = 0; i < RowsCount; i++) for (int j = 0; j < ColsCount; j++) res[i, j] = Utils.return_distrib_value(pRc[ind++]);

                return res;
            }
        }


        string IFunction.GetName(CultureInfo culture) => functionName;


        /// <summary>
        /// Each native signature lists the four numbers in the same order Evaluate reads them, then
        /// U by reference and the optional arrays, and returns a byte status.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNormalAlt_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalAlt_Core(out double rc, double Value1, double Prob1, double Value2, double Prob2, ref double U,
            int[] pBoundsMode = (int[])null, double[] pMin = (double[])null, double[] pMax = (double[])null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNormalAltArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalAltArray_Core(double[] rc, int rc_len, double Value1, double Prob1, double Value2, double Prob2, ref double U,
            int[] pBoundsMode = (int[])null, double[] pMin = (double[])null, double[] pMax = (double[])null, double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// The error text buffer, sized by Utils.ERROR_BUFFERS_SIZE, is static and shared by both
        /// entry points for every evaluation.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Four required arguments, which puts U at index 4 and gives CDistrExtendedParams its
        /// start index.
        /// </summary>
        public static int BaseParametersCount = 4;

    }
}
