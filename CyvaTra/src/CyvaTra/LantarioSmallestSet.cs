/*
 * Exposes a spreadsheet array function that fills the caller's whole output range with values from
 * one native call, given a distribution expression, an integer N and an optional U. Evaluate sizes
 * the native buffer from the range and parses the arguments. On success it copies the flat buffer
 * into the range row by row. The class-wide static error buffer is shared by all calls and is read
 * only after a failed call.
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
	public class LantarioSmallestSet : ICustomFunction
	{
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		public static extern byte LantarioSmallestSet_LIBCore(Double[] rc, Int32 rc_len, string Distribution, Int32 N, ref double U, Int32 idTwister=-1, byte[] error_bufer=null);
		string functionName = "LantarioSmallestSet";
		public LantarioSmallestSet()
		{
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
			};
		}
		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
		bool IFunction.Volatile { get { return true; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			int rows_count = 1;
			int colls_count = 1;
			// The output range sets how many values are requested; for example, a 2x3 range asks
			// for 6.
			int number_of_cells = Utils.GetOutputCellsCount(out rows_count, out colls_count, ref context);

			string Distribution = "";
			if (!Utils.GetDistributionExpressionOnly(parameters[0], out Distribution))
			{
				return "Error: Distribution is not valid. Please refer to the help file for allowed options";
			}
			int N = 0;
			if (Utils.param_is_missing(parameters[1])) return "Error: N is missing";
			if (!Utils.coerce_to_int(parameters[1], ref N)) return "Error: N must be a positive integer";
			// The value -1 is sent when U is omitted or left empty.
			double U = -1;
			if (parameters.Count() > 2)
			{
				if (!Utils.param_is_missing(parameters[2]))
				{
					if (!Utils.coerce_to_double(parameters[2], ref U)) return "Error: U is not valid";
				}
			}

			byte SucceedTransfer = 0;
			double[] Output = new double[number_of_cells];

			// U is passed by reference, so the native side can write back to it.
			SucceedTransfer = LantarioSmallestSet_LIBCore(Output, number_of_cells, Distribution, N, ref U, -1, error_buffer);

			if (SucceedTransfer == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			}

			CellValue[,] result_buffer = new CellValue[rows_count, colls_count];
			// The copy is row-major: for a 2x3 range, Output[0..2] fill row 0 and Output[3..5]
			// fill row 1.
			int index = 0;
			for (int i = 0; i < rows_count; i++)
			{
				for (int j = 0; j < colls_count; j++)
					result_buffer[i, j] = Output[index++];
			}

			return result_buffer;
		}
		string IFunction.GetName(CultureInfo culture) { return functionName; }
	}
}
