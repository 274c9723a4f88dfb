/*
 * Three spreadsheet functions each fit a set of parameters to a one-dimensional data series by
 * calling a native fitting routine through P/Invoke, then spill the fitted values into the array
 * range the formula occupies. Every Evaluate runs the same sequence: check that the output range
 * has params_cnt cells in one row or one column, convert the first argument to a double array,
 * read the optional boolean flags, reject zeros where required, call the native routine, and lay
 * the results out along the range. Problems come back as text in the cell rather than as
 * exceptions. A native failure is read from a static error_buffer shared by every instance of the
 * class.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
	//===================================
	public class LantarioTimeGARCHFitP : ICustomFunction
	{
		#region ICustomFunction

		/// <summary>
		/// Native entry point. The caller treats a return value of 1 as success; any other value
		/// means error_buffer holds the message to show. LLH and the seven values after it are
		/// written by the routine, and the optional stats array is never passed from this class.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeGARCHFitP_LLH_Core", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern byte LantarioTimeGARCHFitP_LLH_Core(
			int bNotCalcLLH,
			out double LLH,
			out double mu,
			out double omega,
			out double a,
			out double b,
			out double sigma1,
			out double sigma_last,
			out double r_last,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 9)]double[] data,
			[In] int data_len,
			[In] int Uncertainty,
			[In] int LogReturns,
			[In] int idTwister,
			[MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE)]byte[] error_buffer,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 14), In, Out] double[] stats = null);


		/// <summary>
		/// The registered spreadsheet name, returned by both Name and GetName, so changing it
		/// changes how formulas call the function.
		/// </summary>
		private string functionName = "LantarioTimeGARCHFitP";
		private readonly ParameterInfo[] functionParameters;

		public LantarioTimeGARCHFitP()
		{
			// One required data array and two optional scalars, read as Uncertainty then
			// LogReturns; ConvertEmptyValueToZero is false, so empty cells are not handed over as
			// 0.
			this.functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.None){ ConvertEmptyValueToZero=false } ,
				new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false } ,
				new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false } ,
			};
		}
		#endregion
		//------------
		public string Name
		{
			get { return functionName; }
		}
		ParameterInfo[] IFunction.Parameters
		{
			get { return this.functionParameters; }
		}
		ParameterType IFunction.ReturnType
		{
			get { return ParameterType.Scalar; }
		}
		bool IFunction.Volatile
		{
			// Volatile makes the spreadsheet re-evaluate the function on every recalculation,
			// which triggers a fresh native fit each time.
			get { return true; }
		}
		//-----------
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// Seven matches the seven out values from mu through r_last; LLH is not counted and never
		/// reaches the sheet.
		/// </summary>
		int params_cnt = 7;
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string strRef;
			int rows_cnt = 0, cols_cnt = 0;
			// Reports the total cell count and the row and column counts of the range the formula
			// is entered into.
			int outputRangeSize = Utils.GetOutputCellsCount(out strRef, out rows_cnt, out cols_cnt, ref context);
			// Fails unless there are exactly seven cells and at least one dimension is 1; a 1x7 or
			// 7x1 range passes, while a 2x4 range (eight cells) or a 7x2 range fails.
			if ((outputRangeSize != params_cnt) || ((rows_cnt != 1) && (!(cols_cnt == 1))))
				return string.Format("Error: Output array must be of(1x{0}) or({0}x1) cells size", params_cnt);

			double[] data;
			int data_len;
			// Fills data and data_len from the first argument; a conversion failure stops here
			// with an error string.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			bool bUncertainty = false;
			// Each flag is read only when that argument is present, so an omitted flag keeps its
			// false default.
			if (parameters.Count > 1)
				if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";

			bool bLogReturns = false;
			if (parameters.Count > 2)
				if (!Utils.GetDefaultArgBool(parameters[2], ref bLogReturns)) return "Error: Log Returns must be TRUE or FALSE(1 or 0)";

			// Zeros are rejected only when LogReturns is off; with it on, zero values go through
			// to the native routine.
			if (!bLogReturns)
			{
				if (1 == Utils.in_array_CYVATRA(data, (double)0, data_len)) return  "Error: Unable to fit - please remove any zeros from the data set";
			}

			// LLH is received but not written to the output range.
			double LLH = Double.NaN;
			double[] res = new double[params_cnt];
			// Passes bNotCalcLLH as 0, the flags as 0 or 1, and idTwister as -1; results land
			// directly in res in declaration order.
			if (1 != LantarioTimeGARCHFitP_LLH_Core( 0, out LLH, out res[0], out res[1], out res[2], out res[3], out res[4], out res[5], out res[6], data, data_len, (bUncertainty ? 1 : 0), (bLogReturns ? 1 : 0), -1, error_buffer))
				return Utils.ReturnErrorStr(ref error_buffer);

			// Sized to the caller's range. More rows than columns means a 7x1 column filled
			// downward; otherwise a 1x7 row filled across.
			CellValue[,] output = new CellValue[rows_cnt, cols_cnt];
			if (rows_cnt > cols_cnt)
			{
				for (int i = 0; i < params_cnt; i++) output[i, 0] = (CellValue)res[i];
			}
			else
			{
				for (int i = 0; i < params_cnt; i++) output[0, i] = (CellValue)res[i];
			}
			return output;
		}
		string IFunction.GetName(CultureInfo culture)
		{
			return this.functionName;
		}
		//-----------
	}


/// <summary>
/// Same evaluation flow as the class above, but with six results (mu, omega, b1, b2, z0, z1), so
/// the output range must be 1x6 or 6x1.
/// </summary>
public class LantarioTimeGBMAJFitP : ICustomFunction
{
	#region ICustomFunction

	[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeGBMAJFitP_LLH_Core", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
	public static extern byte LantarioTimeGBMAJFitP_LLH_Core(
		int bNotCalcLLH,
		out double LLH,
		out double mu,
		out double omega,
		out double b1,
		out double b2,
		out double z0,
		out double z1,
		[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 8)]double[] data,
		[In] int data_len,
		[In] int Uncertainty,
		[In] int LogReturns,
		[In] int idTwister,
		[MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE)]byte[] error_buffer,
		[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 13), In, Out] double[] stats = null);


	private string functionName = "LantarioTimeGBMAJFitP";
	private readonly ParameterInfo[] functionParameters;
	/// <summary>
	/// Six matches the out values from mu through z1; LLH again stays off the sheet.
	/// </summary>
	int params_cnt = 6;

	public LantarioTimeGBMAJFitP()
	{
		this.functionParameters = new ParameterInfo[]
		{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.None){ ConvertEmptyValueToZero=false } ,
				new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false } ,
				new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false } ,
		};
	}
	#endregion
	//------------
	public string Name
	{
		get { return functionName; }
	}
	ParameterInfo[] IFunction.Parameters
	{
		get { return this.functionParameters; }
	}
	ParameterType IFunction.ReturnType
	{
		get { return ParameterType.Scalar; }
	}
	bool IFunction.Volatile
	{
		get { return true; }
	}
	//-----------
	static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
	ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
	{
		string strRef;
		int rows_cnt = 0, cols_cnt = 0;
		int outputRangeSize = Utils.GetOutputCellsCount(out strRef, out rows_cnt, out cols_cnt, ref context);
		if ((outputRangeSize != params_cnt) || ((rows_cnt != 1) && (!(cols_cnt == 1))))
			return string.Format("Error: Output array must be of(1x{0}) or({0}x1) cells size", params_cnt);

		double[] data;
		int data_len;
		if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
			return Utils.ReturnErrorStr("Error: data must be a valid array!");

		bool bUncertainty = false;
		if (parameters.Count > 1)
			if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";

		bool bLogReturns = false;
		if (parameters.Count > 2)
			if (!Utils.GetDefaultArgBool(parameters[2], ref bLogReturns)) return "Error: Log Returns must be TRUE or FALSE(1 or 0)";

		if (!bLogReturns)
		{
			// As above, zeros are rejected only when LogReturns is off.
			if (1 == Utils.in_array_CYVATRA(data, (double)0, data_len)) return "Error: Unable to fit - please remove any zeros from the data set";
		}

		double LLH = Double.NaN;
		double[] res = new double[params_cnt];
		// Only six result slots are passed here, one fewer than the seven-value routine above.
		if (1 != LantarioTimeGBMAJFitP_LLH_Core(0, out LLH, out res[0], out res[1], out res[2], out res[3], out res[4], out res[5], data, data_len, (bUncertainty ? 1 : 0), (bLogReturns ? 1 : 0), -1, error_buffer))
			return Utils.ReturnErrorStr(ref error_buffer);

		CellValue[,] output = new CellValue[rows_cnt, cols_cnt];
		if (rows_cnt > cols_cnt)
		{
			for (int i = 0; i < params_cnt; i++) output[i, 0] = (CellValue)res[i];
		}
		else
		{
			for (int i = 0; i < params_cnt; i++) output[0, i] = (CellValue)res[i];
		}
		return output;
	}
	string IFunction.GetName(CultureInfo culture)
	{
		return this.functionName;
	}
	//-----------
}

/// <summary>
/// Differs from the two classes above: it takes no LogReturns argument, rejects zeros
/// unconditionally, and returns seven values (Mu, Sigma, alpha, muj, sigmaj, Pjump, PjumpUp).
/// </summary>
public class LantarioTimeGBMAJVRFitP : ICustomFunction
{
	#region ICustomFunction

	[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeGBMAJVRFitP_LLH_Core", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
	public static extern byte LantarioTimeGBMAJVRFitP_LLH_Core(
		int bNotCalcLLH,
		out double LLH,
		out double Mu,
		out double Sigma,
		out double alpha,
		out double muj,
		out double sigmaj,
		out double Pjump,
		out double PjumpUp,
		[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 9)]double[] data,
		[In] int data_len,
		[In] int Uncertainty,
		[In] int idTwister,
		[MarshalAs(UnmanagedType.LPArray, SizeConst = Utils.ERROR_BUFFERS_SIZE)]byte[] error_buffer,
		[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 14), In, Out] double[] stats = null);


	private string functionName = "LantarioTimeGBMAJVRFitP";
	private readonly ParameterInfo[] functionParameters;
	/// <summary>
	/// Seven results, so the range must be 1x7 or 7x1.
	/// </summary>
	int params_cnt = 7;

	public LantarioTimeGBMAJVRFitP()
	{
		// Only the data array and an optional Uncertainty flag; a third argument is not declared.
		this.functionParameters = new ParameterInfo[]
		{
				new ParameterInfo(ParameterType.Array, ParameterAttributes.None){ ConvertEmptyValueToZero=false } ,
				new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional){ ConvertEmptyValueToZero=false } ,
		};
	}
	#endregion
	//------------
	public string Name
	{
		get { return functionName; }
	}
	ParameterInfo[] IFunction.Parameters
	{
		get { return this.functionParameters; }
	}
	ParameterType IFunction.ReturnType
	{
		get { return ParameterType.Scalar; }
	}
	bool IFunction.Volatile
	{
		get { return true; }
	}
	//-----------
	static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
	ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
	{
		string strRef;
		int rows_cnt = 0, cols_cnt = 0;
		int outputRangeSize = Utils.GetOutputCellsCount(out strRef, out rows_cnt, out cols_cnt, ref context);
		if ((outputRangeSize != params_cnt) || ((rows_cnt != 1) && (!(cols_cnt == 1))))
			return string.Format("Error: Output array must be of(1x{0}) or({0}x1) cells size", params_cnt);

		double[] data;
		int data_len;
		if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
			return Utils.ReturnErrorStr("Error: data must be a valid array!");

		bool bUncertainty = false;
		if (parameters.Count > 1)
			if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";

		// With no LogReturns option, any zero in the data always blocks the fit.
		if (1 == Utils.in_array_CYVATRA(data, (double)0, data_len)) return "Error: Unable to fit - please remove any zeros from the data set";

		double LLH = Double.NaN;
		double[] res = new double[params_cnt];
		// The native signature has no LogReturns parameter, so only the Uncertainty flag and
		// idTwister -1 follow data_len.
		if (1 != LantarioTimeGBMAJVRFitP_LLH_Core(0, out LLH, out res[0], out res[1], out res[2], out res[3], out res[4], out res[5], out res[6], data, data_len, (bUncertainty ? 1 : 0), -1, error_buffer))
			return Utils.ReturnErrorStr(ref error_buffer);

		// Results go down a column or across a row, the same way as in the other classes.
		CellValue[,] output = new CellValue[rows_cnt, cols_cnt];
		if (rows_cnt > cols_cnt)
		{
			for (int i = 0; i < params_cnt; i++) output[i, 0] = (CellValue)res[i];
		}
		else
		{
			for (int i = 0; i < params_cnt; i++) output[0, i] = (CellValue)res[i];
		}
		return output;
	}
	string IFunction.GetName(CultureInfo culture)
	{
		return this.functionName;
	}
	//-----------
}

}
