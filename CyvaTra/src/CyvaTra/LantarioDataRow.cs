/*
 * Returns one chosen row of a data range as a spreadsheet array formula result. The data argument
 * is read into a flat row-major array along with its row and column counts. The output range must
 * be one row as wide as the data. The row argument is checked to be an integer from 1 to the row
 * count. The matching slice is then copied into the result, one cell per column.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra 
{
	public class LantarioDataRow : ICustomFunction
	{
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioDataRow";

        public LantarioDataRow()
        {
            ParameterInfo[] infos = new ParameterInfo[]
			{
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }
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
			if (!CDigitsArray.InitArray(parameters[0], out arrData, out nCountData, out nRowsData, out nColsData, true))
				return Utils.ReturnErrorStr("Error: {data} must be a valid array!");

			// The result fills one cell per data column, so 4 data columns need a 1x4 output
			// range; any other shape returns this message instead.
			if (!(outRows == 1 && outCols == nColsData))
				return String.Format("Error: output CellRange must be 1x{0}", nColsData);

            int nRow = 0;
            // A value that cannot be read as an integer gets the same message as a row past the
            // end.
            if (!Utils.coerce_to_int(parameters[1], ref nRow))
                return String.Format("Error: the Row value must be <= number of data rows({0})", nRowsData);
           
            // Rows are 1-based, so zero and negatives are rejected; this keeps the index computed
            // below from going negative.
            if (nRow <= 0)
                return "Error: Row must be an positive integer";

            if (nRow > nRowsData)
                return String.Format("Error: the Row value must be <= number of data rows({0})", nRowsData);
       
            /*                          PRODUCE THE OUTPUT                    */
            CellValue[,] finalResult = new CellValue[1, nColsData];
            double val;
            for (int c = 0; c < nColsData; c++)
            {
                // The data is row-major, so row nRow starts at (nRow - 1) * nColsData. For
                // example, Row 2 of 3 columns gives start 3 and reads indices 3, 4 and 5.
                val = arrData[(nRow - 1) * nColsData + c];

                // NaN entries are written as an empty string rather than as a number.
                if (double.IsNaN(val))
                    finalResult[0, c] = "";
                else
                    finalResult[0, c] = val;
            }
            return finalResult;

        }

		String IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}
}
