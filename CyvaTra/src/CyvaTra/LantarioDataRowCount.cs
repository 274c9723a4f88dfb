/*
 * Reports how many rows a data range has. The argument is parsed into a flat array with its row
 * and column counts. Only the row count is returned, as one value. The column count and the size
 * of the output range do not affect the result.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra 
{
	public class LantarioDataRowCount : ICustomFunction
	{
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioDataRowCount";

        public LantarioDataRowCount()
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
			// A single value rather than an array, so the function fits in one cell, unlike the
			// other data functions here.
			get { return ParameterType.Value; }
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
			// If the data cannot be parsed, an error string is returned; otherwise the number of
			// rows becomes the cell value.
			if (!CDigitsArray.InitArray(parameters[0], out arrData, out nCountData, out nRowsData, out nColsData, true))
				return Utils.ReturnErrorStr("Error: {data} must be a valid array!");
       
            /*                          PRODUCE THE OUTPUT                    */
            return nRowsData;
        }

		String IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}
}
