/*
 * Spreadsheet array function that fits three values to one column or row of data through a native
 * call and fills the calling range with a series generated from them. Evaluate sizes the output
 * from the calling range, rejects data that contains zeros, and takes Init from an optional
 * argument or from the last data value. It then calls LantarioTimeGBMVRFitP_LLH_Core into a
 * three-slot stats array and passes Mu, Sigma, alpha and Init to LantarioTimeGBMVR_Core. Both
 * native calls share one static error buffer, which supplies the message for any failure.
 */
using System.Runtime.InteropServices;
using System;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using System.Globalization;


namespace CyvaTra
{
    public class LantarioTimeGBMVRFit : ICustomFunction
    {

        #region cyvaTra functions
        /// <summary>
        /// Returns 1 on success, writing LLH, Mu, Sigma and alpha through its out parameters.
        /// Evaluate passes 0 first and leaves stats null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeGBMVRFitP_LLH_Core(int bNotCalcLLH,
            [Out] out double LLH,
            [Out] out double Mu,
            [Out] out double Sigma,
            [Out] out double alpha,
             double[] data, int data_len, int Uncertainty, int idTwister,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeConst = Utils.ERROR_BUFFERS_SIZE)]
        Byte[] error_buffer,
           [In, Out] double[] stats = null);

        /// <summary>
        /// Fills rc with rc_len values from Mu, Sigma, alpha and LastValue; Evaluate treats a
        /// return of 0 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeGBMVR_Core
        (
            [In, Out] double[] rc,
            int rc_len,
            double Mu,
            double Sigma,
            double alpha,
            double LastValue,
            int idTwister = -1,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeConst = Utils.ERROR_BUFFERS_SIZE)]
            Byte[] error_bufer = null
        );


        #endregion
        /// <summary>
        /// Four slots: the data array, then optional Uncertainty and initial value, and a fourth
        /// value that only Utils.ApplyForecastPeriods reads, as index 3.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        public LantarioTimeGBMVRFit()
        {
            // ConvertEmptyValueToZero is false on every slot, so blank cells are not turned into
            // the zeros that Evaluate rejects.
            functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Array,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero=false}
                
            };
        }
        public string Name => functionName;

        string functionName = "LantarioTimeGBMVRFit";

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
        /// Size of stats; it must equal the three out slots the fit call fills (Mu, Sigma, alpha).
        /// </summary>
        int params_cnt = 3;

        /// <summary>
        /// Static, so all instances and both native calls share it; Utils.ReturnErrorStr reads the
        /// message after a failed call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0, columns = 0;
            // rows and columns come from the calling range and are passed by reference to
            // Utils.ApplyForecastPeriods, which may change them or return false with err_msg set.
            int cells = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);
            string err_msg = "";

            if (!Utils.ApplyForecastPeriods(parameters, 3, ref rows, ref columns, ref err_msg))
                return err_msg;
            int column_multiplyer = 0;
            int row_multiplyer = 0;
            // The output runs along the longer side: a 7x1 range gives cells=7 down column 0, and
            // a 1x7 range gives cells=7 along row 0.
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
            // Flattens parameter 0 into data; data_count is the length passed to the fit call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_count))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            #region UNCERTAIN
            bool uncertainty_BIT = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_BIT))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }
            #endregion
            // we made sure that error is not caused by missing values (coercion to 0)
            if (1 == Utils.in_array_CYVATRA(data, 0, data_count))
            {
                // Zeros are rejected on every call, because this function has no Log Returns
                // switch.
                return "Error: Unable to fit - please remove any zeros from the data set";
            }


            #region INIT VALUE
            // Init defaults to the last data value, so data {5, 4, 8} gives 8. Parameter 2
            // replaces it only when present, not missing and convertible to a number.
            double Init = data[data_count - 1];
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    if (!Utils.coerce_to_double(parameters[2], ref Init))
                        return "Error: Init Value is not valid";
                }
            }

            #endregion

            #region CALCULATE PARAMETERS
            double LLH;
            double[] stats = new double[params_cnt];
            // The fit must return exactly 1; Mu, Sigma and alpha fill stats[0] to stats[2], and
            // LLH is not used afterwards.
            if (
               LantarioTimeGBMVRFitP_LLH_Core(
                   0,
                  out LLH,
                  out stats[0],
                  out stats[1],
                  out stats[2],
                data, data_count,
                uncertainty_BIT ? 1 : 0,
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
            double[] gbm_return = new double[cells];

            // The three fitted values go in by position, and Init is passed as LastValue.
            coreResult =
                LantarioTimeGBMVR_Core(
                gbm_return,
                cells,
                stats[0],// Mu
                stats[1],// Sigma
                stats[2],// alpha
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
            // Moves one step per value along the chosen axis, so a 3x1 range receives
            // gbm_return[0..2] at obj[0..2, 0].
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
