/*
 * Wraps five native fitting routines as volatile spreadsheet functions, one class each, sharing
 * one Evaluate path: check that the output range is one row or one column, read the data array,
 * get truncation bounds from Utils.CheckTruncData, read an optional uncertainty flag, call the
 * class's native array overload, and copy its rc_len results into the range. The classes differ
 * only in name, entry point and rc_len, which is 3, 1, 2, 1 and 2 in the order they appear. rc_len
 * is a public static field shared by all instances of its class, and Evaluate assigns it before
 * sizing the result buffer.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function whose native fit yields three values.
	/// </summary>
	public class LantarioZTDelaporteFitP : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioZTDelaporteFitP";

		public LantarioZTDelaporteFitP()
		{
			// One required data reference and three optional values; only the second is read by
			// Evaluate, and empty cells are kept as empty rather than converted to zero.
			this.functionParameters = new ParameterInfo[]
			{
					new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// Number of values the native fit writes; being public and static it can be changed from
		/// outside, so Evaluate sets it back to 3 before allocating rc.
		/// </summary>
		public static int rc_len = 3;

		/// <summary>
		/// Array overload called by Evaluate: rc receives rc_len values fitted from data_len
		/// points, cMin and cMax bound the data, and Shift, UseStartValues and StartVal are passed
		/// as null with caching byte 0.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTDelaporteFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
		/// <summary>
		/// Second binding of the same native entry point with a different parameter list; C#
		/// overload resolution at each call site decides which signature is marshalled.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTDelaporteFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// Volatile, so the spreadsheet re-evaluates the fit on every recalculation, not only when
		/// the data changes.
		/// </summary>
		bool IFunction.Volatile { get { return true; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			String strRef;
			int rows = 0, cols = 0, n_output_cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
			// Rejects only ranges where neither dimension is 1: a 1x5 or 5x1 range passes, a 2x3
			// range gets the message string.
			if (cols != 1 && rows != 1) return "Output CellRange must be one-dimensional";

			double[] pData; int data_len;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out pData, out data_len))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Restores the fixed result count before rc is sized, keeping the buffer length and
            // the rc_len passed to the native call in step.
            rc_len = 3;

			double dMin, dMax;
			// Bounds come from Utils.CheckTruncData, not from the function's arguments, and go to
			// the native call as cMin and cMax.
			Utils.CheckTruncData(out dMin, out dMax);

			// uncertainty
			bool bUncertainty = false; 
			if (parameters.Count > 1){
				if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
					return "Error: Uncertainty must boolean";
			}

			// fit
			double[] rc = new double[rc_len];
			// A native result other than 1 means the fit failed and is turned into the error value
			// from Utils.GetFitCoreError.
			if(1 != LantarioZTDelaporteFitP_Core(rc, rc_len, pData, data_len, new int[]{bUncertainty?1:0}, dMin, dMax,null,null,null, 0))
				return Utils.GetFitCoreError();

			// out
			CellValue[,] retvalue = new CellValue[rows, cols];
			int n = 0;
			for (int row = 0; row < rows; ++row)
			{
				for (int col = 0; col < cols; ++col)
				{
					retvalue[row, col] = rc[n++];
					// Stops after three values: a 5x1 range gets rc[0], rc[1], rc[2] in its first
					// three rows, while a 2x1 range ends the loops after rc[0] and rc[1], never
					// reading rc[2].
					if (n == rc_len) 
                        return retvalue;
				}
			}
			return retvalue;
		}
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
	
	/// <summary>
	/// Spreadsheet function whose native fit yields a single value.
	/// </summary>
	public class LantarioZTGeometricFitP : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioZTGeometricFitP";

		public LantarioZTGeometricFitP()
		{
			this.functionParameters = new ParameterInfo[]
			{
					new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}
		/// <summary>
		/// error_buffer is sized by Utils.ERROR_BUFFERS_SIZE and belongs to the class, not to an
		/// instance.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// One result; reassigned to 1 in Evaluate before rc is allocated.
		/// </summary>
		public static int rc_len = 1;

		/// <summary>
		/// Same native argument layout as the other classes here: results in rc, data and its
		/// length, a one-element uncertainty array, bounds, three null optional arrays and a
		/// caching byte.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTGeometricFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTGeometricFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			String strRef;
			int rows = 0, cols = 0, n_output_cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
			// Only a single row or a single column is accepted as the output range.
			if (cols != 1 && rows != 1) return "Output CellRange must be one-dimensional";

			double[] pData; int data_len;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out pData, out data_len))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			// Reset so that rc and the native rc_len argument both describe one slot.
			rc_len = 1;

			double dMin, dMax;
			Utils.CheckTruncData(out dMin, out dMax);

			// uncertainty
			bool bUncertainty = false; 
			// Without a second argument the fit runs with uncertainty off (0).
			if (parameters.Count > 1){
				if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
					return "Error: Uncertainty must boolean";
			}

			// fit
			double[] rc = new double[rc_len];
			// Success is signalled by a native return of exactly 1.
			if(1 != LantarioZTGeometricFitP_Core(rc, rc_len, pData, data_len, new int[]{bUncertainty?1:0}, dMin, dMax,null,null,null, 0))
				return Utils.GetFitCoreError();

			// out
			CellValue[,] retvalue = new CellValue[rows, cols];
			int n = 0;
			for (int row = 0; row < rows; ++row)
			{
				for (int col = 0; col < cols; ++col)
				{
					retvalue[row, col] = rc[n++];
					// With rc_len 1 the first cell receives rc[0] and the method returns at once;
					// in a 1x4 range the other three cells stay unassigned.
					if (n == rc_len) 
                        return retvalue;
				}
			}
			return retvalue;
		}
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}

	/// <summary>
	/// Spreadsheet function whose native fit yields two values.
	/// </summary>
	public class LantarioZTNegBinFitP : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioZTNegBinFitP";

		public LantarioZTNegBinFitP()
		{
			this.functionParameters = new ParameterInfo[]
			{
					new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// Two results per fit; Evaluate reassigns 2 before use.
		/// </summary>
		public static int rc_len = 2;

		/// <summary>
		/// Array overload used by Evaluate; the out-double overload below shares its entry point
		/// name.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTNegBinFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTNegBinFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			String strRef;
			int rows = 0, cols = 0, n_output_cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
			// A range such as 3x2 fails this test, because neither rows nor cols equals 1.
			if (cols != 1 && rows != 1) return "Output CellRange must be one-dimensional";

			double[] pData; int data_len;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out pData, out data_len))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			// Keeps the native rc_len argument equal to the length of rc allocated below.
			rc_len = 2;

			double dMin, dMax;
			Utils.CheckTruncData(out dMin, out dMax);

			// uncertainty
			bool bUncertainty = false; 
			if (parameters.Count > 1){
				if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
					return "Error: Uncertainty must boolean";
			}

			// fit
			double[] rc = new double[rc_len];
			// Passes uncertainty as new int[]{1} or new int[]{0}, bounds from CheckTruncData, and
			// null for shift and start values.
			if(1 != LantarioZTNegBinFitP_Core(rc, rc_len, pData, data_len, new int[]{bUncertainty?1:0}, dMin, dMax,null,null,null, 0))
				return Utils.GetFitCoreError();

			// out
			CellValue[,] retvalue = new CellValue[rows, cols];
			int n = 0;
			for (int row = 0; row < rows; ++row)
			{
				for (int col = 0; col < cols; ++col)
				{
					retvalue[row, col] = rc[n++];
					// For a 1x3 row range, cols 0 and 1 get rc[0] and rc[1], then the method
					// returns with the third cell unassigned.
					if (n == rc_len) 
                        return retvalue;
				}
			}
			return retvalue;
		}
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}

	/// <summary>
	/// Spreadsheet function whose native fit yields a single value.
	/// </summary>
	public class LantarioZTPoissonFitP : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioZTPoissonFitP";

		public LantarioZTPoissonFitP()
		{
			this.functionParameters = new ParameterInfo[]
			{
					new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// One result; Evaluate sets it to 1 before allocating rc.
		/// </summary>
		public static int rc_len = 1;

		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTPoissonFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTPoissonFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			String strRef;
			int rows = 0, cols = 0, n_output_cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
			// Only a single row or a single column is accepted as the output range.
			if (cols != 1 && rows != 1) return "Output CellRange must be one-dimensional";

			double[] pData; int data_len;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out pData, out data_len))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			// Restores the one-value count before rc is sized.
			rc_len = 1;

			double dMin, dMax;
			Utils.CheckTruncData(out dMin, out dMax);

			// uncertainty
			bool bUncertainty = false; 
			if (parameters.Count > 1){
				// An uncertainty argument that GetDefaultArgBool cannot read produces an error
				// string instead of a fit.
				if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
					return "Error: Uncertainty must boolean";
			}

			// fit
			double[] rc = new double[rc_len];
			// Any native return other than 1 becomes the error from Utils.GetFitCoreError.
			if(1 != LantarioZTPoissonFitP_Core(rc, rc_len, pData, data_len, new int[]{bUncertainty?1:0}, dMin, dMax,null,null,null, 0))
				return Utils.GetFitCoreError();

			// out
			CellValue[,] retvalue = new CellValue[rows, cols];
			int n = 0;
			for (int row = 0; row < rows; ++row)
			{
				for (int col = 0; col < cols; ++col)
				{
					retvalue[row, col] = rc[n++];
					// Returns right after writing rc[0] to the first cell of the range.
					if (n == rc_len) 
                        return retvalue;
				}
			}
			return retvalue;
		}
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
	
	/// <summary>
	/// Spreadsheet function whose native fit yields two values.
	/// </summary>
	public class LantarioZTPolyaFitP : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioZTPolyaFitP";

		public LantarioZTPolyaFitP()
		{
			this.functionParameters = new ParameterInfo[]
			{
					new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// Two results per fit; Evaluate sets it to 2 before allocating rc.
		/// </summary>
		public static int rc_len = 2;

		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTPolyaFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTPolyaFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			String strRef;
			int rows = 0, cols = 0, n_output_cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
			// Only a single row or a single column is accepted as the output range.
			if (cols != 1 && rows != 1) return "Output CellRange must be one-dimensional";

			double[] pData; int data_len;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out pData, out data_len))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			// Resets the count before rc is allocated so it matches the native call's rc_len.
			rc_len = 2;

			double dMin, dMax;
			Utils.CheckTruncData(out dMin, out dMax);

			// uncertainty
			bool bUncertainty = false; 
			if (parameters.Count > 1){
				// Uncertainty stays false when no second argument is given.
				if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
					return "Error: Uncertainty must boolean";
			}

			// fit
			double[] rc = new double[rc_len];
			// A native result other than 1 is turned into the error value from
			// Utils.GetFitCoreError.
			if(1 != LantarioZTPolyaFitP_Core(rc, rc_len, pData, data_len, new int[]{bUncertainty?1:0}, dMin, dMax,null,null,null, 0))
				return Utils.GetFitCoreError();

			// out
			CellValue[,] retvalue = new CellValue[rows, cols];
			int n = 0;
			for (int row = 0; row < rows; ++row)
			{
				for (int col = 0; col < cols; ++col)
				{
					retvalue[row, col] = rc[n++];
					// In a column range the loop walks rows: row 0 gets rc[0], row 1 gets rc[1],
					// and the method returns; a single-cell range receives only rc[0].
					if (n == rc_len) 
                        return retvalue;
				}
			}
			return retvalue;
		}
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
}
