/*
 * Exposes spreadsheet functions that pass a numeric data range to native routines and write back
 * what they return. Every class follows the same path in Evaluate. It reads the size of the
 * calling cell range and flattens the first argument into a double array with its row and column
 * counts. It then reads two optional flags and calls its native entry points, passing the flags as
 * 1 or 0. A failing native call makes the function return the text held in that class's static
 * error buffer. The P classes return the native results directly; the three classes without P get
 * one alpha value, then pass it to a second native routine that fills the selected cells.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

using CellValue = DevExpress.Spreadsheet.CellValue;

namespace CyvaTra
{
	//LantarioCopulaMultiGumbelFitP
	public class LantarioCopulaMultiGumbelFitP : ICustomFunction
	{
		/// <summary>
		/// Returns 1 on success; any other result makes Evaluate show the text written to
		/// error_buffer. The data goes in flattened, with its row and column counts alongside, and
		/// each flag goes in as 0 or 1.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioCopulaMultiGumbelFitP_Core(out double alpha,
double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);

		/// <summary>
		/// Static, so one buffer is reused by every instance of this class and every call. The
		/// native code writes its message here, and Utils.ReturnErrorStr reads it back.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioCopulaMultiGumbelFitP";

		public LantarioCopulaMultiGumbelFitP()
		{
			// The argument order is fixed: the data range first, then the optional data-in-rows
			// flag, then the optional uncertainty flag. Evaluate reads them by these indexes, 0, 1
			// and 2.
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
				{
					// Empty cells stay empty instead of becoming zero before
					// CDigitsArray.InitArray reads them.
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
			};
		}

		/// <summary>
		/// Same string that GetName returns for every culture.
		/// </summary>
		public string Name { get { return functionName; } }

		#region IFunction

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// Volatile, so the spreadsheet re-evaluates it on every recalculation, not only when the
		/// data range changes.
		/// </summary>
		bool IFunction.Volatile { get { return true; } }

		/// <summary>
		/// Produces one number: the alpha written by the native fit, or a message when the
		/// selection, data or flags are rejected or the native call fails.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string addr;
			int rows = 0, cols = 0;

			// count, rows and cols describe the cell range the formula is entered into, as the
			// checks and output arrays below use them.
			int count = Utils.GetOutputCellsCount(out addr, out rows, out cols, ref context);

			// Only a one-cell selection is accepted, because a single number is returned.
			if (count != 1)
				return "Error: Please select single cell";

			double[] data;
			int rows_data, cols_data, nCur;

			// Flattens the first argument into data and reports its shape in rows_data and
			// cols_data; a range that cannot be read stops here.
			if (!CDigitsArray.InitArray(parameters[0], out data, out nCur, out rows_data, out cols_data, true))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			bool Data_In_Rows = false;
			// Each flag keeps its false default when its argument is not given.
			if (parameters.Count > 1)
			{
				if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows))
					return "Error: Uncertainty must boolean";
			}

			bool Uncertainty = false;
			if (parameters.Count > 2)
			{
				if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty))
					return "Error: Uncertainty must boolean";
			}
			double alpha;
			// The idTwister argument is always -1 in these calls.
			if (1 != LantarioCopulaMultiGumbelFitP_Core(out alpha,  data, rows_data, cols_data, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
				return Utils.ReturnErrorStr(ref error_buffer);

			return alpha;
		}

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}


	//LantarioCopulaMultiNormalFitP
	public class LantarioCopulaMultiNormalFitP : ICustomFunction
	{
		/// <summary>
		/// Writes rc_len values into rc; Evaluate sizes it n*n so it matches the square output.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioCopulaMultiNormalFitP_Core(double[] rc, int rc_len, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioCopulaMultiNormalFitP";

		public LantarioCopulaMultiNormalFitP()
		{
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
			};
		}

		public string Name { get { return functionName; } }

		#region IFunction

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }

		/// <summary>
		/// Returns an n x n block of native results, and only when the selection has exactly that
		/// shape.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string addr;
			int rows = 0, cols = 0;

			int count = Utils.GetOutputCellsCount(out addr, out rows, out cols, ref context);

			double[] data;
			int rows_data, cols_data, nCur;

			if (!CDigitsArray.InitArray(parameters[0], out data, out nCur, out rows_data, out cols_data, true))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			bool Data_In_Rows = false;
			if (parameters.Count > 1)
			{
				if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows))
					return "Error: Uncertainty must boolean";
			}

			bool Uncertainty = false;
			if (parameters.Count > 2)
			{
				if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty))
					return "Error: Uncertainty must boolean";
			}

			// n is the count along the axis the flag picks: rows_data when it is true, cols_data
			// otherwise. For a 100 x 3 range with the flag false, n is 3; for a 3 x 100 range with
			// the flag true, n is also 3.
			int n;
			if (Data_In_Rows)
				n = rows_data;
			else
				n = cols_data;

			// In that example the selection must be exactly 3 x 3. Any other shape returns the
			// message without calling the native code.
			if (rows != n || cols != n)
				return string.Format("Error: Please select {0} x {0} cells CellRange", n);

			int size = n * n;
			double[] cor_data = new double[size];

			// size tells the native routine how many doubles cor_data can hold.
			if (1 != LantarioCopulaMultiNormalFitP_Core(cor_data, size, data, rows_data, cols_data, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
				return Utils.ReturnErrorStr(ref error_buffer);

			// rows and cols both equal n after the check above, so the matrix matches the
			// selection.
			CellValue[,] outMat = new CellValue[rows, cols];
			int k = 0;
			// cor_data is read row by row: with n = 3, indexes 0-2 fill the first row, 3-5 the
			// second and 6-8 the third.
			for (int i = 0; i < n; i++)
			{
				for (int j = 0; j < n; j++)
					outMat[i, j] = cor_data[k++];
			}

			return outMat;
		}

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}


	//LantarioCopulaMultiTFitP
	public class LantarioCopulaMultiTFitP : ICustomFunction
	{
		/// <summary>
		/// Besides the n*n values in rc, writes one more number to Nu, which Evaluate places below
		/// the matrix.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioCopulaMultiTFitP_Core(out double Nu, double[] rc, int rc_len, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioCopulaMultiTFitP";

		public LantarioCopulaMultiTFitP()
		{
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
			};
		}

		public string Name { get { return functionName; } }

		#region IFunction

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }

		/// <summary>
		/// Returns the n x n native results with Nu on one extra row beneath them.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string addr;
			int rows = 0, cols = 0;

			int count = Utils.GetOutputCellsCount(out addr, out rows, out cols, ref context);

			double[] data;
			int rows_data, cols_data, nCur;

			if (!CDigitsArray.InitArray(parameters[0], out data, out nCur, out rows_data, out cols_data, true))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			bool Data_In_Rows = false;
			if (parameters.Count > 1)
			{
				if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows))
					return "Error: Uncertainty must boolean";
			}

			bool Uncertainty = false;
			if (parameters.Count > 2)
			{
				if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty))
					return "Error: Uncertainty must boolean";
			}

			int n;
			if (Data_In_Rows)
				n = rows_data;
			else
				n = cols_data;

			// The extra row is required for Nu, so with n = 3 the selection must be 4 rows by 3
			// columns.
			if (rows != n + 1 || cols != n)
				return string.Format("Error: Please select {0} x {1} cells CellRange", n + 1, n);

			int size = n * n;
			double[] cor_data = new double[size];
			double Nu;
			// cor_data and Nu are only read after a result of 1.
			if (1 != LantarioCopulaMultiTFitP_Core(out Nu, cor_data, size, data, rows_data, cols_data, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
				return Utils.ReturnErrorStr(ref error_buffer);

			// The last row has n cells, but only its first is assigned; the others are left unset.
			CellValue[,] outMat = new CellValue[rows, cols];
			int k = 0;
			for (int i = 0; i < n; i++)
			{
				for (int j = 0; j < n; j++)
					outMat[i, j] = cor_data[k++];
			}
			// Row index n is the extra row, so for n = 3 Nu lands in the fourth row, first column
			// of the selection.
			outMat[n, 0] = Nu;

			return outMat;
		}

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	//LantarioCopulaMultiClaytonFit
	public class LantarioCopulaMultiClaytonFit : ICustomFunction
	{
		/// <summary>
		/// First stage: reduces the data to a single alpha value.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioCopulaMultiClaytonFitP_Core(out double alpha, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);
		/// <summary>
		/// Second stage: fills rc with rc_len values derived from alpha; Evaluate always passes 1
		/// for samples.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioCopulaMultiClayton_Core(
			double[] rc, int rc_len, double alpha, int samples, 
			int idTwister = -1, byte[] error_bufer = null);


		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioCopulaMultiClaytonFit";

		public LantarioCopulaMultiClaytonFit()
		{
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
			};
		}

		public string Name { get { return functionName; } }

		#region IFunction

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		/// <summary>
		/// Declared as an array result because the output spreads over the selected range.
		/// </summary>
		ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
		bool IFunction.Volatile { get { return true; } }

		/// <summary>
		/// Fits alpha from the data, then asks the native code for one value per selected cell and
		/// lays those values out along the selection.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string addr;
			int rows = 0, cols = 0;
			

			// Any selection size is accepted here, and count sets how many values the second
			// native call produces.
			int count = Utils.GetOutputCellsCount(out addr, out rows, out cols, ref context);

			double[] data;
			int rows_data, cols_data, nCur;

			if (!CDigitsArray.InitArray(parameters[0], out data, out nCur, out rows_data, out cols_data, true))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			bool Data_In_Rows = false;
			if (parameters.Count > 1)
			{
				if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows))
					return "Error: Uncertainty must boolean";
			}

			bool Uncertainty = false;
			if (parameters.Count > 2)
			{
				if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty))
					return "Error: Uncertainty must boolean";
			}
			double alpha;
			// Any result other than 1 ends here before alpha is used.
			if (1 != LantarioCopulaMultiClaytonFitP_Core(out alpha,  data, rows_data, cols_data, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
				return Utils.ReturnErrorStr(ref error_buffer);

			int k;
			// One value per selected cell, so a 5 x 1 selection gives count 5 and five values.
			double[] cop_data = new double[count];
			k = LantarioCopulaMultiClayton_Core(cop_data, count, alpha, 1, -1, error_buffer);
			
			// Here only a result of 0 counts as failure. Both calls write to the same
			// error_buffer, so the message shown comes from whichever call failed.
			if (k == 0)
				return Utils.ReturnErrorStr(ref error_buffer);

			CellValue[,] outMat = new CellValue[rows, cols];
			// The samples fill a single column when the selection is taller than wide, and a
			// single row otherwise. A selection of several rows and columns only gets its first
			// column or row filled.
			if (rows > cols)
			{
				for (int i = 0; i < rows; i++)
					outMat[i, 0] = cop_data[i];
			} else 
			{
				for (int j = 0; j < cols; j++)
					outMat[0, j] = cop_data[j];
			}

			return outMat;
		}

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	//LantarioCopulaMultiFrankFit
	public class LantarioCopulaMultiFrankFit : ICustomFunction
	{

		/// <summary>
		/// Pairs a fit that yields alpha with a routine that fills rc from it, as in the Clayton
		/// class but through the Frank entry points.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioCopulaMultiFrankFitP_Core(out double alpha, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioCopulaMultiFrank_Core(
			double[] rc, int rc_len, double alpha, int samples, 
			int idTwister = -1, byte[] error_bufer = null);


		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioCopulaMultiFrankFit";

		public LantarioCopulaMultiFrankFit()
		{
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
			};
		}

		public string Name { get { return functionName; } }

		#region IFunction

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
		bool IFunction.Volatile { get { return true; } }

		/// <summary>
		/// Runs the same fit, sample and layout sequence as the Clayton class's Evaluate.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string addr;
			int rows = 0, cols = 0;
			

			int count = Utils.GetOutputCellsCount(out addr, out rows, out cols, ref context);

			double[] data;
			int rows_data, cols_data, nCur;

			if (!CDigitsArray.InitArray(parameters[0], out data, out nCur, out rows_data, out cols_data, true))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			bool Data_In_Rows = false;
			if (parameters.Count > 1)
			{
				if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows))
					return "Error: Uncertainty must boolean";
			}

			bool Uncertainty = false;
			if (parameters.Count > 2)
			{
				if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty))
					return "Error: Uncertainty must boolean";
			}
			double alpha;
			// A result other than 1 stops before the sampling call.
			if (1 != LantarioCopulaMultiFrankFitP_Core(out alpha,  data, rows_data, cols_data, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
				return Utils.ReturnErrorStr(ref error_buffer);

			int k;
			double[] cop_data = new double[count];
			// count doubles are requested with samples set to 1; the result is a byte widened to
			// int, and 0 means failure.
			k = LantarioCopulaMultiFrank_Core(cop_data, count, alpha, 1, -1, error_buffer);
			
			if (k == 0)
				return Utils.ReturnErrorStr(ref error_buffer);
			CellValue[,] outMat = new CellValue[rows, cols];
			// A 1 x 4 selection is not taller than wide, so cop_data[0..3] go across the first
			// row. For a 2 x 2 selection only cop_data[0] and cop_data[1] reach the first row, and
			// the second row stays unset.
			if (rows > cols)
			{
				for (int i = 0; i < rows; i++)
					outMat[i, 0] = cop_data[i];
			} else 
			{
				for (int j = 0; j < cols; j++)
					outMat[0, j] = cop_data[j];
			}

			return outMat;
		}

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}
	//LantarioCopulaMultiGumbelFit
	public class LantarioCopulaMultiGumbelFit : ICustomFunction
	{

		/// <summary>
		/// Same entry point as in LantarioCopulaMultiGumbelFitP, but here its alpha feeds the
		/// sampling call below instead of being returned.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioCopulaMultiGumbelFitP_Core(out double alpha, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioCopulaMultiGumbel_Core(double[] rc, int rc_len, double alpha, int samples, 
			int idTwister = -1, byte[] error_bufer = null);


		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioCopulaMultiGumbelFit";

		public LantarioCopulaMultiGumbelFit()
		{
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
				{
					ConvertEmptyValueToZero = false
				},
			};
		}

		public string Name { get { return functionName; } }

		#region IFunction

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
		bool IFunction.Volatile { get { return true; } }

		/// <summary>
		/// Unlike LantarioCopulaMultiGumbelFitP, it does not require a single cell: the fitted
		/// alpha drives a second native call that fills the selection.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string addr;
			int rows = 0, cols = 0;

			// No single-cell check here, because count decides how many values are generated.
			int count = Utils.GetOutputCellsCount(out addr, out rows, out cols, ref context);

			double[] data;
			int rows_data, cols_data, nCur;

			if (!CDigitsArray.InitArray(parameters[0], out data, out nCur, out rows_data, out cols_data, true))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			bool Data_In_Rows = false;
			if (parameters.Count > 1)
			{
				if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows))
					return "Error: Uncertainty must boolean";
			}

			bool Uncertainty = false;
			if (parameters.Count > 2)
			{
				if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty))
					return "Error: Uncertainty must boolean";	
			}

			double alpha;
			if (1 != LantarioCopulaMultiGumbelFitP_Core(out alpha,  data, rows_data, cols_data, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
				return Utils.ReturnErrorStr(ref error_buffer);

			int k;
			
			double[] cop_data = new double[count];
			// The output buffer holds exactly count doubles, and count is passed as rc_len so the
			// native side knows its length.
			k = LantarioCopulaMultiGumbel_Core(cop_data, count, alpha, 1, -1, error_buffer);

			if (k == 0)
				return Utils.ReturnErrorStr(ref error_buffer);

			CellValue[,] outMat = new CellValue[rows, cols];
			// A 3 x 1 selection takes the column branch and uses cop_data[0..2].
			if (rows > cols)
			{
				for (int i = 0; i < rows; i++)
					outMat[i, 0] = cop_data[i];
			} else 
			{
				for (int j = 0; j < cols; j++)
					outMat[0, j] = cop_data[j];
			}

			return outMat;
		}

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

}
