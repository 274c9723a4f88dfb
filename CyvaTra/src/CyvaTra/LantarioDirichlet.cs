/*
 * Exposes a one-argument spreadsheet function that checks an alpha array, passes it to a native
 * routine in ModelRisk_CoreForLIB.dll, and spills the values that routine writes into cells.
 * Evaluate converts the argument with CDigitsArray.InitArray and rejects any block that has more
 * than one row and more than one column. It then fills an output array of the same length through
 * LantarioDirichlet_Core and lays it out as a row or a column, chosen from the counts that
 * Utils.GetOutputCellsCount returns. If the native call fails, the text left in the shared static
 * error buffer becomes the cell result.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// This type defines a custom function object.
    /// </summary>
    public class LantarioDirichlet : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Evaluate treats a return of 1 as success; any other byte is a failure whose message is
        /// read from error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDirichlet_Core(double[] rc, int rc_len, double[] alpha, int w, int idTwister, byte[] error_buffer);

        /// <summary>
        /// The buffer is static, so every instance of this class shares it and reuses it on each
        /// call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioDirichlet";

        public LantarioDirichlet()
        {
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.AnyScalarOrArray, ParameterAttributes.Required){ConvertEmptyValueToZero = false}};

        }

        public string Name
        {
            get
            {
                return this.functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return this.functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.AnyScalarOrArray;
            }
        }

        /// <summary>
        /// Because the function is volatile, the spreadsheet evaluates it again on every
        /// recalculation, not only when alpha changes.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int iCount = 0, jCount=0;
            int cellsToGenerate = Utils.GetOutputCellsCount(out iCount, out jCount, ref context);

            double[] alpha_arr;
            int alpha_1d_count, alpha_dim1, alpha_dim2;
            if (!CDigitsArray.InitArray(parameters[0], out alpha_arr, out alpha_1d_count, out alpha_dim1, out alpha_dim2, false))
            {
                return "Error: {a} must be a valid array!";
            }
            // Only a true 2-D block is refused: a 1x3 row or a 3x1 column passes, and a 2x3 block
            // returns this error.
            if (alpha_dim2 > 1 && alpha_dim1 > 1)
                return "Error: {a} must be a 1-dimentional array";

            // The output gets one slot per alpha element, and the same count is passed as both
            // rc_len and w.
            double[] rc_arr = new double[alpha_1d_count];
            if (1 != LantarioDirichlet_Core(rc_arr, alpha_1d_count, alpha_arr, alpha_1d_count, -1, error_buffer))
            {
               return Utils.ReturnErrorStr(ref error_buffer);
            }

            // A tie gives a row. With iCount 1 and jCount 1, or iCount 1 and jCount 4, the result
            // is 1 x n. Only a case such as iCount 4 and jCount 1 gives n x 1.
            if (jCount >= iCount)
            {
                CellValue[,] rc_val = new CellValue[1, alpha_1d_count];
                for (int i = 0; i < alpha_1d_count; i++)
                    rc_val[0, i] = (CellValue)rc_arr[i];
                return (ParameterValue)rc_val;
            }
            else
            {
                CellValue[,] rc_val = new CellValue[alpha_1d_count, 1];
                for (int i = 0; i < alpha_1d_count; i++)
                    rc_val[i, 0] = (CellValue)rc_arr[i];
                return (ParameterValue)rc_val;
            }
 
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
