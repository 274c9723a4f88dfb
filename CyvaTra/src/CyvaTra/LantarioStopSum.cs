/*
 * Defines a volatile spreadsheet function that passes one distribution expression, a total and an
 * optional timeout to a native routine. It spreads the routine's results over the cells the
 * formula covers. Evaluate always uses the array entry point, sized by Utils.GetOutputCellsCount,
 * even for a single cell. One cell is returned as a number with infinity markers, several cells as
 * a row-major CellValue grid. A zero return byte yields the message from the static error buffer.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;


namespace CyvaTra
{
    public class LantarioStopSum : ICustomFunction, IFunction
    {
        /// <summary>
        /// Three slots: the distribution and total are required, the timeout is optional.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Fills rc_len results in one call; this class always passes idTwister as -1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioStopSum_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStopSum_LIBCore(
                double[] rc,
                Int32 rc_len,
                string Distribution,
                double total,
                Int32 Timeout = 0,
                Int32 idTwister = -1,
                byte[] error_bufer = null);

        string functionName = "LantarioStopSum";

        public LantarioStopSum()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false}
            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                // Volatile, so the engine recalculates this function on every recalculation rather
                // than only when its inputs change.
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string sCdist = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out sCdist)) {
                return "Error: Distribution is not valid. Please refer to the help file for allowed options";
            }

            double dtotal = 0;
            // A missing total gets its own message before any conversion is attempted.
            if( Utils.param_is_missing(parameters[1]))
                return "Error: Total is missing";
            if(!Utils.coerce_to_double(parameters[1],ref dtotal))
                return "Error: Total must be a value";// total must be value

            // The coerce result is not checked, so an unconvertible timeout leaves 0; the value is
            // later cast to Int32, which truncates 2.9 to 2.
            double timeout = 0.0;
            if (parameters.Count > 2) {
                Utils.coerce_to_double(parameters[2], ref timeout);
            }

            Int32 result_rows_count;
            Int32 result_cols_count;
            Int32 result_cells_count = Utils.GetOutputCellsCount(out result_rows_count, out result_cols_count, ref context);

            byte res = 0;
            double[] rcout = new double[result_cells_count];
            res = LantarioStopSum_LIBCore(rcout, result_cells_count, sCdist, dtotal, (Int32)timeout, -1, error_buffer);
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // For one cell, double.MaxValue and double.MinValue map to the positive and negative
            // infinity markers, and any other infinity to INFINITE_ALL.
            if (result_cells_count == 1)
            {
                if (rcout[0] == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rcout[0] == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rcout[0]))
                    return Utils.INFINITE_ALL;
                return rcout[0];
            }

            CellValue[,] ret = new CellValue[result_rows_count, result_cols_count];

            // Results are read in row-major order, so rcout[result_cols_count] fills ret[1,0].
            Int32 idx = 0;
            for (int i = 0; i < result_rows_count; i++)
            {
                for (int j = 0; j < result_cols_count; j++)
                    ret[i, j] = Utils.return_distrib_value(rcout[idx++]);
            }
            return ret;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
