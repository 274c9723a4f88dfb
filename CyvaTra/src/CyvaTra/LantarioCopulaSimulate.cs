/*
 * Exposes a volatile spreadsheet function that samples a distribution through the native core
 * library and fills every cell of the calling range. Evaluate turns the single argument into a
 * distribution expression string and sizes the result buffer from the calling cell range. It then
 * calls the DllImport entry with the shared static error buffer; a zero return is turned into an
 * error string read from that buffer. One cell gets a scalar; a larger range gets a
 * two-dimensional array filled row by row.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioCopulaSimulate : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioCopulaSimulate";

        /// <summary>
        /// Static, so every instance and every call share one buffer; the native call writes its
        /// message here and ReturnErrorStr reads it back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        static public int BaseParametersCount = 1;

        public LantarioCopulaSimulate()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.None) { ConvertEmptyValueToZero = false}
            };

        }


        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaSimulate_LIBCore(double[] rc, int rc_len, string lpstrDistribution,  int idTwister = -1 , byte[] error_bufer = null );

        #region IFunction Members

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Volatile, so the function is recalculated on every recalculation and each pass asks the
        /// native core for fresh values.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string lpstrDistribution = "";

            // The expression must be valid before anything is allocated; on failure the call ends
            // with a text error and the native core is never reached.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out lpstrDistribution)) return ("Error: Distribution is not valid");

            int outRows = 1;
            int outCols = 1;
            // n is the number of cells in the calling range and becomes both the length of rc and
            // the count the native call must fill.
            int n = Utils.GetOutputCellsCount(out outRows, out outCols, ref context);

            byte ret = 0;


            double[] rc = new double[n];
            ret = LantarioCopulaSimulate_LIBCore(rc, n, lpstrDistribution, -1, error_buffer);

            // The native entry reports success with a nonzero byte and failure with 0.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            if (n == 1)
                return Utils.return_distrib_value(rc[0]);

            CellValue[,] arr = new CellValue[outRows, outCols];


            // i walks rc in row-major order: for a 2 x 3 range, rc[0..2] fill row 0 and rc[3..5]
            // fill row 1.
            int i = 0;
            for (int r = 0; r < outRows; r++)
            {
                for (int c = 0; c < outCols; c++)
                    arr[r, c] = Utils.return_distrib_value(rc[i++]);
            }
            return arr;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
