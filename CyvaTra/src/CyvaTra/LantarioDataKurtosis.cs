/*
 * Spreadsheet function that returns the excess kurtosis of a data range. It follows the same input
 * parsing, 1 x column-count output check and optional boolean flag as the other data statistics.
 * With the flag set, all non-NaN values are pooled and a single managed result is written into
 * every output column. Without it, a native routine computes one value per column. In both paths,
 * any NaN result is shown as N/A.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CyvaTra
{
	#region #LantarioDataKurtosis
	public class LantarioDataKurtosis : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioDataKurtosis_LIBCore(
			[MarshalAs(UnmanagedType.LPArray), Out] double[] rc,
			[MarshalAs(UnmanagedType.LPArray), In] double[] data,
			int rows, int cols, byte[] error_bufer = null);

		string functionName = "LantarioDataKurtosis";


		public LantarioDataKurtosis()
		{
			functionParameters = new ParameterInfo[2];
			functionParameters[0] = new ParameterInfo(ParameterType.Object, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
			functionParameters[1] = new ParameterInfo(ParameterType.Subexpression, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
		}
		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

		ParameterType IFunction.ReturnType { get { return ParameterType.Object; } }

		bool IFunction.Volatile { get { return false; } }

		/// <summary>
		/// Static, so one buffer is shared across every evaluation and passed only to the native
		/// call below.
		/// </summary>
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

			if ((iRows != 1) || (iCols != _cols))
			{
				return $"Error: output CellRange must be 1x{_cols}";
			}

			bool haveMask = false;
			if (parameters.Count > 1)
			{
				if (!Utils.GetDefaultArgBool(parameters[1], ref haveMask)) haveMask = false;
			}

            if (haveMask)
            {
                // The flag path fills a full 1 x _cols array, not a scalar, so every cell of the
                // output range shows the same pooled value.
                var data_clean = data.Take(nData).Where(d => !double.IsNaN(d)).ToList();
                CellValue[,] result_arr = new CellValue[1, _cols];

                // Fewer than four usable values give N/A in every cell.
                if (data_clean.Count < 4)
                {
                    for (int j = 0; j < _cols; j++)
                        result_arr[0, j] = "N/A";
                    return result_arr;
                }

                double mean = data_clean.Average();
                double variance = data_clean.Select(v => (v - mean) * (v - mean)).Average();

                // A zero variance means all values are equal; the later division by its square
                // would fail, so N/A is returned instead.
                if (variance == 0.0)
                {
                    for (int j = 0; j < _cols; j++)
                        result_arr[0, j] = "N/A";
                    return result_arr;
                }

                double quad = data_clean.Select(v => Math.Pow(v - mean, 4)).Average();
                // This uses population moments minus 3. Example: {1, 2, 3, 4} has mean 2.5,
                // variance 1.25 and fourth moment 2.5625, so 2.5625 / 1.5625 - 3 = -1.36.
                double kurt = quad / (variance * variance) - 3.0;
                if (double.IsNaN(kurt))
                {
                    for (int j = 0; j < _cols; j++)
                        result_arr[0, j] = "N/A";
                }
                else
                {
                    for (int j = 0; j < _cols; j++)
                        result_arr[0, j] = kurt;
                }
                return result_arr;
            }
            else
            {
                double[] _result = new double[_cols];
                // The byte status from the native routine is discarded; each column's result lands
                // in _result at that column's index.
                _ = LantarioDataKurtosis_LIBCore(_result, data, _rows, _cols, error_buffer);

				CellValue[,] _output = new CellValue[1, _cols];

				int counter = 0;
				for (int j = 0; j < _cols; j++)
				{
					// counter advances with j, so output cell j holds column j's kurtosis, or N/A
					// when it is NaN.
					if (Double.IsNaN(_result[counter]))
						_output[0, j] = "N/A";
					else
						_output[0, j] = (CellValue)_result[counter];
					counter++;
				}
				return _output;
			}
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	#endregion #LantarioDataKurtosis
}
