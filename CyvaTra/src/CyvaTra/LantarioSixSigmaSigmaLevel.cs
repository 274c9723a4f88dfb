/*
 * Turns a spreadsheet formula with four required arguments and an optional simulation ID into one
 * native call, returning its number or an error string. The first argument, read as a value or a
 * single-cell range, is passed as data together with a validity flag. Lower, Upper and Shift must
 * all coerce to double or evaluation stops. The native result lands in dbYield2, separate from the
 * input dbYield, and failure text is read from the static error_buffer.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioSixSigmaSigmaLevel : ICustomFunction
	{
		readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;

		[System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSixSigmaSigmaLevel_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern byte LantarioSixSigmaSigmaLevel_LIBCore([System.Runtime.InteropServices.Out] out double rc, string strFncRef, string strVarRef, Int32 bValidData, double data, double dbLower, double dbUpper, double dbShift, Int32 idSimul, Int32 AllSimuls, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray), System.Runtime.InteropServices.Out] byte[] error_buffer = null, Int32 error_len = 0);


		/// <summary>
		/// The fifth ParameterInfo is marked Optional, matching the simulation ID that Evaluate
		/// reads only when parameters.Count &gt; BaseParametersCount.
		/// </summary>
		public LantarioSixSigmaSigmaLevel()
		{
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
		/// Volatile, so the value is recomputed on every recalculation even when no argument
		/// changed.
		/// </summary>
		bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

		ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, EvaluationContext context)
		{
			// Rejects use across several output cells before any argument is read.
			if (1 != Utils.GetOutputCellsCount(ref context)) return "Error: LantarioSixSigmaSigmaLevel cannot be used as an array function";
			string strVarRef = "";
			double dbYield = double.NaN;
			Int32 bValidData = 1;
			Int32 iSimul = 1;
			Int32 iSimuls1 = 1;

			// A range gives its A1 address in strVarRef; a literal gives none. A failed coercion
			// sets bValidData to 0 instead of returning an error.
			if (parameters[0].IsRange)
			{
				try
				{
					strVarRef = parameters[0].RangeValue.GetReferenceA1();
					if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref dbYield))
					{
						bValidData = 0;	
					}
				}
				catch {}
			}
			else
			{
				if (!Utils.coerce_to_double(parameters[0], ref dbYield))
				{
					bValidData = 0;
				}
			}

			if (parameters.Count > BaseParametersCount)
			{
				try
				{
					Double iSimulVal = -1;
					// Example: five arguments give parameters.Count 5 > 4, so parameters[4] is the
					// ID; 1 passes all checks, iSimul = 1, and iSimuls1 becomes 0, unlike the
					// omitted case where both are 1.
					if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref iSimulVal)) return "Error: Simulation ID must be a valid integer >0";
					if (1 != Utils.round_if_its_integer_core(ref iSimulVal, 0.0000000001)) return "Error: Simulation ID must be a valid integer >0";
					iSimul = (Int32)iSimulVal;
					if (iSimul < 1) return "Error: Simulation ID must be a valid integer >0";
					iSimuls1 = 0;

				}
				catch {}
			}


			double dbLower = 0;
			if (!Utils.coerce_to_double(parameters[1], ref dbLower)) return "Error: Lower parameter is not valid";
			double dbUpper = 0;
			if (!Utils.coerce_to_double(parameters[2], ref dbUpper)) return "Error: Upper parameter is not valid";
			double dbShift = 0;
			if (!Utils.coerce_to_double(parameters[3], ref dbShift)) return "Error: Shift parameter is not valid";
			string AddrRef;
			int colIndex;
			int rowIndex;
			// A failure to resolve the top-left output cell ends evaluation before the native
			// call.
			if (!Utils.GetTopLeftOutputCell(out AddrRef, out colIndex, out rowIndex, ref context)) 
				return "Error: invalid reference";

			double dbYield2;

			// Arguments go in the order the native signature expects: output cell address, range
			// address, validity flag, first value, Lower, Upper, Shift, then the simulation pair.
			byte result = LantarioSixSigmaSigmaLevel_LIBCore(out dbYield2, AddrRef, strVarRef, bValidData, dbYield, dbLower, dbUpper, dbShift, iSimul, iSimuls1, error_buffer, 200);

			if (result == 1)
				return dbYield2;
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


		private string functionName = "LantarioSixSigmaSigmaLevel";
		static byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
	}
}
