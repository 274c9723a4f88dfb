/*
 * Exposes a native routine as a spreadsheet function with three required arguments and an optional
 * simulation ID. Evaluate works in a fixed order: refuse array formulas, read the first argument,
 * validate the ID, check Lower and Shift, resolve the top-left output cell, then call the native
 * routine once. A result of 1 returns the computed number; anything else returns the message the
 * native side left in error_buffer.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioSixSigmaProbDefectShiftLower : ICustomFunction
	{
		readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;

		/// <summary>
		/// Evaluate uses rc only when the returned byte is 1; error_buffer and error_len give the
		/// native side room for a message.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSixSigmaProbDefectShiftLower_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern byte LantarioSixSigmaProbDefectShiftLower_LIBCore([System.Runtime.InteropServices.Out] out double rc, string strFncRef, string strVarRef, Int32 bValidData, double data, double dbLower, double dbShift, Int32 idSimul, Int32 AllSimuls, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray), System.Runtime.InteropServices.Out] byte[] error_buffer = null, Int32 error_len = 0);


		public LantarioSixSigmaProbDefectShiftLower()
		{
			functionParameters = new ParameterInfo[] {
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
		/// With four arguments, parameters.Count 4 &gt; 3, so parameters[3] is taken as the
		/// simulation ID.
		/// </summary>
		public static int BaseParametersCount = 3;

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
		bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return true; } }

		ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, EvaluationContext context)
		{
			if (1 != Utils.GetOutputCellsCount(ref context)) return "Error: LantarioSixSigmaProbDefectShiftLower cannot be used as an array function";
			string strVarRef = "";
			// Stays NaN unless coercion writes a number; bValidData tells the native side whether
			// coercion of this value succeeded.
			double dbDefect = double.NaN;
			Int32 bValidData = 1;
			Int32 iSimul = 1;
			Int32 iSimuls1 = 1;

			// For a range, the A1 reference is passed on as strVarRef and the value is read from
			// the range; an exception there is swallowed, leaving the values set before it in
			// place.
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

			if (parameters.Count > BaseParametersCount)
			{
				try
				{
					Double iSimulVal = -1;
					// Example: 2 passes coercion and the integer check, giving iSimul = 2 and
					// iSimuls1 = 0. Without the argument, the defaults 1 and 1 go to the native
					// call.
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
			double dbShift = 0;
			if (!Utils.coerce_to_double(parameters[2], ref dbShift)) return "Error: Shift parameter is not valid";
			string AddrRef;
			int colIndex;
			int rowIndex;
			// Supplies the top-left output cell's address, which the native call receives as
			// strFncRef; failure here ends evaluation first.
			if (!Utils.GetTopLeftOutputCell(out AddrRef, out colIndex, out rowIndex, ref context)) 
				return "Error: invalid reference";

			double dbYield;

			byte result = LantarioSixSigmaProbDefectShiftLower_LIBCore(out dbYield, AddrRef, strVarRef, bValidData, dbDefect, dbLower, dbShift, iSimul, iSimuls1, error_buffer, 200);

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


		private string functionName = "LantarioSixSigmaProbDefectShiftLower";
		static byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
	}
}
