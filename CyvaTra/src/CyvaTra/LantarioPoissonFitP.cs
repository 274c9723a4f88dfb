/*
 * Exposes a spreadsheet function that fits a single value to a data range through a native routine
 * and writes it into the calling cell range. The engine registers it through Parameters,
 * ReturnType and Volatile, then calls Evaluate. Evaluate checks the output shape and the data,
 * reads the optional uncertainty flag, runs the native fit and copies the result into the first
 * cell.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;


namespace CyvaTra
{
    public class LantarioPoissonFitP : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public static int rc_len = 1;
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Writes rc_len values into rc and returns a status byte that Evaluate accepts only when
        /// it equals 1. The 1e100 bound defaults apply only if a caller omits cMin and cMax, and
        /// Evaluate always passes both.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern byte LantarioPoissonFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern byte LantarioPoissonFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        string functionName = "LantarioPoissonFitP";
        #region Ctor

        public LantarioPoissonFitP()
        {
            // One required array and three optional values. ConvertEmptyValueToZero is off on
            // each, so blank cells are not read as 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false},
            };
        }
        #endregion

        #region Properties

        public string Name
        {
            get { return functionName; }
        }
        #endregion

        #region IFunction implementation

        ParameterInfo[] IFunction.Parameters
        {

            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {

            get { return ParameterType.Value; }
        }
        bool IFunction.Volatile
        {
            // Being volatile, the function is recomputed on every recalculation, not only when its
            // inputs change.
            get { return true; }
        }


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
          
            string strRef;
            int rows;
            int cols;
            var outRaw = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            // Fails only when both dimensions differ from 1: a 1x1 or 3x1 range passes, while a
            // 2x2 range gets this message as its value.
            if (cols != 1 && rows != 1)
            {
                return "Output CellRange must be one-dimensional";
            }
     
          
            double[] data;
            int data_count;
            bool res = CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_count);
            if (res == false)
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // Set right before rc is sized from it, so the buffer and the length passed to native
            // code both hold 1.
            rc_len = 1;

            double cMin;
            double cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            bool uncertainty = false;
            bool b_check = false;
            // Uncertainty stays false unless a second argument is given, and that argument must
            // convert to a boolean.
            if (parameters.Count > 1) //uncertainty is set
            {
                b_check = Utils.GetDefaultArgBool(parameters[1], ref uncertainty);

                if (b_check == false)
                    return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];

            // The flag crosses to native code as a one-element int array holding 1 or 0.
            byte code = LantarioPoissonFitP_Core(rc, rc_len, data, data_count, uncertainty ? new int[] { 1 } : new int[] { 0 }, cMin, cMax);


            if (code != 1)
            {
                return Utils.GetFitCoreError();
            }

            // With one value, the first cell is filled and the method returns at once, so a 3x1
            // range leaves its last two cells unassigned.
            var result = new CellValue[rows, cols];
            int counter = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    result[i, j] = rc[counter++];
                    if (counter == rc_len)
                        return result;
                }
            }

            return result;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion


    }



}
