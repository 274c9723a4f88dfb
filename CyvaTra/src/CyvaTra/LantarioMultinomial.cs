/*
 * Evaluates a formula that takes a scalar n and a one-dimensional list p. It asks a native routine
 * in ModelRisk_CoreForLIB.dll to fill one output value per element of p and returns those values
 * as a cell array. Evaluate validates the inputs, calls the routine, and then shapes the result as
 * a row or column to match the calling range. The static error buffer is shared across all
 * evaluations of this class and is where a failure message is read from.
 */
using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;

using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioMultinomial : ICustomFunction
    {
        // Create an array for holding parameters.
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The routine fills rc, sized by rc_len. Success is signalled by a return of 1, and any
        /// other value means error_buffer carries the failure text.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMultinomial_Core(double[] rc, int rc_len, double n, double[] p, int w, int idTwister, byte[] error_buffer);

        // The function's name is displayed in the Insert function dialog.
        string functionName = "LantarioMultinomial";

        public LantarioMultinomial()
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
        /// Volatile, so every recalculation re-runs the native routine even when n and p are
        /// unchanged.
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
            double[] p                = null;
            int p_i                   = 0;
            int p_j                   = 0;
            int p_size                = 0;

            // Convert the parameter values to doubles.
            if (!Utils.coerce_to_double(parameters[0], ref n)) return "Error: N must be a value";
            if (!CDigitsArray.InitArray(parameters[1], out p, out p_size, out p_i, out p_j, false)) return "Error: {p} must be a valid array!";
            // Rejects p only when it spans more than one row and more than one column, so 1 by 4
            // and 4 by 1 pass but 2 by 2 does not.
            if((p_i > 1) && (p_j > 1)) return "Error: {p} values must be in single row or column";

            // Output length equals the number of entries in p; four entries produce four results.
            double[] rc = new double[p_size];

            // p_size is passed both as rc_len and as w, with -1 as idTwister. On any return other
            // than 1, the buffer's message is returned instead of the array.
            if (LantarioMultinomial_Core(rc, p_size, n, p, p_size, -1, error_buffer) != 1) return Utils.ReturnErrorStr(ref error_buffer);

            // A calling range such as 1 by 4, with columns greater than or equal to rows, receives
            // a single row; a range such as 4 by 1 receives a single column.
            if (cols >= rows)
            {
                CellValue[,] result = new CellValue[1, p_size];
                for (int i = 0; i < p_size; i++) result[0, i] = rc[i];
                return result;
            }
            else
            {
                CellValue[,] result = new CellValue[p_size, 1];
                for (int i = 0; i < p_size; i++) result[i, 0] = rc[i];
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
