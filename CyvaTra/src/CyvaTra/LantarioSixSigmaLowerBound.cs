/*
 * Turns a spreadsheet formula call into one native computation and returns its number, or an error
 * text when any check or the native side fails. Evaluate reads the first argument as a value or a
 * single-cell range, then the optional simulation ID, then the second argument, then the top-left
 * output cell's address. Failure text comes back through the static error_buffer, which the native
 * call fills.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioSixSigmaLowerBound : ICustomFunction
	{
		readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;

		/// <summary>
		/// A return of 1 means rc holds the result; Evaluate treats any other value as failure and
		/// reads the message from error_buffer.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSixSigmaLowerBound_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern byte LantarioSixSigmaLowerBound_LIBCore([System.Runtime.InteropServices.Out] out double rc, string strFncRef, string strVarRef, Int32 bValidData, double data, double dbNumberOfStdevs, Int32 idSimul, Int32 AllSimuls, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray), System.Runtime.InteropServices.Out] byte[] error_buffer = null, Int32 error_len = 0);

		public LantarioSixSigmaLowerBound()
		{
			functionParameters = new ParameterInfo[] {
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
		/// Number of required arguments, and also the index of the optional simulation ID: with
		/// three arguments, parameters.Count is 3 &gt; 2, so parameters[2] is read as the ID.
		/// </summary>
		public static int BaseParametersCount = 2;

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
			if (1 != Utils.GetOutputCellsCount(ref context)) return "Error: LantarioSixSigmaLowerBound cannot be used as an array function";
			string strVarRef = "";
			double dbDefect = double.NaN;
			Int32 bValidData = 1;
			Int32 iSimul = 1;
			Int32 iSimuls1 = 1;

			// A range argument also supplies its A1 address as strVarRef; a plain value leaves it
			// empty. A value that won't coerce to double only clears bValidData and does not end
			// evaluation, so the value still goes to the native call with the flag at 0.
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
					// Example: 3 passes coercion and the integer check with tolerance 1e-10, so
					// iSimul = 3 and iSimuls1 = 0. With no third argument, iSimul 1 and iSimuls1 1
					// are sent instead.
					if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref iSimulVal)) return "Error: Simulation ID must be a valid integer >0";
					if (1 != Utils.round_if_its_integer_core(ref iSimulVal, 0.0000000001)) return "Error: Simulation ID must be a valid integer >0";
					iSimul = (Int32)iSimulVal;
					if (iSimul < 1) return "Error: Simulation ID must be a valid integer >0";
					iSimuls1 = 0;

				}
				catch {}
			}


			double dbYield = 0;
			if (!Utils.coerce_to_double(parameters[1], ref dbYield)) return "Error: Lower parameter is not valid";
			string AddrRef;
			int colIndex;
			int rowIndex;
			if (!Utils.GetTopLeftOutputCell(out AddrRef, out colIndex, out rowIndex, ref context)) 
				return "Error: invalid reference";

			double dbShift;

			// The output cell address goes in as strFncRef, the first argument as data, the second
			// as dbNumberOfStdevs, and 200 as the buffer length.
			byte result = LantarioSixSigmaLowerBound_LIBCore(out dbShift, AddrRef, strVarRef, bValidData, dbDefect, dbYield, iSimul, iSimuls1, error_buffer, 200);

			if (result == 1)
				return dbShift;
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


		private string functionName = "LantarioSixSigmaLowerBound";
		static byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

	}
}
