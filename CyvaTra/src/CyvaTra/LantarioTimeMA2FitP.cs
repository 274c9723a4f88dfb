using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// Fits a MA(1) or MA(2) process to timeseries data (i.e. forcing the magnitude of the lagged 
    /// data estimates to sum to 1. A,B,P and Q are the MA(1) and MA(2) parameters. M and S are
    /// typically 1 and 0, but can be used with any normal-based process to shift and scale between
    /// normal and non-normal as follows: Forecast(t) = M + S {Normal-based process(t)}.
    /// </summary>
    public class LantarioTimeMA2FitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One buffer shared by every call to this function; the native fit writes its error text
        /// here and it is read back straight after a failed call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// DLL-link to computing of <see cref="CyvaTra.LantarioTimeMA2FitP"/>
        //CORE_API(LantarioTimeMA2FitP_LLH_Core) - Array-interface function
        ///		bNotCalcLLH - if <>0 -calculate LLH, else - don't calculate LLH (return -1.)
        ///		mu - mean of 
        ///		sigma - standard sigma
        ///		b1 - 
        ///		b2 - 
        ///		z0 - 
        ///		z_1 - 
        ///		z_last - 
        ///		z_last_1 - 
        ///		data - input data array
        ///		data_len - length of 'data' array
        ///		Uncertainty - is <>0 - use uncertainty (default value is 0)
        ///		LogReturns - is <>0 - data is LogReturns (default value is 0)
        ///		idTwister - what kind of twister is used - 0 - system, 1 - MT
        ///		error_buffer - text-buffer for error message (if result value >0)
        ///		stats - double[] array of distribution statistics - pass null if not used
        /// </summary>
        /// <returns>0 - ERROR (see text in error_buffer)</returns>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioTimeMA2FitP_LLH_Core(
           Int32 bNotCalcLLH,
           out double LLH,
           out double mu,
           out double sigma,
           out double b1,
           out double b2,
           out double z0,
           out double z_1,
           out double z_last,
           out double z_last_1,
        double[] data,
           Int32 data_len,
           Int32 Uncertainty,
           Int32 LogReturns,
           Int32 idTwister,
        byte[] error_buffer,
        double[] stats = null
        );
        private String functionName = "LantarioTimeMA2FitP";
        /// <summary>
        /// Number of values the native fit returns: mu, sigma, b1, b2, z0, z_1, z_last and
        /// z_last_1, in that order. The output range must hold exactly eight cells.
        /// </summary>
        private int params_cnt = 8;

        /// <summary>
        /// Create function <see cref="CyvaTra.LantarioTimeMA2FitP"/>
        /// </summary>
        public LantarioTimeMA2FitP()
        {
            // Three arguments: the data array, then optional Uncertainty and LogReturns flags.
            // Empty cells are not turned into zero, so a blank optional argument stays missing.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.DefaultIsMissing) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
        };
        }

        /// <summary>
        /// Create function <see cref="CyvaTra.LantarioTimeMA2FitP"/>
        /// </summary>
        public string Name { get { return functionName; } }

        /// <summary>
        /// Create function <see cref="CyvaTra.LantarioTimeMA2FitP"/>
        /// </summary>
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        /// <summary>
        /// Create function <see cref="CyvaTra.LantarioTimeMA2FitP"/>
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        /// <summary>
        /// Create function <see cref="CyvaTra.LantarioTimeMA2FitP"/>
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Evaluate function <see cref="CyvaTra.LantarioTimeMA2FitP"/>.
        /// </summary>
        /// <param name="parameters">The input parameters.</param>
        /// <returns>The result.</returns>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string address;
            int row_count;
            int col_count;

            // The output size is checked first, so a wrong selection fails before any input is
            // parsed or the fit is run.
            int cnt = Utils.GetOutputCellsCount(out address, out row_count, out col_count, ref context);
            // The range must be one row or one column of exactly eight cells. For example, 8x1
            // passes, but 4x2 fails even though it also holds eight cells.
            if (cnt != this.params_cnt || (row_count != 1 && col_count != 1))
                return String.Format("Error: Output array must be of({0}x2) or(2x{0}) cells size", this.params_cnt);

            /* initialize arguments */
            double[] pdata;
            int data_len;
            // Flattens the data argument into a plain array and its length. Anything that cannot
            // be read as numbers stops here.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out pdata, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            /* get the Uncertainty argument */
            bool bUncert = false;
            // The flags are only read when supplied. A flag that is left out stays false.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncert)) return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }
            /* get the LogReturns argument */
            bool bLogReturns = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref bLogReturns)) return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            // Unless the data are already log returns, a zero anywhere in the series is rejected
            // before the native call.
            if (!bLogReturns && 1 == Utils.in_array_CYVATRA(pdata, 0, data_len))
            {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }
            /* fit data */
            double llh = double.NaN;
            // The eight out arguments are bound to slots 0 to 7 in the native parameter order, and
            // that order is also the order written to the cells.
            double[] mas = new double[this.params_cnt];
            // The first argument is 0, which per the native notes skips the LLH calculation. Only
            // a return value of 1 counts as success.
            if (1 != LantarioTimeMA2FitP_LLH_Core(0, out llh, out mas[0], out mas[1], out mas[2], out mas[3], out mas[4]
                , out mas[5], out mas[6], out mas[7], pdata, data_len,
                bUncert ? 1 : 0, bLogReturns ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // Results go down the column when the range is taller than it is wide, and along the
            // row otherwise.
            CellValue[,] result = new CellValue[row_count, col_count];
            if (row_count > col_count)
                for (int i = 0; i < this.params_cnt; i++)
                    result[i, 0] = mas[i];
            else
                for (int i = 0; i < this.params_cnt; i++)
                    result[0, i] = mas[i];

            return result;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
