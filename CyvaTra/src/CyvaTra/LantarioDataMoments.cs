/*
 * Spreadsheet function that returns a 4-row table of mean, variance, skewness and kurtosis for
 * each data column. It reuses the native routines declared on the other statistic classes, passing
 * null in place of their error buffers. Unlike the single-statistic functions it takes only one
 * argument and has no pooled managed path. Column 0 of the output holds row labels, and columns 1
 * onward hold each data column's values, with NaN shown as N/A.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Collections.Generic;

namespace CyvaTra
{
	#region #LantarioDataMoments
	public class LantarioDataMoments : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;

		string functionName = "LantarioDataMoments";


		public LantarioDataMoments()
		{
			functionParameters = new ParameterInfo[1];
			functionParameters[0] = new ParameterInfo(ParameterType.Object, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
		}

		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

		ParameterType IFunction.ReturnType { get { return ParameterType.Object; } }

		bool IFunction.Volatile { get { return false; } }

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; //allow plenty of room for adding text to the 100-byte error message return

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			int iRows = 0;
			int iCols = 0;
			int count = Utils.GetOutputCellsCount(out iRows, out iCols, ref context);

			double[] data;
			int nData;
			int _rows, _cols;

			if (!CDigitsArray.InitArray(parameters[0], out data, out nData, out _rows, out _cols, true))
			{
				return Utils.ReturnErrorStr("Error: {data} must be a valid array!");
			}

			// The extra column is for labels. Data with 3 columns, for example, must be entered
			// into a 4x4 range.
			if ((iRows != 4) || (iCols != _cols + 1))
			{
				return $"Error: output CellRange must be 4x{_cols + 1}";
			}

			double[] mean = new double[_cols];
			double[] variance = new double[_cols];
			double[] skewness = new double[_cols];
			double[] kurtosis = new double[_cols];

			// Each call fills its own per-column array; the byte statuses are discarded.
			_ = LantarioDataMean.LantarioDataMean_LIBCore(mean, data, _rows, _cols, null);
			_ = LantarioDataVariance.LantarioDataVariance_LIBCore(variance, data, _rows, _cols, null);
			_ = LantarioDataSkewness.LantarioDataSkewness_LIBCore(skewness, data, _rows, _cols, null);
			_ = LantarioDataKurtosis.LantarioDataKurtosis_LIBCore(kurtosis, data, _rows, _cols, null);

			CellValue[,] _output = new CellValue[4, _cols + 1];

			// Data column i maps to output column i + 1. Rows 0 to 3 follow the order mean,
			// variance, skewness, kurtosis, matching the labels written below.
			for (int i = 0; i < _cols; i++)
			{
				if (Double.IsNaN(mean[i]))
					_output[0, i + 1] = "N/A";
				else
					_output[0, i + 1] = (CellValue)mean[i];

				if (Double.IsNaN(variance[i]))
					_output[1, i + 1] = "N/A";
				else
					_output[1, i + 1] = (CellValue)variance[i];

				if (Double.IsNaN(skewness[i]))
					_output[2, i + 1] = "N/A";
				else
					_output[2, i + 1] = (CellValue)skewness[i];

				if (Double.IsNaN(kurtosis[i]))
					_output[3, i + 1] = "N/A";
				else
					_output[3, i + 1] = (CellValue)kurtosis[i];
			}

			// The labels go in the first column after the loop, which fills only columns 1 and
			// beyond.
			_output[0, 0] = (CellValue)"Mean";
			_output[1, 0] = (CellValue)"Variance";
			_output[2, 0] = (CellValue)"Skewness";
			_output[3, 0] = (CellValue)"Kurtosis";

			return _output;
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	#endregion #LantarioDataMoments
}
