/*
 * Presents a native routine as a spreadsheet function that takes three required values and an
 * optional simulation ID. Evaluate checks that the output is a single cell, reads the first
 * argument with its range address if any, validates the optional ID, coerces Lower and Shift, and
 * looks up the output cell's address. It returns an error string at the first failing check. Only
 * then is the native routine called, and its number or its error message is returned.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioSixSigmaProbDefectShiftUpper : ICustomFunction
	{
		/// <summary>
		/// Built once in the constructor and returned by IFunction.Parameters, so the spreadsheet
		/// knows the argument count and which one is optional.
		/// </summary>
		readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;

		[System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSixSigmaProbDefectShiftUpper_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern byte LantarioSixSigmaProbDefectShiftUpper_LIBCore([System.Runtime.InteropServices.Out] out double rc, string strFncRef, string strVarRef, Int32 bValidData, double data, double dbLower, double dbShift, Int32 idSimul, Int32 AllSimuls, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray), System.Runtime.InteropServices.Out] byte[] error_buffer = null, Int32 error_len = 0);


		public LantarioSixSigmaProbDefectShiftUpper()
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
		/// Shared by all instances; it is both the required-argument count and the position of the
		/// optional simulation ID.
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
			if (1 != Utils.GetOutputCellsCount(ref context)) return "Error: LantarioSixSigmaProbDefectShiftUpper cannot be used as an array function";
			string strVarRef = "";
			double dbDefect = double.NaN;
			Int32 bValidData = 1;
			Int32 iSimul = 1;
			Int32 iSimuls1 = 1;

			// Unlike the later arguments, a first argument that won't coerce does not stop
			// evaluation: bValidData becomes 0 and the call still reaches the native routine.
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
					// Every failure in this block returns the same message. Example: 4 gives
					// iSimul = 4 and sets iSimuls1 to 0, which differs from the default 1 used
					// when the argument is absent.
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
			if (!Utils.GetTopLeftOutputCell(out AddrRef, out colIndex, out rowIndex, ref context)) 
				return "Error: invalid reference";

			double dbYield;

			// The native routine writes the result into dbYield; 200 is passed as the buffer
			// length.
			byte result = LantarioSixSigmaProbDefectShiftUpper_LIBCore(out dbYield, AddrRef, strVarRef, bValidData, dbDefect, dbLower, dbShift, iSimul, iSimuls1, error_buffer, 200);

			if (result == 1)
				return dbYield;
			else
			{
				// Reached when the native call returns anything other than 1; the message comes
				// from the static buffer that all instances share.
				return Utils.ReturnErrorStr(ref error_buffer);

			}

		}

		string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion


		private string functionName = "LantarioSixSigmaProbDefectShiftUpper";
		static byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

	}
}
