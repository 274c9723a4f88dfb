/*
 * Exposes a volatile spreadsheet function that reads a data range from its first argument, plus an
 * optional uncertainty flag and an optional U value. It passes them, with truncation bounds taken
 * from Utils.CheckTruncData, to a native fitting routine and spreads the returned values over the
 * calling cell range row by row.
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
	public class LantarioBernoulliFit : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioBernoulliFit";

		public LantarioBernoulliFit()
		{
			// The first argument must be a cell reference holding the data and the other four are
			// optional values; empty cells are not turned into zero, so a blank stays
			// distinguishable from 0.
			this.functionParameters = new ParameterInfo[]
			{
					new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
					new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
			};
		}
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioBernoulliFit_Core(
				int idTwister,
				double[] rc,
				double[] data,
				int data_len,
				int[] uncertainty,
				double cMin = 1e+100,
				double cMax = 1e+100,
				double U = 1e+100,
				int rc_len = 1,
				byte bCahingFunction = 0);

		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			String strRef;
			// n_output_cells sizes the native result buffer, while rows and cols give the shape of
			// the grid handed back to the sheet.
			int rows = 0, cols = 0, n_output_cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

			double[] pData; int data_len;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out pData, out data_len))
				return Utils.ReturnErrorStr("Error: data must be a valid array!");

			double dMin, dMax;
			Utils.CheckTruncData(out dMin, out dMax);

			// uncertainty
			bool bUncertainty = false; 
			if (parameters.Count > 1){
				// The flag is read only when a second argument was supplied; a value
				// GetDefaultArgBool rejects ends the evaluation with an error string.
				if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
					return "Error: Uncertainty must boolean";
			}

			// u arg
			double u = Utils.FITPARAM_INFINITY;
			// U keeps Utils.FITPARAM_INFINITY unless a third argument is supplied and
			// GetDefaultArgDouble accepts it.
			if (parameters.Count > 2){
				if (!Utils.GetDefaultArgDouble(parameters[2], ref u))
					return "Error: U must be value in [0,1]";
			}

			// fit
			double[] rc = new double[n_output_cells];
			// The native routine writes n_output_cells values into rc and returns 1 on success;
			// any other result is reported through Utils.GetFitCoreError. The flag travels as a
			// one-element int array holding 1 or 0.
			if(1 != LantarioBernoulliFit_Core(-1, rc, pData, data_len, new int[]{bUncertainty?1:0}, dMin, dMax, u, n_output_cells))
				return Utils.GetFitCoreError();

			// out
			CellValue[,] retvalue = new CellValue[rows, cols];
			int n = 0;
			for (int row = 0; row < rows; ++row)
			{
				for (int col = 0; col < cols; ++col)
				{
					retvalue[row, col] = rc[n++];
					// Values are copied row-major and copying stops once n_output_cells values are
					// placed; for a 2x3 range with 6 output cells, rc[0..2] fill the first row and
					// rc[3..5] the second.
					if (n == n_output_cells) return retvalue;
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
