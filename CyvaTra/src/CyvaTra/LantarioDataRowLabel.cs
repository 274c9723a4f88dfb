/*
 * Fills a one-row output range with the field names of a data argument. The data is parsed first
 * to learn its column count. The field names are then read from the same argument, which fails
 * unless it is an SQL-type data object. The names are copied left to right into a 1 x column-count
 * array.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Linq;
using DevExpress.XtraSpreadsheet.Model;

namespace CyvaTra
{
	public class LantarioDataRowLabel : ICustomFunction
	{
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioDataRowLabel";

        public LantarioDataRowLabel()
        {
            ParameterInfo[] infos = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false }
			};
			functionParameters = infos;
		}

		#region ICustomFunction Members

		public string Name
		{
			get { return functionName; }
		}

		ParameterInfo[] IFunction.Parameters
		{
			get { return functionParameters; }
		}

		ParameterType IFunction.ReturnType
		{
			get { return ParameterType.Array; }
		}

		bool IFunction.Volatile
		{
			get { return false; }
		}

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
            //get how many cells for output!
            //get the cells for checking if the output in matches Col number of data
            int outRows = 0;
            int outCols = 0;

            int outlen = Utils.GetOutputCellsCount(out outRows, out outCols, ref context);

            /*                          INPUTS DATA                    */
            double[] arrData;
            int nCountData; int nRowsData; int nColsData;
            // Parsed first so the column count is known; the output shape check and the result
            // width both depend on it.
            if (!CDigitsArray.InitArray(parameters[0], out arrData, out nCountData, out nRowsData, out nColsData, true))
                return Utils.ReturnErrorStr("Error: {data} must be a valid array!");

            string[] arrNames;
            // Names are read from the same argument as the data, so their order follows its
            // columns.
            if(!CDigitsArray.ReadDataObjectFieldNames(out arrNames, parameters[0]))
                return "Error: This function only works with SQL-type DataObjects";

            /*                          PRODUCE THE OUTPUT                    */
            int nGivenFields = (arrNames == null ? 0 : arrNames.Count());
            // The output must be one row with a cell per data column, for example 1x3 for three
            // columns.
            if (!(outRows == 1 && outCols == nColsData))
                return String.Format("Error: output CellRange must be 1x{0}", nColsData);

            CellValue[,] finalResult = new CellValue[1, nColsData];
            // Only as many cells as there are both names and columns get a label. With 2 names and
            // 4 columns, cells 0 and 1 are filled and cells 2 and 3 keep their default value;
            // extra names past the last column are dropped.
            int num_outCells = Math.Min(nGivenFields, nColsData);
            // With no names, no cell is written and the array is returned with default values.
            if (arrNames != null)
                for (int c = 0; c < num_outCells; c++)
                    finalResult[0, c] = arrNames[c] as string;
                    
            return finalResult;
        }

		String IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}
}
