/*
 * Builds formula text for the two-parameter theta, a function. Evaluate coerces each base argument
 * to a double, formats it with the shared PARAM_VIEW_PRECISION and separates the values with
 * Utils.list_delimiter. When more than BaseParametersCount arguments arrive, CDistrExtendedParams
 * validates and renders the rest. Each call builds its text in locals and keeps nothing between
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function producing "LantarioPareto(theta, a[, extras])" after validating theta
	/// and a as numbers.
	/// </summary>
	public class LantarioParetoObject : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioParetoObject";

		public LantarioParetoObject()
		{
			// Two required entries are followed by three optional ones, and
			// ConvertEmptyValueToZero = false passes an empty cell through as empty rather than as
			// 0.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	theta
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	a
				// ---------------------------- Optional --------------------
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Graph
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Bounds
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }	//	Truncate
			};
		}

		public string Name { get { return functionName; } }

		public static int BaseParametersCount = 2;

		ParameterInfo[] IFunction.Parameters
		{
			get { return functionParameters; }
		}

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// Being false lets the engine skip recalculation unless theta, a or an optional argument
		/// changes.
		/// </summary>
		bool IFunction.Volatile { get { return false; } }

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		public static int PARAM_VIEW_PRECISION = 15;

		/// <summary>
		/// Validation stops at the first bad argument and returns its text message. For example,
		/// theta=1 and a=2 give "LantarioPareto(1,2)" with a comma delimiter.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string func_def = "LantarioPareto(";
			string str = "";
			CDistrExtendedParams xp = null;

			// parameters[0] and parameters[1] are read by fixed index, so the two required entries
			// must stay first in the table.
			double theta = 0; if (!Utils.coerce_to_double(parameters[0], ref theta)) return "Error: theta is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, theta, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double a = 0; if (!Utils.coerce_to_double(parameters[1], ref a)) return "Error: a is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, a, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;

			// For example, 5 arguments give Count 5 > 2, so indexes 2 to 4 go to
			// CDistrExtendedParams.
			if (parameters.Count > BaseParametersCount) {
				xp	= new CDistrExtendedParams(parameters, BaseParametersCount, true);
				if (!xp.ReflectDistribBounds()) return xp.Error;
				func_def	+= xp.MakeString();
			}

			func_def += ")";
			return func_def;
		}

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

	}
}
