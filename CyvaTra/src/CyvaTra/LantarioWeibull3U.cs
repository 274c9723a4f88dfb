/*
 * Provides the LantarioWeibull3U spreadsheet function. It checks alpha, beta, theta, an optional U
 * and optional trailing bound or shift arguments, then hands the computation to a native library
 * through two P/Invoke exports. Evaluate coerces the inputs and may build a CDistrExtendedParams
 * that either rejects the bounds or answers with a static value. It then sizes its output from the
 * calling range: one cell uses the scalar export and maps extreme results to Utils infinity
 * markers, while larger ranges use the array export and copy the flat results into a CellValue
 * grid.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;


namespace CyvaTra
{
    //*************************************************************************
    public class LantarioWeibull3U: ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioWeibull3U";

        /// <summary>
        /// A single buffer shared by every instance and call. Both exports receive it, and when one
        /// returns 0, Utils.ReturnErrorStr turns its contents into the error that Evaluate returns.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Count of distribution arguments before U. Index 3 holds U, and CDistrExtendedParams
        /// reads the trailing arguments from this offset.
        /// </summary>
        public static int BaseParametersCount = 3;
        //-----------
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibull3_Core(out double rc, double alpha, double beta, double theta, ref double U,
                              int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                              int idTwister = -1, byte[] error_bufer = null);
        //-----------
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibull3Array_Core(double[] rc, int rc_len, double alpha, double beta, double theta, ref double U,
                            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                            int idTwister = -1, byte[] error_bufer = null);
        //-------------
        public LantarioWeibull3U()
        {

            // Indices 0 to 2 are alpha, beta and theta, index 3 is U, and indices 4 to 7 feed
            // CDistrExtendedParams. ConvertEmptyValueToZero is false, so an empty cell reaches
            // param_is_missing as empty rather than as 0.
            functionParameters = new [] {
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        // ------------------------  
        public string Name =>
            functionName;

        ParameterInfo[] IFunction.Parameters =>
            functionParameters;

        ParameterType IFunction.ReturnType =>
            ParameterType.Array;

        bool IFunction.Volatile =>
            false;
        //---------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtParams = null;
            double alpha = 0;
            // Each required argument must coerce to a double. The first that fails ends evaluation
            // with a string naming it, so the native call is never made.
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return ("Error: alpha is not valid");
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return ("Error: beta is not valid");
            double theta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref theta))
                return ("Error: theta is not valid");
            //-----
            double U = -1;
            // With only three arguments, or a missing one at index 3, U keeps its initial -1 and
            // is passed through to the core unchanged.
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return ("Error: U is not valid");
                }
                //---------
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Built only when something follows U; for example, five arguments means index
                    // 4 onward is read. A failed bounds check returns its Error, and a static
                    // value short-circuits before any native call or output sizing.
                    pExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!pExtParams.ReflectDistribBounds())
                        return pExtParams.Error;

                    if (pExtParams.IsAllowedFixedTwister())
                    if (pExtParams.IsStaticValue())                                                     
                            return pExtParams.GetStaticValue();                         
                }
            }
            //---------
           int rows = 1;
           int columns = 1;
           // rows and columns receive the shape of the calling range and rc_len its cell count, so
           // a 1x1 range takes the scalar branch below.
           int rc_len = Utils.GetOutputCellsCount(out rows, out columns, ref context);
           //-------------
           byte res = 0;
            //-----------+
            if (rc_len == 1)
            {
                // After a successful call, double.MaxValue becomes INFINITE_POSITIVE,
                // double.MinValue becomes INFINITE_NEGATIVE, and any other value flagged by
                // is_infinity becomes INFINITE_ALL. Ordinary results return as plain numbers.
                double dRes = 0;

                if (pExtParams == null)
                    res = LantarioWeibull3_Core(out dRes, alpha, beta, theta, ref U, null, null, null, null, -1, error_buffer);               
                else
                {
                    // The shift array goes to the core only when UseShiftValue is set and is null
                    // otherwise. Bounds mode, min and max always come from pExtParams.
                    res = LantarioWeibull3_Core(out dRes, alpha, beta, theta, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, pExtParams.UseShiftValue ? pExtParams.pShift : null, -1, error_buffer);
                    pExtParams = null;
                }
                //---------
                if (res == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                //------------       
                return dRes == double.MaxValue ? Utils.INFINITE_POSITIVE
                             : dRes == double.MinValue ? Utils.INFINITE_NEGATIVE
                             : Utils.is_infinity(dRes) ? Utils.INFINITE_ALL : dRes;
            }
            //-------------
            double[] dData = new double[rc_len];
            //------------
            if (pExtParams == null)
                res = LantarioWeibull3Array_Core(dData, rc_len, alpha, beta, theta, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                res = LantarioWeibull3Array_Core(dData, rc_len, alpha, beta, theta, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, pExtParams.UseShiftValue ? pExtParams.pShift : null, -1, error_buffer);
                pExtParams = null;
            }
            //---------
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            //---------------
            CellValue[,] rcData = new CellValue[rows, columns];
            // Results are copied in row-major order. For a 2x3 range, ind runs from 0 to 5 and
            // rcData[1,0] receives dData[3]. The loop reads rows*columns entries, so it relies on
            // rc_len covering that many.
            int ind = 0;
            //--------
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                    rcData[i, j] = Utils.return_distrib_value(dData[ind++]);
            }
            //-------------------
            return rcData;
        }

        //---------
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;
        //-----------
    }
    //*************************************************************************

}
