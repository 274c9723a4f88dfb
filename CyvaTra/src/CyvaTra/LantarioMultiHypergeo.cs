/*
 * Evaluates a spreadsheet formula that takes a scalar n and a one-dimensional list D, passes both
 * to a native routine in ModelRisk_CoreForLIB.dll that fills one output value per element of D,
 * and returns those values as a cell array. Evaluate checks its inputs first, then calls the
 * native routine, then chooses a row or column layout from the shape of the calling range. The
 * static error buffer is shared by every evaluation of this class and carries the native routine's
 * failure text back to the cell.
 */
using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;

using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioMultiHypergeo : ICustomFunction
    {
        // Create an array for holding parameters.
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The routine writes into rc, whose length is passed as rc_len; the caller treats a return
        /// of 1 as success and any other value as failure with a message in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMultiHypergeo_Core(double[] rc, int rc_len, double n, double[] D, int w, int idTwister, byte[] error_buffer);

        // The function's name is displayed in the Insert function dialog.
        string functionName = "LantarioMultiHypergeo";

        public LantarioMultiHypergeo()
        {
            // Initialize the array of parameters.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.ValueOrArray) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                 new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
            };
        }
        // Implement the IFunction.Name property.
        public string Name
        {
            get { return functionName; }
        }

        // Implement the IFunction.Parameters property to return an array of parameters.
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType => ParameterType.Value;
        /// <summary>
        /// Volatile, so the host recalculates this cell on every recalculation, not only when n or
        /// D change.
        /// </summary>
        bool IFunction.Volatile => true;

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // Implement the Evaluate method to calculate the IFunction value.
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows                  = 0;
            int cols                  = 0;
            int resultSize            = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            double n                  = 0.0;
            double[] D                = null;
            int D_i                   = 0;
            int D_j                   = 0;
            int D_size                = 0;

            // Convert the parameter values to doubles.
            if (!Utils.coerce_to_double(parameters[0], ref n)) return "Error: N must be a value";
            if (!CDigitsArray.InitArray(parameters[1], out D, out D_size, out D_i, out D_j, false)) return "Error: {D} must be a valid array!";
            // Only a single row or column is accepted: extents of 3 and 1 pass, while 2 and 2 are
            // rejected because both exceed 1.
            if((D_i > 1) && (D_j > 1)) return "Error: D values must be in single row or column";

            // One output slot per element of D, so a three-element D yields three results.
            double[] rc = new double[D_size];

            // rc_len and w both receive D_size, and -1 is passed as idTwister. On a return other
            // than 1, the buffer's text becomes the cell's error string and rc is discarded.
            if (LantarioMultiHypergeo_Core(rc, D_size, n, D, D_size, -1, error_buffer) != 1) return Utils.ReturnErrorStr(ref error_buffer);

            // A calling range with at least as many columns as rows, such as 1 by 5, gets a
            // single-row array; a taller one, such as 5 by 1, gets a column. Equal counts take the
            // row branch.
            if (cols >= rows)
            {
                CellValue[,] result = new CellValue[1, D_size];
                for (int i = 0; i < D_size; i++) result[0, i] = rc[i];
                return result;
            }
            else
            {
                CellValue[,] result = new CellValue[D_size, 1];
                for (int i = 0; i < D_size; i++) result[i, 0] = rc[i];
                return result;
            }
        }

        // Implement the IFunction.GetName method.
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }



}
