/*
 * Spreadsheet array function that fits to data paired with time stamps and fills the calling range
 * with a generated series, choosing between two native paths. Evaluate sizes the output and reads
 * the data and the optional past time stamps, which default to 1, 2, ..., n. It prunes both arrays
 * together with Utils.remove_from_2array, then reads the optional future time stamps, which must
 * match the output length, and the Uncertainty, Log Returns and initial-value arguments. With
 * Uncertainty FALSE it fits mu and Sigma with LantarioTimeGBMFitP_LLH_Ex_Core and generates from
 * them with LantarioTimeGBM_Core, starting from a computed t0. With Uncertainty TRUE, a single
 * LantarioTimeGBMFit_Core call does both steps.
 */
using System.Runtime.InteropServices;
using System;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using System.Globalization;


namespace CyvaTra
{
    public class LantarioTimeGBMFit : ICustomFunction
    {
        #region cyvaTra functions
        /// <summary>
        /// Fit used on the Uncertainty FALSE path: it returns 1 on success with mu and sigma in its
        /// out parameters. TimeStamp holds one entry per data value, and Evaluate passes null for
        /// stats.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeGBMFitP_LLH_Ex_Core(int bNotCalcLLH,
            [Out] out double mu,
            [Out] out double sigma,
             double[] data, int data_len, double[] TimeStamp,
             int Uncertainty, int LogReturns, int idTwister,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeConst = Utils.ERROR_BUFFERS_SIZE)]
        Byte[] error_buffer,
           [In, Out] double[] stats);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeGBMFitP_Core(
            [Out] out double mu,
            [Out] out double sigma,
             double[] data, int data_len, double[] TimeStamp,
             int Uncertainty, int LogReturns, int idTwister,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeConst = Utils.ERROR_BUFFERS_SIZE)]
        Byte[] error_buffer);

        /// <summary>
        /// Generates rc_len values from mu, Sigma and LastValue. TimeStamp may be null, and
        /// Evaluate passes a t0 derived from the past and future stamps; only a return of 1 counts
        /// as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeGBM_Core
        (
            [In, Out] double[] rc,
            int rc_len,
            double mu,
            double Sigma,
            double LastValue,
            double[] TimeStamp,
            int LogReturn,
            double t0 = 0.0,
            int idTwister = -1,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeConst = Utils.ERROR_BUFFERS_SIZE)]
            Byte[] error_bufer = null
        );

        /// <summary>
        /// Fit and generation in one call, used on the Uncertainty TRUE path. Lengths are Int64,
        /// both time-stamp arrays are input only, and FutureTimeStamps may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeGBMFit_Core
        (
            [In, Out] double[] rc,
            Int64 rc_len,
            double[] data,
            Int64 data_len,
            [In] double[] PastTimeStamps,
            [In] double[] FutureTimeStamps,
            int  Uncertainty,
            int  LogReturns,
            double LastValue,
            int idTwister = -1,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeConst = Utils.ERROR_BUFFERS_SIZE)]
            Byte[] error_bufer = null
        );

        #endregion
        /// <summary>
        /// Seven slots: the data array, then optional past and future time-stamp arrays,
        /// Uncertainty, Log Returns and initial value, and a seventh value that only
        /// Utils.ApplyForecastPeriods reads, as index 6.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        public LantarioTimeGBMFit()
        {
            functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Array,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
            };
        }
        public string Name => functionName;

        string functionName = "LantarioTimeGBMFit";

        #region IFunction implementation
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Array; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Static, so all instances and every native call share it; Utils.ReturnErrorStr reads the
        /// message after a failed call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            #region DEFAULT
            string strRef;
            int rows = 0, columns = 0;
            // rows and columns come from the calling range and are passed by reference to
            // Utils.ApplyForecastPeriods, which may change them or return false with err_msg set.
            int cells = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);
            string err_msg = "";

            if (!Utils.ApplyForecastPeriods(parameters, 6, ref rows, ref columns, ref err_msg))
                return err_msg;
            int column_multiplyer = 0;
            int row_multiplyer = 0;
            // The output runs along the longer side: a 4x1 range gives cells=4 down column 0, and
            // a 1x4 range gives cells=4 along row 0.
            if (rows >= columns)
            {
                cells = rows;
                row_multiplyer = 1;
                // there is no need to set column_multiplyer = 0;
            }
            else
            {
                cells = columns;
                column_multiplyer = 1;
                // there is no need to set row_multiplyer = 0;
            }
            #endregion

            #region DATA
            // OK, now adjust according to what size we actually got 
            double[] data;
            int data_count;
            // The extra true argument is also passed for the past time stamps but not for the
            // future ones. data_count is later passed by reference to Utils.remove_from_2array.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_count, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            #endregion
            #region PastTimeStamps
            double[] PastTimeStamps = null;
            if (parameters.Count > 1)
            {
                if (!Utils.param_is_missing(parameters[1]))
                {

                    int pastTSCnt;
                    if (!CDigitsArray.InitSingleDimArray(parameters[1], out PastTimeStamps, out pastTSCnt, true))
                    {
                        return Utils.ReturnErrorStr("Error: data must be a valid array!");
                    }
                    // The counts must match before pruning, so that data[i] and PastTimeStamps[i]
                    // refer to the same observation.
                    if (pastTSCnt != data_count)
                    {
                        return "Error: {Past Time Stamps} array size must be equal to {Data} array size";
                    }
                }
            }
            // Without a past time stamps argument, the stamps are 1..n, so four data values get
            // {1, 2, 3, 4}.
            if (PastTimeStamps == null)
            {
                PastTimeStamps = new double[(Int64)data_count];
                for (Int64 i = 0; i < data_count; i++)
                {
                    PastTimeStamps[i] = i + 1;
                }
            }
            #endregion

            // Both arrays go in together so their pairs stay aligned. data_count is passed by
            // reference and may shrink, and a count of 0 afterwards means nothing is left to fit.
            Utils.remove_from_2array(data, PastTimeStamps, double.NaN, data_count, ref data_count);
            if (0 == data_count) return "Error: All elements in source data array are empty";

            #region FutureTimeStamps
            // When the argument is omitted this stays null and is passed to the native calls as
            // null, and futTSCnt stays 0.
            double[] FutureTimeStamps = null;
            int futTSCnt = 0;
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {


                    if (!CDigitsArray.InitSingleDimArray(parameters[2], out FutureTimeStamps, out futTSCnt))
                    {
                        return "Error: {Future Time Stamps} array is invalid";
                    }
                    // One future stamp is needed per output value, so a 5x1 range needs exactly
                    // five.
                    if (futTSCnt != cells)
                    {
                        return "Error: {Future Time Stamps} array size must be equal to output array size";
                    }
                }
            }

            #endregion

            #region UNCERTAINTY
            bool uncertainty_BIT = false;
            if (parameters.Count > 3)
            {
                // Uncertainty stays false when omitted; it decides which native path runs below.
                if (!Utils.GetDefaultArgBool(parameters[3], ref uncertainty_BIT))
                    return "Error: Uncertainty must boolean";
            }
            #endregion
            #region LOG RETURNS

            bool LogReturns_BIT = false;
            if (parameters.Count > 4)
            {
                if (!Utils.GetDefaultArgBool(parameters[4], ref LogReturns_BIT))
                    return "Error: LogReturns must boolean";
            }
            #endregion

            // make sure LogReturns is checked before adding data, since we use after that
            if (!LogReturns_BIT)
            {
                // we made sure that error is not caused by missing values (coercion to 0)
                if (1 == Utils.in_array_CYVATRA(data, 0, data_count))
                {
                    // Zeros are rejected only when Log Returns is FALSE, and the check uses the
                    // pruned data_count.
                    return "Error: Unable to fit - please remove any zeros from the data set";
                }
            }
            #region INIT VALUE
            // Init is 0 when Log Returns is TRUE; otherwise it is the last value after pruning, so
            // data {3, 8, 6} gives 6. Parameter 5 is read with Utils.GetDefaultArgDouble only when
            // Log Returns is FALSE.
            double Init = LogReturns_BIT ? 0 : data[data_count - 1];
            if (!LogReturns_BIT)
            {
                if (parameters.Count > 5)
                {
                    if (!Utils.GetDefaultArgDouble(parameters[5], ref Init))
                    {
                        return "Error: Init Value must be a value";
                    }
                }
            } // if(!LogReturn)
            #endregion
            #region OUT ARRAY

            double[] gbm_return = new double[cells];
            #endregion
            // Uncertainty FALSE takes the two-step fit-then-generate path; TRUE hands the data and
            // both time-stamp arrays to one native call.
            if (!uncertainty_BIT)
            {
                double mu;
                double Sigma;
                // The fit must return exactly 1; only mu and Sigma come back, and no stats array
                // is requested.
                if (
                    1 !=
                    LantarioTimeGBMFitP_LLH_Ex_Core(
                       0,
                    out mu,
                    out Sigma,
                    data, data_count,
                    PastTimeStamps,
                    uncertainty_BIT ? 1 : 0,
                LogReturns_BIT ? 1 : 0,
                -1,   //idTwister 
                    error_buffer,
                    null
                    ))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                };



                // t0 defaults to the last past stamp, so default stamps for six values give t0=6.
                double t0 = null != PastTimeStamps ? PastTimeStamps[data_count - 1] : 0.0;

                if (null != PastTimeStamps && null != FutureTimeStamps)
                {
                    // When the future stamps do not start after the last past stamp, t0 moves one
                    // step before the first future stamp. With a last past stamp of 10 and future
                    // {1, 2, 3}, t0 = 1 - (2 - 1) = 0; a single future stamp gives t0 = 0.0.
                    if (FutureTimeStamps[0] <= PastTimeStamps[data_count - 1])
                    {
                        t0 = 1 < futTSCnt ? FutureTimeStamps[0] - (FutureTimeStamps[1] - FutureTimeStamps[0]) : 0.0;
                    }

                }

                // Init goes in as LastValue, together with FutureTimeStamps (possibly null) and
                // t0; the call must return 1.
                if (1 !=
                       LantarioTimeGBM_Core(
                            gbm_return,
                            cells,
                            mu,
                            Sigma,
                            Init,
                            FutureTimeStamps,
                            LogReturns_BIT ? 1 : 0,
                            t0,
                            -1,   //idTwister 
                            error_buffer
                        )
                    )
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                };
            }
            else
            {
                // Fit and generation happen in one call using the pruned data_count and Init; no
                // t0 is computed on this path, and the call must return 1.
                if (1 !=
                      LantarioTimeGBMFit_Core(
                           gbm_return,
                           cells,
                           data,
                           data_count,
                           PastTimeStamps,
                           FutureTimeStamps,
                           uncertainty_BIT ? 1 : 0,
                           LogReturns_BIT ? 1 : 0,
                           Init,
                           -1,
                           error_buffer
                          )
                    )
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }


            // out data of proper size 
            CellValue[,] obj = new CellValue[rows, columns];


            int column = 0;
            int row = 0;
            // Moves one step per value along the chosen axis, so a 1x3 range receives
            // gbm_return[0..2] at obj[0, 0..2].
            for (int i = 0; i < cells; i++)
            {
                obj[row, column] = (CellValue)gbm_return[i];
                column += column_multiplyer;
                row += row_multiplyer;
            }

            return obj;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion

    }
}
