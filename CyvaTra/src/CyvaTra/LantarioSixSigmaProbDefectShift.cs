/*
 * Wraps one native routine as a spreadsheet function taking five arguments, the last optional.
 * Evaluate rejects array-formula use, reads the first argument as a value or a single-cell range,
 * and validates the optional simulation ID. It then checks the three numeric arguments in order
 * and finds the top-left output cell's address before making a single native call. Its number is
 * returned on success; otherwise the text in the static error_buffer is returned.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioSixSigmaProbDefectShift : ICustomFunction
	{
		readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;

		[System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSixSigmaProbDefectShift_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern byte LantarioSixSigmaProbDefectShift_LIBCore([System.Runtime.InteropServices.Out] out double rc, string strFncRef, string strVarRef, Int32 bValidData, double data, double dbLower, double dbUpper, double dbShift, Int32 idSimul, Int32 AllSimuls, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray), System.Runtime.InteropServices.Out] byte[] error_buffer = null, Int32 error_len = 0);


		public LantarioSixSigmaProbDefectShift()
		{
			// Four required arguments and an optional fifth; ConvertEmptyValueToZero = false keeps
			// an empty cell from being read as 0 before the coercion checks.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false, },
				new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false, },
				new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false, },
				new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false, },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false, },
			};
		}

		#region IFunction Members

		public string Name
		{
			get { return functionName; }
		}

		/// <summary>
		/// Index of the optional simulation ID as well as the required-argument count;
		/// parameters.Count must exceed 4 before parameters[4] is read.
		/// </summary>
		public static int BaseParametersCount = 4;

		#endregion

		#region IFunction Members

		DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
		{
			get { return functionParameters; }
		}

		DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
		{
			get { return ParameterType.Value; }
		}
		/// <summary>
		/// Volatile, so the spreadsheet recalculates it on every recalculation, not only when its
		/// inputs change.
		/// </summary>
		bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

		ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, EvaluationContext context)
		{
			// A formula covering more than one output cell gets this error string, so a number is
			// only produced for a single-cell formula.
			if (1 != Utils.GetOutputCellsCount(ref context)) return "Error: LantarioSixSigmaProbDefectShift cannot be used as an array function";
			string strVarRef = "";
			double dbDefect = double.NaN;
			Int32 bValidData = 1;
			Int32 iSimul = 1;
			Int32 iSimuls1 = 1;

			if (parameters[0].IsRange)
			{
				try
				{
					strVarRef = parameters[0].RangeValue.GetReferenceA1();
					if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref dbDefect))
					{
						bValidData = 0;	
					}
				}
				catch {}
			}
			else
			{
				if (!Utils.coerce_to_double(parameters[0], ref dbDefect))
				{
					bValidData = 0;
				}
			}

			// Example: a fifth argument of -2 returns the simulation-ID error, either at the
			// integer check or at iSimul < 1; the same text is used for all three checks.
			if (parameters.Count > BaseParametersCount)
			{
				try
				{
					Double iSimulVal = -1;
					if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref iSimulVal)) return "Error: Simulation ID must be a valid integer >0";
					if (1 != Utils.round_if_its_integer_core(ref iSimulVal, 0.0000000001)) return "Error: Simulation ID must be a valid integer >0";
					iSimul = (Int32)iSimulVal;
					if (iSimul < 1) return "Error: Simulation ID must be a valid integer >0";
					iSimuls1 = 0;
				}
				catch {}
			}


			double dbLower = 0;
			// Lower, Upper and Shift are checked in that order after the simulation ID, so the
			// first failing check decides which message is returned.
			if (!Utils.coerce_to_double(parameters[1], ref dbLower)) return "Error: Lower parameter is not valid";
			double dbUpper = 0;
			if (!Utils.coerce_to_double(parameters[2], ref dbUpper)) return "Error: Upper parameter is not valid";
			double dbShift = 0;
			if (!Utils.coerce_to_double(parameters[3], ref dbShift)) return "Error: Shift parameter is not valid";
			string AddrRef;
			int colIndex;
			int rowIndex;
			if (!Utils.GetTopLeftOutputCell(out AddrRef, out colIndex, out rowIndex, ref context)) 
				return "Error: invalid reference";

			double dbYield;

			// Passes the output cell address as strFncRef, the first argument as data, and 200 as
			// the error buffer length.
			byte result = LantarioSixSigmaProbDefectShift_LIBCore(out dbYield, AddrRef, strVarRef, bValidData, dbDefect, dbLower, dbUpper, dbShift, iSimul, iSimuls1, error_buffer, 200);

			if (result == 1)
				return dbYield;
			else
			{
				return Utils.ReturnErrorStr(ref error_buffer);

			}

		}

		string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion


		private string functionName = "LantarioSixSigmaProbDefectShift";
		static byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
	}
}
