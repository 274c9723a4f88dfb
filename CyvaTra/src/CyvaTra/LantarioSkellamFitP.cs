/*
 * Registers a spreadsheet function that fits a distribution to numbers from one row or column
 * through a native routine and returns two fitted values into the output range. Evaluate checks
 * that the range is one-dimensional, builds a double array from the first argument, and reads an
 * optional uncertainty flag. After a successful native call it writes the results in row-major
 * order.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioSkellamFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static result length; Evaluate sets it to 2 again before creating the native output
        /// buffer.
        /// </summary>
        public static int rc_len = 2;


        /// <summary>
        /// Evaluate calls this overload, which writes rc_len values to rc and returns 1 on success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSkellamFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSkellamFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
               
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioSkellamFitP";

        public LantarioSkellamFitP() {

            // One required data array and three optional values; ConvertEmptyValueToZero is off,
            // so empty cells are not passed as zero.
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
            // The range must be a single row or a single column: 1x6 passes, 3x3 gets the message.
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
                // If the second argument is present but not boolean, a message is returned;
                // otherwise uncertainty defaults to false.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];
            // Uncertainty goes in as a one-element int array, 1 or 0, and the optional inputs are
            // null or 0.
            byte b = LantarioSkellamFitP_Core(rc, rc_len, data, data_len, new int[] {bUncertainty? 1 : 0 }, cMin, cMax, null, null, null, 0);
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
                    // The loop fills cells in row-major order and stops once both values are
                    // placed; in a 1x1 range only rc[0] appears.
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
