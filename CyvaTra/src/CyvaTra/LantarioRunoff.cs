/*
 * Exposes three native routines from ModelRisk_CoreForLIB.dll as spreadsheet array functions. Each
 * Evaluate checks its arguments and sizes a double buffer to the output range. It then calls the
 * native routine with -1 as idTwister and the class's static error buffer, returning the buffer's
 * message on failure. LantarioRunoff and LantarioSample copy the native results straight into the
 * output row by row. LantarioShuffle instead reads them as positions in its input array and
 * returns the input cells in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioRunoff : ICustomFunction, IFunction
    {
        /// <summary>
        /// Strings are marshalled as UTF-16. The routine fills rc with rc_len values; a return of 0
        /// is treated as failure, and error_buffer is then read for the message.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",
                    CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioRunoff_LIBCore(double[] rc, int rc_len,
                                      double n,
                                      string TimeObject,
                                      double[] TimeStamps, int TimeStamps_length,
                                      string ClaimSizeObject,
                                      double TimeOutParam,
                                      int idTwister,
                                      byte[] error_buffer);
        /// <summary>
        /// Arguments in order: N, the time distribution expression, the time-stamp range or array,
        /// an optional claim-size expression and an optional timeout.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
};
        string functionName = "LantarioRunoff";
        public LantarioRunoff()
        { }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        /// <summary>
        /// Volatile, so the spreadsheet runs the native routine again on each recalculation instead
        /// of keeping the last result.
        /// </summary>
        bool IFunction.Volatile { get { return true/*isVolatile*/; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double n = 0;
            if (!Utils.coerce_to_double(parameters[0], ref n)) { return "Error: N must be a valid value"; }

            bool isTimeObjectName = true;
            double time_distVal = 0;
            string TimeObject = "";
            // GetDistributionExpression turns the argument into the text handed to the native
            // routine as TimeObject.
            if (!Utils.GetDistributionExpression(parameters[1], out TimeObject, out isTimeObjectName, out time_distVal, false))
                return "Error: \"TimeObject\" is not valid. Please refer to the help file for allowed options";

            double[] TimeStamps;
            int data_len;
            int rows;
            int cols;

            if (!CDigitsArray.InitArray(parameters[2], out TimeStamps, out data_len, out rows, out cols, false))
            {
                return "Error: {TimeStamps} array is not valid.";
            }

            bool isClaimSizeObjectName = true;
            double size_distVal = 0;
            string ClaimSizeObject = "";

            // When the fourth argument is absent or missing, ClaimSizeObject keeps its initial
            // value and no validation runs.
            if (parameters.Count() > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.GetDistributionExpression(parameters[3], out ClaimSizeObject, out isClaimSizeObjectName, out size_distVal, false))
                        return "Error: \"ClaimSizeObject\" is not valid. Please refer to the help file for allowed options";
                }
            }

            // Used when the fifth argument is absent or missing; a supplied value must read as a
            // number.
            double TimeOutParam = 60000;
            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    if (!Utils.coerce_to_double(parameters[4], ref TimeOutParam))
                    {
                        return "Error: Timeout value is not valid";
                    }
                }
            }

            int uRows = 1;
            int uCols = 1;
            int out_cells = Utils.GetOutputCellsCount(out uRows, out uCols, ref context);
            // Only a single row or a single column is accepted: 1×N and N×1 ranges pass, while a
            // 2×3 range is rejected.
            if (uRows > 1 && uCols > 1) { return "Error: output array must 1-dimensional"; }

            double[] rc = new double[out_cells];
            byte success = LantarioRunoff_LIBCore(rc, out_cells,
                                      n,
                                      TimeObject,
                                      TimeStamps, data_len,
                                      ClaimSizeObject,
                                      TimeOutParam,
                                      -1,
                                      error_buffer);
            if (success == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            CellValue[,] returnValue = new CellValue[uRows, uCols];
            int cpt = 0;
            // Because the range is one-dimensional, this row-by-row copy places rc in order along
            // it.
            for (int r = 0; r < uRows; r++)
            {
                for (int c = 0; c < uCols; c++)
                    returnValue[r, c] = rc[cpt++];
            }
            return returnValue;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// One buffer per class, shared by every call to Evaluate; the native routine writes its
        /// failure message into it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    public class LantarioSample : ICustomFunction, IFunction
    {
        /// <summary>
        /// Fills rc_len values from arr. Here success means a return of exactly 1, whereas
        /// LantarioRunoff tests only for 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",
                    CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioSample_Core(double[] rc, int rc_len, double[] arr, long arr_len, int idTwister, byte[] error_bufer = null);
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false }
};
        string functionName = "LantarioSample";
        public LantarioSample()
        { }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return true/*isVolatile*/; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int r1, c1;
            int cells = Utils.GetOutputCellsCount(out r1, out c1, ref context);
            double[] arr;
            int arr_length;
            // The input is flattened to one dimension, and its own length is passed as arr_len, so
            // the input and output sizes may differ.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out arr, out arr_length))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            double[] rc = new double[cells];
            byte success = LantarioSample_Core(rc, cells, arr, arr_length, -1, error_buffer);
            if (success != 1) { return Utils.ReturnErrorStr(ref error_buffer); }

            CellValue[,] returnValue = new CellValue[r1, c1];
            int cpt = 0;
            // rc is laid into the output row by row; with a 2×3 range, rc[4] lands at row 1,
            // column 1.
            for (int r = 0; r < r1; r++)
            {
                for (int c = 0; c < c1; c++)
                    returnValue[r, c] = rc[cpt++];
            }
            return returnValue;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    public class LantarioShuffle : ICustomFunction, IFunction
    {
        /// <summary>
        /// Only a count and a result buffer cross to native code, never the input values, so text
        /// and other non-numeric cells can be reordered too.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",
                    CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioShuffle_Core(double[] rc, int rc_len, int idTwister, byte[] error_buffer);
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false }
};
        string functionName = "LantarioShuffle";
        public LantarioShuffle()
        { }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return true/*isVolatile*/; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows, cols;
            int out_cells = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            int cells, r, c;

            // A single value has nothing to reorder and is returned as it came in.
            if (parameters[0].IsArray == true)
            {
                r = parameters[0].ArrayValue.GetLength(0);
                c = parameters[0].ArrayValue.GetLength(1);
                cells = r * c;
            }
            else
            {
                cells = 1;
                return parameters[0];
            }

            // The output range must hold exactly as many cells as the input array.
            if (out_cells != cells) return "Error: input and output arrays must contain same number of elemens";

            double[] rc = new double[out_cells];
            // The routine fills rc with `cells` values, each read below as a row-major index into
            // the input.
            byte success = LantarioShuffle_Core(rc, cells, -1, error_buffer);
            if (success != 1) { return Utils.ReturnErrorStr(ref error_buffer); }

            // The result takes the input's shape, r×c, rather than the output range's shape.
            CellValue[,] returnValue = new CellValue[r, c];
            int cpt = 0;
            int row_ind, col_ind;
            for (int j = 0; j < r; j++)
            {
                for (int k = 0; k < c; k++)
                {
                    // Splits each index into an input row and column: with 3 columns, 5 becomes
                    // row 1, column 2. The values are cast to int, so they must be whole numbers
                    // from 0 to cells−1.
                    row_ind = (int)(rc[cpt] / c);
                    col_ind = (int)rc[cpt] % c;
                    returnValue[j, k] = parameters[0].ArrayValue[row_ind, col_ind];
                    cpt++;
                }
            }
            return returnValue;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
