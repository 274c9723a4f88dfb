/*
 * Spreadsheet array function that fits six values to one column or row of data through a native
 * call, then fills the calling range with a series generated from those values by a second native
 * call. Evaluate reads the size of the output range and checks the data and the optional
 * Uncertainty, Log Returns and initial-value arguments. It calls LantarioTimeGBMAJFitP_LLH_Core
 * into a six-slot stats array, passes those values in order to LantarioTimeGBMAJ_Core, and lays
 * the result into a row or a column. Both native calls share one static error buffer, which
 * supplies the message text whenever a call reports failure.
 */
using System.Runtime.InteropServices;
using System;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using System.Globalization;


namespace CyvaTra
{
    public class LantarioTimeGBMAJFit : ICustomFunction
    {

        #region cyvaTra functions
        /// <summary>
        /// Fit entry point. It returns 1 on success and writes LLH plus six values through its out
        /// parameters; any other return leaves the message in error_buffer, whose marshalled size
        /// is fixed at Utils.ERROR_BUFFERS_SIZE bytes. Evaluate passes 0 as the first argument and
        /// leaves stats null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeGBMAJFitP_LLH_Core(int bNotCalcLLH,
            [Out] out double LLH,
            [Out] out double mu,
            [Out] out double omega,
            [Out] out double b1,
            [Out] out double b2,
            [Out] out double z0,
            [Out] out double z1,
             double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeConst = Utils.ERROR_BUFFERS_SIZE)]
        Byte[] error_buffer,
           [In, Out] double[] stats = null);

        /// <summary>
        /// Generation entry point: fills rc with rc_len values from the six scalars, the LogReturn
        /// flag and LastValue. Evaluate treats only a return of 0 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeGBMAJ_Core
        (
            [In, Out] double[] rc,
            int rc_len,
            double mubar,
            double Sigma,
            double MuJump,
            double SigmaJump,
            double Pjump,
            double PjumpUp,
            int LogReturn,
            double LastValue,
            int idTwister = -1,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeConst = Utils.ERROR_BUFFERS_SIZE)]
            Byte[] error_bufer = null
        );


        #endregion
        /// <summary>
        /// Five slots: the required data array, then optional Uncertainty, Log Returns and initial
        /// value, and a fifth value that only Utils.ApplyForecastPeriods reads, as index 4.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        public LantarioTimeGBMAJFit()
        {
            // ConvertEmptyValueToZero is false on every slot, so blank cells are not read as 0 and
            // the zero check in Evaluate catches only real zeros.
            functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Array,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
            };
        }
        public string Name => functionName;

        string functionName = "LantarioTimeGBMAJFit";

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
            // Volatile, so the spreadsheet re-evaluates this function on every recalculation, not
            // only when its inputs change.
            get { return true; }
        }

        /// <summary>
        /// Size of stats; it must equal the six out slots the fit call fills and the generation
        /// call reads back.
        /// </summary>
        int params_cnt = 6;

        /// <summary>
        /// Static, so all instances and both native calls write into the same buffer;
        /// Utils.ReturnErrorStr reads the message from it after a failing call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0, columns = 0;
            // rows and columns start from the calling range and are passed by reference to
            // Utils.ApplyForecastPeriods, which may change them; when it returns false, err_msg
            // becomes the cell result.
            int cells = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);
            string err_msg = "";

            if (!Utils.ApplyForecastPeriods(parameters, 4, ref rows, ref columns, ref err_msg))
                return err_msg;
            int column_multiplyer = 0;
            int row_multiplyer = 0;
            // The output runs along the longer side. A 5x1 range gives cells=5 written down column
            // 0, and a 1x5 range gives cells=5 along row 0. A square 3x3 range counts as rows, so
            // only column 0 is written.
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
            // OK, now adjust according to what size we actually got 
            double[] data;
            int data_count;
            // Flattens parameter 0 into data; data_count is the length that every later step and
            // both native calls use.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_count))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            #region UNCERTAIN
            bool uncertainty_BIT = false;
            if (parameters.Count > 1)
            {
                // Uncertainty stays false when the argument is omitted; a non-boolean value ends
                // evaluation with the error string.
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_BIT))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }
            #endregion
            #region LOG RETURNS
            bool LogReturns_BIT = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref LogReturns_BIT))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }
            #endregion

            // make sure LogReturns is checked before adding data, since we use after that
            if (!LogReturns_BIT)
            {
                // we made sure that error is not caused by missing values (coercion to 0)
                if (1 == Utils.in_array_CYVATRA(data, 0, data_count))
                {
                    // Reached when Utils.in_array_CYVATRA reports 1 for the value 0 in data; zeros
                    // are rejected only when Log Returns is FALSE.
                    return "Error: Unable to fit - please remove any zeros from the data set";
                }
            }

            #region INIT VALUE
            // Init stays NaN when Log Returns is TRUE and is passed to the generation call
            // unchanged in that case.
            double Init = double.NaN;
            if (!LogReturns_BIT) // I represented in tool that Last value is not Required when Log Returns is TRUE.
            {
                // Defaults to the last data value, so data {4, 5, 7} gives Init=7. Parameter 3
                // replaces it only when present, not missing and convertible to a number.
                Init = data[data_count - 1];
                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                    {
                        if (!Utils.coerce_to_double(parameters[3], ref Init))
                            return "Error: Init Value is not valid";
                    }
                }
            } // if(!LogReturn)
            #endregion

            #region CALCULATE PARAMETERS
            double LLH;
            double[] stats = new double[params_cnt];
            // The fit must return exactly 1; its outputs land in stats[0] to stats[5] in
            // declaration order, and LLH is not read afterwards.
            if (
               LantarioTimeGBMAJFitP_LLH_Core(
                   0,
                  out LLH,
                  out stats[0],
                  out stats[1],
                  out stats[2],
                  out stats[3],
                  out stats[4],
                  out stats[5],
                data, data_count,
                uncertainty_BIT ? 1 : 0,
                LogReturns_BIT ? 1 : 0,
                -1,   //idTwister 
                error_buffer)
                !=
                1)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            #endregion

            #region GENERATE SERIES
            Byte coreResult;
            // Sized to cells, the longer side of the range, so the native call fills exactly the
            // values the layout loop copies.
            double[] gbm_return = new double[cells];

            // The six fitted values go in by position, stats[0] to stats[5], followed by the Log
            // Returns flag and Init.
            coreResult =
                LantarioTimeGBMAJ_Core(
                gbm_return,
                cells,
                stats[0],// mu
                stats[1],// omega
                stats[2],// b1
                stats[3],// b2
                stats[4],// z0
                stats[5],// z1
                LogReturns_BIT ? 1 : 0,
                Init,
                -1, error_buffer);
            // Only 0 counts as failure here, while the fit call above must return exactly 1.
            if (0 == coreResult)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            };
            #endregion
            // out data of proper size 
            CellValue[,] obj = new CellValue[rows, columns];


            int column = 0;
            int row = 0;
            // Moves one step per value along the chosen axis. With row_multiplyer=1, a 4x1 range
            // receives gbm_return[0..3] at obj[0..3, 0].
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
