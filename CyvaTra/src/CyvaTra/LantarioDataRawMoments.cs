using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra 
{
	/// <summary>
	/// Turns each data column's mean, variance, skewness and kurtosis into four raw moments,
	/// written as a labelled block of 4 rows.
	/// </summary>
	public class LantarioDataRawMoments : ICustomFunction
	{
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void Calc_Raw_Moments_LIBCore(double[] moments, double[] stats);

		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioDataRawMoments";

        public LantarioDataRawMoments()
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

            // The output must be 4 rows by one label column plus one column per data column. For
            // example, 3 data columns need a 4x4 range.
            int outlen = Utils.GetOutputCellsCount(out outRows, out outCols, ref context);
			
			/*                          INPUTS DATA                    */
			double[] arrData;
			int nCountData; int nRowsData; int nColsData;
			if (!CDigitsArray.InitArray(parameters[0], out arrData, out nCountData, out nRowsData, out nColsData, true))
				return Utils.ReturnErrorStr("Error: {data} must be a valid array!");

            //DevExpress is printing NaNs with Date values - if the outRow that is epected is less 1+rows due to an error
            // this would just print a lot of NaNs itself, Date type NaNs are numbers 1500, ect..
            // So we will just print error info when this matters - not a total shame seeing its before the epected range 
            if (!(outRows == 4 && outCols == nColsData + 1))
                return String.Format("Error: output CellRange must be 4x{0}", nColsData + 1);
              
            /*                          MAIN CALCULATIONS                    */
            /* The input matrix will be calculated VERTICALLY. the output value
			for EACH row will be written to the output cells EACH col! */
            double[] Raw1 = new double[nColsData];
            double[] Raw2 = new double[nColsData];
            double[] Raw3 = new double[nColsData];
            double[] Raw4 = new double[nColsData];

            //itback 4.0 these C++ code returns one value at a time, not the whole
            // array, so we wont to do our work as they intended!
            double[] Means = new double[nColsData];
            double[] Variances = new double[nColsData];
            double[] Skews = new double[nColsData];
            double[] Kurtoses = new double[nColsData];
            //1. first get the array of Means, Variances, Skews and Kurtoses        
            LantarioDataMean.LantarioDataMean_LIBCore(Means, arrData, nRowsData, nColsData, null);
            LantarioDataVariance.LantarioDataVariance_LIBCore(Variances, arrData, nRowsData, nColsData, null);
            LantarioDataSkewness.LantarioDataSkewness_LIBCore(Skews, arrData, nRowsData, nColsData, null);
            LantarioDataKurtosis.LantarioDataKurtosis_LIBCore(Kurtoses, arrData, nRowsData, nColsData, null);
            double[] RawMoms = new double[4];
            double[] StatsArr = new double[4];

            
            for (int nc = 0; nc < nColsData; nc++)
            {
                // StatsArr is filled in the order mean, variance, skewness, kurtosis, and the raw
                // moments come back in RawMoms in order 1 to 4.
                StatsArr[0] = Means[nc];
                StatsArr[1] = Variances[nc];
                StatsArr[2] = Skews[nc];
                StatsArr[3] = Kurtoses[nc];

                // StatsArr and RawMoms are reused across columns, so each column's results are
                // copied out before the next call overwrites them.
                Calc_Raw_Moments_LIBCore(StatsArr, RawMoms);

                Raw1[nc] = RawMoms[0];
                Raw2[nc] = RawMoms[1];
                Raw3[nc] = RawMoms[2];
                Raw4[nc] = RawMoms[3];
            }

            /*                          PRODUCE THE OUTPUT                    */
            //build 2D cell array - instead of {start with [1,1] location!} 
            // - much faster building it from [0,0] idx location
            CellValue[,] finalResult = new CellValue[4, nColsData + 1];
            // Column 0 holds the row labels, so each data column's results are shifted one column
            // to the right.
            for (int c = 0; c < nColsData; c++)
            {
                if (double.IsNaN(Raw1[c]))
                    finalResult[0, c + 1] = "N/A";
                else
                    finalResult[0, c + 1] = Raw1[c];

                if (double.IsNaN(Raw2[c]))
                    finalResult[1, c + 1] = "N/A";
                else
                    finalResult[1, c + 1] = Raw2[c];

                if (double.IsNaN(Raw3[c]))
                    finalResult[2, c + 1] = "N/A";
                else
                    finalResult[2, c + 1] = Raw3[c];

                if (double.IsNaN(Raw4[c]))
                    finalResult[3, c + 1] = "N/A";
                else
                    finalResult[3, c + 1] = Raw4[c];
            }
            // These labels fill the first column, one per raw-moment row.
            finalResult[0, 0] = "Raw1";
            finalResult[1, 0] = "Raw2";
            finalResult[2, 0] = "Raw3";
            finalResult[3, 0] = "Raw4";
            
            return finalResult;
        }

		String IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}
}
