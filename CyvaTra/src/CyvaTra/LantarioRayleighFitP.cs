/*
 * Implements a spreadsheet function that fits a distribution to a row or column of numbers with a
 * native routine and places the single fitted value in the output range. Evaluate first rejects
 * two-dimensional ranges, then builds a double array from the first argument and reads an optional
 * uncertainty flag. After a successful native call it writes the result into the first cell.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioRayleighFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Number of results for this fit, one; static, so Evaluate assigns it again before
        /// creating the result buffer.
        /// </summary>
        public static int rc_len = 1;


        /// <summary>
        /// Fit overload used by Evaluate; it fills rc with rc_len values and returns 1 on success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioRayleighFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioRayleighFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
               
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioRayleighFitP";

        public LantarioRayleighFitP() {

            // A required data array followed by three optional values; blank cells are kept empty
            // instead of becoming zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array , ParameterAttributes.Required ) { ConvertEmptyValueToZero = false}
                , new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
                , new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
                , new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
            };
        }

        public string Name => functionName;
        
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value ;
        bool IFunction.Volatile => true;
        
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
			int rows = 0, cols = 0;
            int OutputCount = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            // Accepts a range only when it has one row or one column; for example, 1x3 is accepted
            // and 3x2 returns the message.
            if ((cols != 1) && (rows != 1)) return "Output CellRange must be one-dimensional";

            double[] data;
            int data_len;
            if (false == CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            rc_len = 1;          
            Utils.CheckTruncData(out double cMin, out double cMax);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // A non-boolean second argument ends evaluation with a message; if it is missing,
                // uncertainty is false.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];
            // The uncertainty choice is passed as a one-element int array, 1 or 0, and the
            // optional inputs are passed as null or 0.
            byte b = LantarioRayleighFitP_Core(rc, rc_len, data, data_len, new int[] {bUncertainty? 1 : 0 }, cMin, cMax, null, null, null, 0);
            if (1 != b)
            {
                return Utils.GetFitCoreError();
            }

            CellValue[,] m = new CellValue[rows, cols];
            int n = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    // With rc_len equal to 1, the loop returns right after the first cell: a 3x1
                    // range gets rc[0] in [0,0], and its other two cells stay unassigned.
                    m[i, j] = rc[n++];
                    if (n == rc_len) return m;
                }             
            }
            return m;
            
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
