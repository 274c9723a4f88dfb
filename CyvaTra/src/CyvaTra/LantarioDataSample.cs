using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra 
{
	/// <summary>
	/// Picks a random row separately for each column, so one output row can mix values from
	/// different data rows.
	/// </summary>
	public class LantarioDataSample : ICustomFunction
	{
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioDataSample";

        public LantarioDataSample()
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
			// The function is volatile so that a new sample is drawn on every recalculation.
			get { return true; }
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

            if (!(outRows == 1 && outCols == nColsData))
                return String.Format("Error: output CellRange must be 1x{0}", nColsData);


            /*                          PRODUCE THE OUTPUT                    */
            CellValue[,] finalResult = new CellValue[1, nColsData];
            double d, dR;
            int nRow, nElementToReturn;

            for (int c = 0; c < nColsData; c++)
            {
                dR = Utils.Twister(-1);
                // Scales the draw to a 0-based row index, truncated so every row is equally likely. For example,
                // 5 rows and a draw of 0.6 give 5*0.6 = 3.0, which is row index 3.
                nRow = Math.Min((int)(nRowsData * dR), nRowsData - 1);
                // The data is row-major, so the element is found at row*nColsData+column.
                nElementToReturn = nRow * nColsData + c;
                d = arrData[nElementToReturn];

                // Blank cells arrive as NaN and are returned as empty text.
                if (double.IsNaN(d))
                    finalResult[0, c] = "";
                else
                    finalResult[0, c] = d;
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
