/*
 * Spreadsheet function that returns the coefficient of variation (population standard deviation
 * divided by mean) of a data range. Evaluate turns the first argument into a flat double array and
 * checks that the calling range is one row by one cell per data column. It then reads an optional
 * boolean second argument. When that flag is true, all non-NaN values are pooled and one value is
 * returned; otherwise a native routine fills one result per column and each NaN becomes the text
 * N/A.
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
	#region #LantarioDataCofV
	public class LantarioDataCofV : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioDataCofV_LIBCore(
			[MarshalAs(UnmanagedType.LPArray), Out] double[] rc,
			[MarshalAs(UnmanagedType.LPArray), In] double[] data,
			int rows, int cols, byte[] error_bufer = null);

		string functionName = "LantarioDataCofV";


		public LantarioDataCofV()
		{
			functionParameters = new ParameterInfo[2];
			// ConvertEmptyValueToZero = false keeps empty cells from being read as 0.
			functionParameters[0] = new ParameterInfo(ParameterType.Object, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
			functionParameters[1] = new ParameterInfo(ParameterType.Subexpression, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
		}
		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

		ParameterType IFunction.ReturnType { get { return ParameterType.Object; } }

		bool IFunction.Volatile { get { return false; } }

		/// <summary>
		/// The field is static, so one buffer is shared by every evaluation of this function; only
		/// the native call in the unmasked branch receives it.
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
			// If this fails nothing else runs; on success, data holds nData values shaped as _rows
			// by _cols.
			if (!CDigitsArray.InitArray(parameters[0], out data, out nData, out _rows, out _cols, true))
			{
				return Utils.ReturnErrorStr("Error: {data} must be a valid array!");
			}

			// Data of 20x3, for example, needs the formula entered in a 1x3 range; any other shape
			// returns a text message naming the size.
			if ((iRows != 1) || (iCols != _cols))
			{
				return $"Error: output CellRange must be 1x{_cols}";
			}

			bool haveMask = false;
			if (parameters.Count > 1)
			{
				// A missing or unreadable second argument leaves the flag false, so the per-column
				// native path is the default.
				if (!Utils.GetDefaultArgBool(parameters[1], ref haveMask)) haveMask = false;
			}

			if (haveMask)
			{
                // Example: {2, 4, NaN} becomes {2, 4}, mean 3, population variance ((2-3)^2 +
                // (4-3)^2) / 2 = 1, result 1 / 3.
                var data_clean = data.Take(nData).Where(d => !double.IsNaN(d)).ToList();
                if (data_clean.Count == 0)
                {
                    return "N/A";
                }

                double mean = data_clean.Average();
                // Dividing by a zero mean would give an infinite or NaN ratio, so this case is
                // reported as N/A instead.
                if (mean == 0.0)
                {
                    return "N/A";
                }

                double variance = data_clean.Select(v => (v - mean) * (v - mean)).Average();
                double std_dev = Math.Sqrt(variance);
                double result = std_dev / mean;

                if (double.IsNaN(result))
                    return "N/A";
                else
                    return result;
			}
			else
			{
				double[] _result = new double[_cols];

				// The native routine's byte return is discarded; _result receives one statistic
				// per column.
				_ = LantarioDataCofV_LIBCore(_result, data, _rows, _cols, error_buffer);

				CellValue[,] _output = new CellValue[1, _cols];

				int counter = 0;
				for (int j = 0; j < _cols; j++)
				{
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

	#endregion #LantarioDataCofV
}
