using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;

using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Same as LantarioMultiHypergeoProb but calls the Prob10 native routine, so its result differs
    /// only in what that routine computes.
    /// </summary>
    public class LantarioMultiHypergeoProb10 : ICustomFunction
    {
        /// <summary>
        /// Static, so every evaluation of this function shares one buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // Create an array for holding parameters.
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native routine with the same signature and return convention as the plain Prob routine:
        /// 1 means success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMultiHypergeoProb10_Core(out double rc, double[] s, int j, double[] d, int n, byte[] error_buffer);

        // The function's name is displayed in the Insert function dialog.
        string functionName = "LantarioMultiHypergeoProb10";

        public LantarioMultiHypergeoProb10()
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
            // Output size is computed but not used, since a single value is returned.
            int resultSize = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            double rc      = 0.0;

            double[] S; int S_i, S_j, S_size;
            if (!CDigitsArray.InitArray(parameters[0], out S, out S_size, out S_i, out S_j, false)) return "Error: {S} must be a valid array!";

            double[] D; int D_i, D_j, D_size;
            if (!CDigitsArray.InitArray(parameters[1], out D, out D_size, out D_i, out D_j, false)) return "Error: {D} must be a valid array!";

            // S and D must each be one row or one column; their lengths go to the native routine
            // unchanged.
            if ((S_i > 1) && (S_j > 1)) return "Error: {x} values must be in single row or column";
            if ((D_i > 1) && (D_j > 1)) return "Error: {D} values must be in single row or column";

            // On any return other than 1 the text in error_buffer becomes the cell value.
            if (LantarioMultiHypergeoProb10_Core(out rc, S, S_size, D, D_size, error_buffer) != 1) return Utils.ReturnErrorStr(ref error_buffer);

            return rc;

        }

        // Implement the IFunction.GetName method.
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }


}
