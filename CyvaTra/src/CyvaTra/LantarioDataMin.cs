/*
 * Spreadsheet function that returns the minimum of a data range. It mirrors the maximum function.
 * After array parsing and a 1 x column-count output check, an optional boolean flag is read. When
 * it is set, the smallest non-NaN value over all columns is returned as one value; otherwise a
 * native routine supplies one minimum per column, with NaN results shown as N/A.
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
	#region #LantarioDataMin
	public class LantarioDataMin : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// This native entry point takes no error buffer and has no return value.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static void LantarioDataMin_LIBCore(
			[MarshalAs(UnmanagedType.LPArray), Out] double[] rc,
			[MarshalAs(UnmanagedType.LPArray), In] double[] data,
			int rows, int cols);

		string functionName = "LantarioDataMin";


		public LantarioDataMin()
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
                // Example: {4, NaN, -2} gives -2. An all-NaN or empty input becomes NaN through
                // DefaultIfEmpty, and therefore N/A, instead of Min throwing.
                var minVal = data.Take(nData).Where(d => !double.IsNaN(d)).DefaultIfEmpty(double.NaN).Min();
                if (Double.IsNaN(minVal))
                {
                    return "N/A";
                }
                else
                {
                    return minVal;
                }

            }
            else
            {
                double[] _result = new double[_cols];
                // Fills _result with one minimum per data column.
                LantarioDataMin_LIBCore(_result, data, _rows, _cols);

                CellValue[,] _output = new CellValue[1, _cols];

                int counter = 0;
                for (int j = 0; j < _cols; j++)
                {
                    // counter tracks j, so output cell j takes column j's minimum.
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

	#endregion #LantarioDataMin
}
