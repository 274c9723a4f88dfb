/*
 * Exposes a spreadsheet function that fits a distribution to a row or column of numbers by passing
 * the data to a native routine and writing the fitted values into the calling range. Evaluate
 * checks that the output range is one-dimensional, converts the first argument to a double array,
 * and reads an optional uncertainty flag. It then calls the native fit and copies its two results
 * into the range in row-major order.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioPoissonUniformFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Count of values the native fit writes; because the field is static, Evaluate sets it
        /// again before sizing the result buffer.
        /// </summary>
        public static int rc_len = 2;


        /// <summary>
        /// Evaluate uses this overload; rc must hold rc_len doubles, and a return value of 1 means
        /// the fit succeeded.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonUniformFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonUniformFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
               
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioPoissonUniformFitP";

        public LantarioPoissonUniformFitP() {

            // One required data array and three optional scalars; with ConvertEmptyValueToZero
            // off, blank cells are not passed on as zeros.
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
            // Only a single row or a single column passes, so a 1x4 or 3x1 range is accepted and a
            // 2x3 range gets the text message.
            if ((cols != 1) && (rows != 1)) return "Output CellRange must be one-dimensional";

            double[] data;
            int data_len;
            if (false == CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            rc_len = 2;          
            Utils.CheckTruncData(out double cMin, out double cMax);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // When the second argument is absent the flag stays false; one that cannot be read
                // as a boolean ends evaluation with a message.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];
            // The flag travels as a one-element int array holding 1 or 0, and the remaining
            // options are passed as null or 0.
            byte b = LantarioPoissonUniformFitP_Core(rc, rc_len, data, data_len, new int[] {bUncertainty? 1 : 0 }, cMin, cMax, null, null, null, 0);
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
                    // Cells fill row by row and the loop stops after rc_len values: a 1x5 range
                    // gets rc[0] and rc[1] in its first two cells and leaves the rest unassigned.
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
