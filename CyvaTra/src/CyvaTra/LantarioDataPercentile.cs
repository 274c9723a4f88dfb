using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra 
{
	/// <summary>
	/// Spreadsheet function returning one percentile per data column, written as a single output
	/// row.
	/// </summary>
	public class LantarioDataPercentile : ICustomFunction
	{
        /// <summary>
        /// Shared by all calls. The native core writes its error text here, and ReturnErrorStr
        /// reads it back whenever the core returns anything other than 1.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPercentile_Core(out double rc, double[] Data, int data_len, double p, byte CopyToSort, byte[] error_buffer);

		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioDataPercentile";

        public LantarioDataPercentile()
        {
            // The arguments are the data range, the percentile p and an optional flag. Empty cells
            // are not converted to zero, so blanks reach the data reader as blanks.
            ParameterInfo[] infos = new ParameterInfo[]
			{
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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

            // The size of the calling output range is read here so it can be checked against the
            // data width below.
            int outlen = Utils.GetOutputCellsCount(out outRows, out outCols, ref context);
			
			/*                          INPUTS DATA                    */
			double[] arrData;
			int nCountData; int nRowsData; int nColsData;
			if (!CDigitsArray.InitArray(parameters[0], out arrData, out nCountData, out nRowsData, out nColsData, true))
				return Utils.ReturnErrorStr("Error: {data} must be a valid array!");

			// There is one result per data column, so the formula must span exactly one row and as
			// many columns as the data. For example, 3-column data needs a 1x3 output range.
			if (!(outRows == 1 && outCols == nColsData)) 
				return String.Format("Error: output CellRange must be 1x{0}", nColsData);
            
            double p = -1.0;
            // p is only coerced to a number here; its range is left to the native core.
            if(!Utils.coerce_to_double(parameters[1], ref p)) 
                return "Error: p must be in [0,1]";

            //Cumulative                    
            bool arrayFormula = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref arrayFormula))
                    arrayFormula = false;
            }

            // In this branch the whole array is passed as one sample, and a single value is
            // returned.
            if (arrayFormula)
            {
                /* user has given a single cell for output and Done CSE Array (not working with DE8)*/
                
                double dRc;
                // The core returns 1 on success. CopyToSort is passed as 0.
                if (1 != LantarioPercentile_Core(out dRc, arrData, nCountData, p,  0,  error_buffer))
                    return Utils.ReturnErrorStr(ref error_buffer);

                // A NaN from the core is shown as the text N/A rather than as a number.
                if (double.IsNaN(dRc)) return "N/A";

                return dRc; //only one value!
            }
            else
            {
                /*                          MAIN CALCULATIONS                    */
                /* The input matrix will be calculated VERTICALLY. the output value
                for EACH row will be written to the output cells EACH col! */
                double[] Result = new double[nColsData];
                // This buffer is reused for each column. The data is row-major, so the element at
                // row ii, column nc sits at nColsData*ii+nc. With 3 columns, row 2 column 1 is at
                // index 7.
                double[] Data = new double[nRowsData];

                //for each row of the output cell!                                                        
                for (int nc = 0; nc < nColsData; nc++)
                {
                    //prepare the colummn of the data matrix!
                    for (int ii = 0; ii < nRowsData; ii++)
                        Data[ii] = arrData[nColsData * ii + nc];

                    // A failure in any column aborts the whole result and returns that column's
                    // error text.
                    if (1 != LantarioPercentile_Core(out Result[nc], Data, nRowsData,  p,    0, error_buffer))
                        return Utils.ReturnErrorStr(ref error_buffer);
                }

                /*                          PRODUCE THE OUTPUT                    */
                //build 2D cell array - instead of {start with [1,1] location!} 
                // - much faster building it from [0,0] idx location
                CellValue[,] finalResult = new CellValue[1, nColsData];
                int z = 0;  //result col_index for the final cells
                for (int c = 0; c < nColsData; c++)
                {
                    // NaN results become the text N/A so the cell does not show a number.
                    if (double.IsNaN(Result[z]))
                        finalResult[0, c] = "N/A";
                    else
                        finalResult[0, c] = Result[z];
                    z++;
                }
                return finalResult;
            }
        }

		String IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}
}
