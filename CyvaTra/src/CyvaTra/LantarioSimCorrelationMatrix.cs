/*
 * Implements the volatile array spreadsheet function LantarioSimCorrelationMatrix(input_range,
 * [type], [idSimul]). It sends the current values of several variables to a native routine and
 * spills the square matrix it fills into the formula's range. Evaluate reads the output shape and
 * the formula cell's reference, flattens the input into n values, and requires the output range to
 * be exactly n by n. Only then does it parse the type and simulation ID. The native call writes
 * n*n results into a caller-allocated array, which is copied row by row into the returned cells.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioSimCorrelationMatrix : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// rc is an array the caller sizes to vars_count squared; as a blittable double[], the
        /// native writes land directly in the managed array. Returns 1 on success.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",EntryPoint = "LantarioSimCorrelationMatrix_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioSimCorrelationMatrix_LIBCore(double[] rc, string strFncRef,
            double[] vars_data, int vars_count, int TypeOfCorrelation,
            int idSimul, int AllSimuls,
            byte[] error_buffer = null, int error_len = 0);

        private string functionName = "LantarioSimCorrelationMatrix";

        /// <summary>
        /// The first parameter is an Array so that a whole range arrives as one set of values; type
        /// and simulation ID are optional.
        /// </summary>
        public LantarioSimCorrelationMatrix()
        {
            //LantarioSimCorrelationMatrix(input_range)
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;
        bool IFunction.Volatile => true;

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public static int BaseParametersCount = 2;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int nRows = 1, nCols = 1;
            // Only the out dimensions are used here; the returned count is ignored, and the shape
            // is checked against the input later.
            Utils.GetOutputCellsCount(out nRows, out nCols, ref context);

            string to_return1;
            //Get cell ref
            if (!Utils.GetTopLeftOutputCell(out to_return1, out _, out _, ref context))
            {
                return "Error: invalid reference";
            }

            //var data
            int pNumRows = 0;
            int pNumCols = 0;
            int pNums = 0;
            double[] pd_var_data = null;
            // The input is flattened into pd_var_data, and each value counts as one variable
            // whatever the input's shape.
            if (!Utils.coerce_to_array_simple(parameters[0], ref pd_var_data, ref pNumRows, ref pNumCols))
            {
                return "Error: source variables data must be a valid array";
            }
            pNums = pNumRows * pNumCols;
            // At least two variables are needed. For example, A1:C1 gives pNums = 3, so the
            // formula must span a 3 x 3 range; otherwise the message names the required size.
            if (pNums <= 1) return "Error: source variables data must be a valid array";
            if (nRows != pNums || nCols != pNums)
            {
                return $"Error: Output matrix size must be a {pNums} x {pNums}";
            }

            //adv args
            bool bType = false; //0-linear, 1- rank
            if (parameters.Count > 1)
            {
                // As in the single correlation, false (linear) is the default and true means rank.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bType))
                {
                    return "Error: Type must be 0 or 1";
                }
            }

            //Simulation ID if needed
            int idSimul = -1, AllSimuls = 1;
            if (parameters.Count > 2) //Simulation ID
            {
                // For example, 2 gives idSimul = 2 and AllSimuls = 0. An exception during parsing
                // keeps -1 and all simulations.
                try
                {
                    double rsimul = -1;
                    if (!Utils.coerce_to_double(parameters[2], ref rsimul)) return $"Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref rsimul)) return $"Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)rsimul;
                    if (idSimul < 1) return $"Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch { }
            }

            int Type_Correlation = bType ? 1 : 0;
            // Holds pNums * pNums results, such as 9 for three variables, matching the output
            // range checked above.
            double[] pCorrMat = new double[pNums * pNums];
            byte bres = LantarioSimCorrelationMatrix_LIBCore(pCorrMat, to_return1,
                pd_var_data, pNums, Type_Correlation, idSimul, AllSimuls,
                error_buffer, 200);

            if (1 == bres)
            {
                CellValue[,] ret_buffer = new CellValue[nRows, nCols];
                int k = 0;
                // k walks pCorrMat in order, so element k lands at row k / nCols, column k %
                // nCols; in a 3 x 3 range, k = 5 fills row 1, column 2.
                for (int r = 0; r < nRows; r++)
                {
                    for (int c = 0; c < nCols; c++)
                    {
                        ret_buffer[r, c] = pCorrMat[k++];
                    }
                }
                return (ParameterValue)ret_buffer;
            }
            else
            {
                // On native failure, the shared error_buffer message is returned instead of a
                // matrix.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
