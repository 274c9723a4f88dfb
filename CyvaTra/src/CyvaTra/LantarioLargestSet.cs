/*
 * Provides a volatile spreadsheet function that fills the whole output range with values from the
 * native LantarioLargestSet_LIBCore, based on a distribution expression, a count N and an optional
 * U. Evaluate first reads the output shape, then validates the distribution, N and U. Next it
 * allocates a buffer of exactly the output cell count and passes that count to the native call,
 * then copies the buffer into the output cells row by row. Native errors come back as text from
 * the static error_buffer, which all instances share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLargestSet : ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLargestSet_LIBCore(double[] rc, int rc_len, string Distribution, 
            int N, ref double U, int idTwister = -1, byte[] error_bufer = null);


        #region ICustomFunction Members
        readonly ParameterInfo[] functionParameters;
        public LantarioLargestSet()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };

        }

        /// <summary>
        /// The native routine writes its failure text here, and Utils.ReturnErrorStr reads it back.
        /// Because the field is static, every call of this function uses the same buffer.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioLargestSet";
        public string Name
        {
            get { return functionName; }
        }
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
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows = 1;
            int cols = 1;
            // The output shape is read before any input is validated, because the number of values
            // requested depends on the size of the output range.
            int rc_size = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            string Dist;
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out Dist))
                return "Error: Distribution is not valid. Please refer to the help file for allowed options";

            int count_N = 0;
            if (Utils.param_is_missing(parameters[1])) return "Error: N is missing";
            if (!Utils.coerce_to_int(parameters[1], ref count_N)) return "Error: N must be a positive integer";


            // U stays -1 unless a non-empty third argument is given, and a U that cannot be read
            // as a double stops evaluation.
            double U = -1;
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    if (!Utils.coerce_to_double(parameters[2], ref U)) return "Error: U is not valid";
                }
            }
            byte rcb = 0;
            // The buffer has one slot per output cell, and its length is passed as rc_len.
            double[] rc = new double[rc_size];
            rcb = LantarioLargestSet_LIBCore(rc, rc_size, Dist, count_N, ref U, -1, error_buffer);
            if (rcb == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The copy is row-major: for a 3x2 output, rc[0] goes to (0,0), rc[1] to (0,1) and
            // rc[2] to (1,0). Since rows times cols is the rc_size the buffer was built with,
            // count stays within rc.
            CellValue[,] CellsPtr = new CellValue[rows, cols];
            int count = 0;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    CellsPtr[i, j] = (CellValue)rc[count++];

            return CellsPtr;


        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

       
    }
}
