/*
 * Exposes a spreadsheet function that compares data series pairwise and reports which series
 * dominates which. Evaluate loads the data, uses the optional Data_in_Rows flag to decide whether
 * series run down columns or across rows, builds or checks titles, and checks the output range
 * shape. A native routine then fills an nArr-by-nArr integer code matrix. With two series a single
 * sentence is returned; with more, a labelled (nArr+1)-square table is built from the codes
 * through make_dominance_pair_string.
 */
namespace CyvaTra
{
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using DevExpress.Spreadsheet.Functions;
    using DevExpress.Spreadsheet;
    using System.Linq;

    public class LantarioDominance : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        const string functionName = "LantarioDominance";
        #region  #LantarioDominance
        /* 
		 =====================================================================================================
		 '   #LantarioDominance_with_Output
		 '   DESCRIPTION   : returns Dominance matrix
		 =====================================================================================================
		*/
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioDominance_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDominance_Core(int[] rc, int rc_len, double[] Data, int w, int h, byte[] error_buffer);

        #endregion
        #region error buffer
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		#endregion

        public LantarioDominance()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.MatrixOfNumeric) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.MatrixOfNumeric, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.MatrixOfNumeric; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int nRows = 0, nCols = 0;
            // nRows and nCols describe the output range and drive the shape checks further down.
            int nTotCells = Utils.GetOutputCellsCount(out nRows, out nCols, ref context);

            double[] data;
            int n, nSeries, nObservs;

            // nSeries receives the block's row count and nObservs its column count, matching the
            // rows/cols order other InitArray callers use.
            if (!CDigitsArray.InitArray(parameters[0], out data, out n, out nSeries, out nObservs, false))
                return Utils.ReturnErrorStr("Error: {data} must be a valid array!");

            bool bDataInRows = false;
            if (parameters.Count > 2)
                if (!Utils.GetDefaultArgBool(parameters[2], ref bDataInRows)) return "Error: Data_in_Rows must be a TRUE(1)/FALSE(0) value. Value is FALSE if omitted.";

            int nArr, nVars;
            // By default series are columns. A 100x3 block with Data_in_Rows FALSE gives nArr = 3
            // series of nVars = 100 values each; with TRUE it gives 100 series of 3 values.
            if (!bDataInRows)
            {
                nArr = nObservs;
                nVars = nSeries;
            }
            else
            {
                nArr = nSeries;
                nVars = nObservs;
            }

            string[] strTitleArr = null;
            if (parameters.Count > 1)
            {
                if (!Utils.coerce_to_string_array(parameters[1], out strTitleArr)) return "Error: Titles array is not valid";
                if (strTitleArr == null) return "Error: Titles array is not valid";

                // Titles label both the header row and the header column of the table, so there
                // must be exactly one title per series.
                if (strTitleArr.Count() != nArr) return "Error: The number of elements in TitleArray must be equal to the number of Data columns";
            }
            else
            {
                // Without titles, series are named Variable1, Variable2 and so on, in order.
                strTitleArr = new string[nArr];
                for (int i = 0; i < nArr; i++)
                    strTitleArr[i] = string.Format("Variable{0}", i + 1);
            }

            // check up output
            if (nArr == 2)
            {
                // Two series produce one sentence, so the output must be a single cell. With fewer
                // than two series, no shape check is made.
                if ((nRows * nCols) != 1) return "Error: For 2 series the Output CellRange must be a single cell";
            }
            else if (nArr > 2)
            {
                int nNewSize = nArr + 1;
                // For more than two series the table needs a header row and a header column, so 4
                // series call for a 5x5 range. The test rejects the range only when neither
                // dimension equals nArr + 1.
                if ((nRows != nNewSize) && (nCols != nNewSize))
                {
                    return string.Format("Error: For {0} series the Output CellRange size must be {1}x{1}", nArr, nNewSize);
                }
            }

            int[] outArr;

            outArr = new int[nArr * nArr];

            // The native routine writes nArr*nArr codes in row-major order. A return other than 1
            // means failure.
            if (1 != LantarioDominance_Core(outArr, (nArr * nArr), data, nArr, nVars, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // For two series only outArr[1] (row 0, column 1) is used, which is series 0 compared
            // against series 1.
            if (nArr == 2) return make_dominance_pair_string(strTitleArr[0], strTitleArr[1], outArr[1]);
            else
            {
                CellValue[,] res = new CellValue[nArr + 1, nArr + 1];
                res[0, 0] = "Dominance";

                for (int i = 0; i < nArr; i++)
                {
                    res[0, i + 1] = strTitleArr[i];
                    res[i + 1, 0] = strTitleArr[i];
                }

                // n1 walks the flat code array in step with (i, j), including diagonal entries.
                // For 3 series, table cell (1,2) reads outArr[1] and cell (2,1) reads outArr[3].
                int n1 = 0;
                for (int i = 0; i < nArr; i++)
                {
                    for (int j = 0; j < nArr; j++)
                    {
                        if (i == j)
                        {
                            // Diagonal cells get a blank, yet n1 still advances so that later
                            // cells stay aligned with the code array.
                            res[i + 1, j + 1] = " ";
                            ++n1;
                        }
                        else res[i + 1, j + 1] = make_dominance_pair_string(strTitleArr[i], strTitleArr[j], outArr[n1++]);
                    }
                }
                return res;
            }
        }



        /// <summary>
        /// Positive codes name strVar1 first and negative codes swap the order; magnitude 1 or 2
        /// selects the "1d" or "2d" wording. A code of 0 gives Inconclusive, and any other value
        /// gives an empty string.
        /// </summary>
        private string make_dominance_pair_string(string strVar1, string strVar2, int Dominance)
        {
            string retStr = "";

            switch (Dominance)
            {
                case 0: retStr = "Inconclusive"; break;
                case 1: retStr = string.Format("{0}  is 1d over {1}", strVar1, strVar2); break;
                case 2: retStr = string.Format("{0}  is 2d over {1}", strVar1, strVar2); break;
                case -1: retStr = string.Format("{0}  is 1d over {1}", strVar2, strVar1); break;
                case -2: retStr = string.Format("{0}  is 2d over {1}", strVar2, strVar1); break;
            }

            return retStr;
        }


        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // return a name of our custom function
            return functionName;
        }
    }
}
