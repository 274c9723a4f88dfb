/*
 * Defines a spreadsheet function that fits a distribution to data from one row or column by
 * calling a native routine and spilling the two fitted values into the output range. Evaluate
 * checks the range shape, converts the data argument to doubles, reads an optional uncertainty
 * flag, and calls the native fit. On success it copies rc into the range in row-major order.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioReciprocalFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static count of fitted values; Evaluate resets it to 2 before allocating the buffer for
        /// the native call.
        /// </summary>
        public static int rc_len = 2;


        /// <summary>
        /// The overload Evaluate uses; rc receives rc_len doubles, and only a return value of 1
        /// counts as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioReciprocalFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioReciprocalFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
               
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioReciprocalFitP";

        public LantarioReciprocalFitP() {

            // Required data array plus three optional scalars, with empty cells not converted to
            // zero.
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
            // A single row or column is required; 1x2 and 5x1 pass, while 2x2 returns the message
            // text.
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
                // A missing uncertainty argument leaves the flag false; one that is not a valid
                // boolean stops the call with a message.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];
            // The flag is wrapped in a one-element int array as 1 or 0; the other options are
            // passed as null or 0.
            byte b = LantarioReciprocalFitP_Core(rc, rc_len, data, data_len, new int[] {bUncertainty? 1 : 0 }, cMin, cMax, null, null, null, 0);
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
                    // Values are copied row by row until rc_len are placed; a 3x1 range gets rc[0]
                    // and rc[1] in its top two cells and leaves the third unassigned.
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
