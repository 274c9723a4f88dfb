/*
 * Wraps the native LantarioExponFit_Core routine as a volatile spreadsheet function. Evaluate
 * turns the first argument into a flat double array, reads truncation bounds and two optional
 * settings, and makes a single native call with a buffer sized from the output cells. The filled
 * buffer is then laid out row by row over the caller's range. Any failed check returns error text
 * instead of a grid.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioExponFit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExponFit_Core(int idTwister, [In, Out] double[] rc,
                                          [In] double[] data, int data_len, [In] int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, int rc_len = 1, byte bCahingFunction = 0);

        private string functionName = "LantarioExponFit";

        public LantarioExponFit()
        {
            // Five slots are declared: one required array and four optional values. Empty cells
            // are kept as empty instead of being converted to zero.
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array) {ConvertEmptyValueToZero = false },
                                                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                                                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                                                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                                                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                                                    };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        /// <summary>
        /// Because the function is volatile, every recalculation of the sheet triggers a new native
        /// call.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            int nrows, ncols;
            string strRef;

            // nrows and ncols describe the output range, and the returned count becomes the length
            // of the buffer the core writes into.
            int resultLen = Utils.GetOutputCellsCount(out strRef, out nrows, out ncols, ref context);

            double[] data = { };
            int dataLen;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out dataLen))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            bool onlyBestFit = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref onlyBestFit)) return "Error: Uncertainty must boolean";
            }

            // U starts at Utils.FITPARAM_INFINITY and changes only when a third argument is
            // present and GetDefaultArgDouble accepts it; otherwise the error text is returned.
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U)) return "Error: U must be value in [0,1]";
            }

            double[] result = new double[resultLen];
            // The native call gets -1 as its first argument, the flag as a one-element array of 1
            // or 0, and rc_len equal to resultLen. Only a return value of 1 lets the copy below
            // run.
            if (1 != LantarioExponFit_Core(-1, result, data, dataLen, new int[] { onlyBestFit ? 1 : 0 }, cMin, cMax, U, resultLen, 0))
            {
                return Utils.GetFitCoreError();
            }
            var res = new CellValue[nrows, ncols];
            int idx = 0;
            // The buffer is copied row-major into the grid. For a 3x1 range with resultLen 3,
            // result[0], result[1] and result[2] land in rows 0, 1 and 2, and the method returns
            // once idx reaches resultLen.
            for (int row = 0; row < nrows; row++)
            {
                for (int col = 0; col < ncols; col++)
                {
                    res[row, col] = result[idx++];
                    if (idx == resultLen) return res;
                }
            }

            return res;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
