/*
 * Provides a spreadsheet function that fits a distribution to a single row or column of data
 * through a native routine and returns two fitted values into the output range. Evaluate validates
 * the range shape, reads the data array and an optional uncertainty flag, and calls the native
 * fit. It then copies the results cell by cell until both are placed or the range runs out.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioPolyaFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static result length, reset inside Evaluate so the buffer handed to the native call
        /// always has two slots.
        /// </summary>
        public static int rc_len = 2;


        /// <summary>
        /// Overload Evaluate calls; a return value of 1 is success, and anything else is reported
        /// through Utils.GetFitCoreError.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPolyaFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPolyaFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
               
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioPolyaFitP";

        public LantarioPolyaFitP() {

            // The first argument is the required data array; the next three are optional, and
            // blank cells are not converted to zero.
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
            // The call is refused unless rows or cols equals 1; a 4x1 column passes, a 2x2 block
            // does not.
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
                // An unreadable uncertainty argument returns a message; without one, uncertainty
                // stays off.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];
            // Uncertainty is sent as a single int, 1 or 0; shift, start values and caching are
            // left as null or 0.
            byte b = LantarioPolyaFitP_Core(rc, rc_len, data, data_len, new int[] {bUncertainty? 1 : 0 }, cMin, cMax, null, null, null, 0);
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
                    // Results go in row-major order and the loop returns as soon as both are
                    // written; a 1x1 range only ever receives rc[0].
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
