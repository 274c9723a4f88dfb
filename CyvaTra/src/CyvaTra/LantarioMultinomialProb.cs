/*
 * Evaluates a formula that takes two one-dimensional lists, S and p, and returns one number
 * computed by a native routine in ModelRisk_CoreForLIB.dll. Evaluate flattens each argument into
 * an array of doubles and refuses any argument that has more than one row and more than one
 * column. It then hands both arrays and their lengths to the native routine. A static error
 * buffer, shared by every evaluation of this class, brings the routine's failure text back to the
 * cell.
 */
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;

using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioMultinomialProb : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // Create an array for holding parameters.
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The single result is written to the out parameter rc. A return of 1 means success, and
        /// any other value leaves the message in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMultinomialProb_Core(out double rc, double[] s, int j, double[] d, int n, byte[] error_buffer);

        // The function's name is displayed in the Insert function dialog.
        string functionName = "LantarioMultinomialProb";

        public LantarioMultinomialProb()
        {
            // Initialize the array of parameters.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.ValueOrArray) { ConvertEmptyValueToZero = false},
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

        ParameterType IFunction.ReturnType => ParameterType.ValueOrArray;
        bool IFunction.Volatile => true;

        // Implement the Evaluate method to calculate the IFunction value.
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows       = 0;
            int cols       = 0;
            int resultSize = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            double rc      = 0.0;

            double[] S; int S_i, S_j, S_size;
            if (!CDigitsArray.InitArray(parameters[0], out S, out S_size, out S_i, out S_j, false)) return "Error: {S} must be a valid array!";

            double[] D; int D_i, D_j, D_size;
            // The second argument is stored in D but reported to the user as {p}. It is converted
            // before either shape check runs.
            if (!CDigitsArray.InitArray(parameters[1], out D, out D_size, out D_i, out D_j, false)) return "Error: {p} must be a valid array!";

            if ((S_i > 1) && (S_j > 1)) return "Error: {x} values must be in single row or column";
            // A 1 by 5 or 5 by 1 list is accepted; a 3 by 2 block is refused because both extents
            // exceed 1.
            if ((D_i > 1) && (D_j > 1)) return "Error: {p} values must be in single row or column";

            // Each array travels with its own length, S_size and D_size. On a return other than 1,
            // the buffer's message is returned in place of a number.
            if (LantarioMultinomialProb_Core(out rc, S, S_size, D, D_size, error_buffer) != 1) return Utils.ReturnErrorStr(ref error_buffer);

            // The cell receives the one double the native routine placed in rc.
            return rc;
        }

        // Implement the IFunction.GetName method.
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }


}
