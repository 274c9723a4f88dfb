/*
 * Wraps a native model fit as a volatile spreadsheet array function that returns seven fitted
 * values. Evaluate validates the caller's output range first, so a badly sized range fails before
 * any data is read. It then parses the data array and the optional flags, rejects zeros unless log
 * returns are on, and calls the native routine. The seven results are copied into a single row or
 * column matching the range. Native failures surface as text taken from a static error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using System.Threading;

namespace CyvaTra {
    public class LantarioTimeARMAFitP : ICustomFunction {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Native routine. A return of 1 is success, and anything else means error_buffer holds a
        /// message. Out values arrive as mu, omega, a, b, e0, e_last, r_last, and that order is
        /// kept on the sheet.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeARMAFitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega, out double a, out double b, out double e0, out double e_last, out double r_last, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);

        string functionName = "LantarioTimeARMAFitP";
        /// <summary>
        /// This is the count of fitted values, and it must equal the number of output cells.
        /// </summary>
        int params_cnt = 7;

        public LantarioTimeARMAFitP() {
            // Argument slots are data, Uncertainty and LogReturns, in that order.
            // ConvertEmptyValueToZero is false, so blank cells are not read as zeros.
            functionParameters = (new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},// Uncertainty
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}, // LogReturns
            });
        }

        public string Name { get { return functionName; } }


        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            // Parameter count
            string strRef;
            int rows, cols;
            int output_cnt = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            // A 7x1 or 1x7 range is accepted. Any range with seven cells that is not a single line
            // is impossible, so in practice only the exact count is tested here beyond the line
            // shape.
            if (output_cnt != params_cnt || (rows != 1 && cols != 1))
                return string.Format("Error: Output array must be of({0}x2) or(2x{0}) cells size", params_cnt);


            double[] data;
            int data_len;
            if (!(CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len)))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool uncertainty = false;
            // An absent flag keeps its false default. A present flag that is not a boolean stops
            // evaluation with error text.
            if (parameters.Count > 1) {
                if (!(Utils.GetDefaultArgBool(parameters[1], ref uncertainty)))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }

            bool logReturns = false;
            if (parameters.Count > 2) {
                if (!(Utils.GetDefaultArgBool(parameters[2], ref logReturns)))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }
            // With LogReturns false, data containing zeros is refused before the native call.
            if ((!logReturns) && 1 == Utils.in_array_CYVATRA(data, 0, data_len)) {
                return "Error: Unable to fit - please remove any zeros from the data set";
            }

            double LLH = double.NaN;
            double[] double_res = new double[params_cnt];

            // All seven out parameters write directly into double_res.
            if (1 != LantarioTimeARMAFitP_LLH_Core(0, out LLH, out double_res[0], out double_res[1], out double_res[2], out double_res[3], out double_res[4], out double_res[5], out double_res[6], data, data_len, (uncertainty ? 1 : 0), (logReturns ? 1 : 0), -1, error_buffer))
                return Utils.ReturnErrorStr(ref error_buffer);

            CellValue[,] string_res = new CellValue[rows, cols];
            // A 7x1 range has rows 7 > cols 1, so each value goes in its own row. A 1x7 range
            // places them across one row.
            if (rows > cols) {
                for (int i = 0; i < params_cnt; i++)
                    string_res[i, 0] = double_res[i];
            } else {
                for (int i = 0; i < params_cnt; i++)
                    string_res[0, i] = double_res[i];
            }
            return string_res;
        }

        string IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        /// <summary>
        /// A single static buffer serves every call of this class. The native routine writes into
        /// it on failure, and ReturnErrorStr converts it to text.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
