/*
 * Exposes a non-volatile spreadsheet array function that sends an expected-return vector, a
 * deviation vector, a square correlation matrix and a rate to the native core. It writes the
 * resulting vector into a one-dimensional output range. Evaluate checks the shape of the output
 * range first, reads each array through CDigitsArray.InitArray, and checks that the sizes agree;
 * only then does it allocate the result buffer and make the call. The result is copied down a
 * column when the range is taller than it is wide, and across a row otherwise. The static error
 * buffer is shared by all calls of this class.
 */
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Linq;
using DevExpress.Data;

using System;
using System.Runtime.InteropServices;

namespace CyvaTra
{
	public class LantarioTangentPortfolio : ICustomFunction
	{
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		public static extern byte TangentPortfolio_Core(double[] rc, int rc_len, double[] exp_return, int exp_size, double[] deviation, int dev_size, double[] corr_mat, int mat_dim, double Rate, byte[] error_buffer);

		string functionName = "LantarioTangentPortfolio";
		public LantarioTangentPortfolio()
		{
			// All five parameters accept references or arrays; the first four are required and the
			// fifth is optional.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

			};
		}
		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
		/// <summary>
		/// The function is not volatile, so it is recalculated only when its inputs change.
		/// </summary>
		bool IFunction.Volatile { get { return false; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			int rows_count = 1;
			int colls_count = 1;
			int number_of_cells = Utils.GetOutputCellsCount(out rows_count, out colls_count, ref context);
			// The range is rejected only when both dimensions exceed 1: a 1x5 or 5x1 range passes,
			// but a 2x3 range does not.
			if (rows_count != 1 && colls_count != 1) return "Error: The Output CellRange array must be one dimensional!";

			int rows_return = 0;
			int colls_return = 0;
			int rows_dev = 0;
			int colls_dev = 0;
			int rows_corr = 0;
			int colls_corr = 0;

			int size_return, size_dev, size_corr;
			double[] ExpReturn;
			if (!CDigitsArray.InitArray(parameters[0], out ExpReturn, out size_return, out rows_return, out colls_return, false))
			{
				return "Error: Expected Return array is not valid";
			}
			// InitArray flattens each input, and a single row or a single column is accepted.
			if (colls_return != 1 && rows_return != 1) return "Error: The Expected Return array must be one dimensional!";

			double[] Dev;
			if (!CDigitsArray.InitArray(parameters[1], out Dev, out size_dev, out rows_dev, out colls_dev, false))
			{
				return "Error: The Devaiation array is not valid";
			}
			if (colls_dev != 1 && rows_dev != 1) return "Error: The Devaiation array must be one dimensional!";

			double[] corr_matrix;
			if (!CDigitsArray.InitArray(parameters[2], out corr_matrix, out size_corr, out rows_corr, out colls_corr, false))
			{
				return "Error: The correlation matrix is not valid";
			}
			if (rows_corr != colls_corr) return "Error: The width of the correlation matrix must be equal to the height!";
			// and both of those dimensions must be equal to the number of elements in exp_return and dev:

			int matrix_widthheight = rows_corr;

			double RiskFreeRate = 0;

			if (!Utils.coerce_to_double(parameters[3], ref RiskFreeRate))
			{
				return "Error: Interest Rate must be of type double or its reference!";
			}

			// For example, 3 returns, 3 deviations and a 3x3 matrix pass these checks; 4
			// deviations would stop here before any native call.
			if (size_return != size_dev) return "Error: The number of elements in Expexted Return array must be equal to the number of elements in the Deviation array!";
			if (size_return != matrix_widthheight) return "Error: The number of elements in Expexted Return array must be equal to the dimension of correlation matrix!";
			// Output memory of double type:
			long tmp = Math.Max(number_of_cells, matrix_widthheight);
			int SucceedTransfer;
			// The buffer is sized to the larger of the output cell count and the matrix dimension,
			// while number_of_cells is passed as rc_len. For example, a 1x5 range with 3 assets
			// gives a 5-slot buffer, and a 1x2 range with 3 assets gives a 3-slot buffer.
			double[] fullResult = new double[tmp];

			// colls_corr equals rows_corr at this point, so it serves as the matrix dimension, and
			// the matrix goes over as the flat array built by InitArray.
			SucceedTransfer = TangentPortfolio_Core(fullResult, number_of_cells, ExpReturn, size_return,  Dev, size_dev, corr_matrix, colls_corr, RiskFreeRate, error_buffer);

			if (SucceedTransfer == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			}

			// final conversion to DevExpress output
			// put all output into 2D array
			CellValue[,] returnedArray = new CellValue[rows_count, colls_count];
			// A 1x1 range takes the row branch and receives fullResult[0].
			if (rows_count > colls_count)
				for (int i = 0; i < rows_count; i++)
					returnedArray[i, 0] = fullResult[i];
			else
				for (int i = 0; i < colls_count; i++)
					returnedArray[0, i] = fullResult[i];

			return returnedArray;
		}
		string IFunction.GetName(CultureInfo culture) { return functionName; }
	}
}
