using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra 
{
	/// <summary>
	/// Spreadsheet function giving the probability of the x values against each data column, one
	/// result per column, in a single output row.
	/// </summary>
	public class LantarioDataProbability : ICustomFunction
	{
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern double LantarioDataProbability_LIBCore(double[] pX, int nCountX, double[] Data, int nCount, byte bCumulative);

		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioDataProbability";

        public LantarioDataProbability()
        {
            ParameterInfo[] infos = new ParameterInfo[]
			{
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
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
			// Data is the second argument and x is the first. The data is read first so the output
			// shape can be checked before x is read.
			if (!CDigitsArray.InitArray(parameters[1], out arrData, out nCountData, out nRowsData, out nColsData, true))
				return Utils.ReturnErrorStr("Error: {data} must be a valid array!");

			// The output must be one row with one cell per data column. For example, 4-column data
			// needs a 1x4 range.
			if (!(outRows == 1 && outCols == nColsData)) 
				return String.Format("Error: output CellRange must be 1x{0}", nColsData);
              
            double[] arrX;            
            int nCountX; int nRowsX; int nColsX;
			if (!CDigitsArray.InitArray(parameters[0], out arrX, out nCountX, out nRowsX, out nColsX, true))
				return "Error: {x} must be a valid array!";
            
            //Cumulative                    
            bool bCumulative = false;
            // Cumulative is the optional third argument. A value that can't be read as TRUE or
            // FALSE is reported as an error rather than defaulted.
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref bCumulative))
                    return "Error: Cumulative must be TRUE or FALSE";
            }

            /*                          MAIN CALCULATIONS                    */
            /* The input matrix will be calculated VERTICALLY. the output value
			for EACH row will be written to the output cells EACH col! */
            double[] Result = new double[nColsData];
            // This column buffer is reused for every column and filled from row-major data at
            // nColsData*row+column.
            double[] Data = new double[nRowsData];

            //for each row of the output cell!
            for (int nc = 0; nc < nColsData; nc++)
            {
                //prepare the colummn of the data matrix!
                for (int ii = 0; ii < nRowsData; ii++)
                    Data[ii] = arrData[nColsData *ii + nc];

                // The full x array is passed for every column. This core takes no error buffer, so
                // any failure can only show up as NaN, which is written as N/A.
                Result[nc] = LantarioDataProbability_LIBCore(arrX, nCountX, Data, nRowsData, (byte)(bCumulative? 1 : 0));
            }

            /*                          PRODUCE THE OUTPUT                    */
            //build 2D cell array - instead of {start with [1,1] location!} 
            // - much faster building it from [0,0] idx location
            CellValue[,] finalResult = new CellValue[1, nColsData];
            int z = 0; //result col_index for the final cells
            for (int c = 0; c < nColsData; c++)
            {
                if(double.IsNaN(Result[z]))
                        finalResult[0, c] = "N/A";
                    else
                        finalResult[0, c] = Result[z]; 
                    z++;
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
