/*
 * Exposes a spreadsheet function that hands an expression and a Min-to-Max range to the native
 * core, which computes a single number for the cell. Evaluate reads the expression as a string and
 * requires both bounds as doubles. It then reads the optional step count (default 1) and the
 * non-volatile switch (default false) before making one native call. The class-wide static error
 * buffer, fixed here at 302 bytes, is read only when that call returns zero.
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
	public class LantarioIntegrate : ICustomFunction
	{
		static byte[] error_buffer = new byte[302];
		readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Steps, NonVolatile and error_buffer have defaults in the signature, but Evaluate always
		/// passes all three.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		public static extern byte LantarioIntegrate_LIBCore(out double rc, string Expression, double Min, double Max, int Steps = 1, int NonVolatile = 0, byte[] error_buffer = null);

		string functionName = "LantarioIntegrate";
		public LantarioIntegrate()
		{
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
			};
		}

		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
		bool IFunction.Volatile { get { return true; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string Expression = "";
			if (!Utils.coerce_to_string(parameters[0], ref Expression))
			{
				return "Error: Distribution is not valid. Please refer to the help file for allowed options";
			}

			double Min = 0;
			// A missing bound is reported before any coercion, so an empty Min gives the
			// "undefined" message rather than the invalid-value one.
			if (Utils.param_is_missing(parameters[1])) return " Error: Min is undefined";

			if (!Utils.coerce_to_double(parameters[1], ref Min)) return "Error: Min must be a a valid value";

			double Max = 0;
			if (Utils.param_is_missing(parameters[2])) return " Error: Max is undefined";

			if (!Utils.coerce_to_double(parameters[2], ref Max)) return "Error: Max must be a a valid value";

			int Steps = 1;
			// Optional arguments may be absent from the list altogether, so the count is checked
			// before indexing.
			if (parameters.Count() > 3)
			{
				if (!Utils.param_is_missing(parameters[3]))
				{
					if (!Utils.coerce_to_int(parameters[3], ref Steps)) return "Error: Steps must be an positive integer";
					// Integer coercion alone accepts zero and negative values; for example, Steps
					// = 0 gets this far and is rejected here.
					if (!(Steps > 0)) return "Error: Steps must be an positive integer";
				}
			}

			bool nonVolatile = false;
			if (parameters.Count() > 4)
			{
				if (!Utils.GetDefaultArgBool(parameters[4], ref nonVolatile)) return "Error: NonVolatile must be TRUE(1) or FALSE(0)";
			}

			byte SucceedTransfer = 0;
			double rc = double.NaN;

			// The non-volatile switch crosses the native boundary as 1 or 0.
			SucceedTransfer = LantarioIntegrate_LIBCore(out rc, Expression, Min, Max, Steps, nonVolatile ? 1 : 0, error_buffer);

			if (SucceedTransfer == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			}
			return rc;
		}
		string IFunction.GetName(CultureInfo culture) { return functionName; }
	}
}
