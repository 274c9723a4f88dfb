/*
 * Provides the two-argument spreadsheet function that turns b and q into formula text. Each value
 * is coerced to a double, formatted at PARAM_VIEW_PRECISION digits and joined with
 * Utils.list_delimiter. Any arguments past the first two go to CDistrExtendedParams for a bounds
 * check and their own rendering, and a failure at any step returns only a message string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that returns "LantarioPareto2(b, q[, extras])" once b and q coerce to
	/// doubles. An invalid input returns an error message as text.
	/// </summary>
	public class LantarioPareto2Object : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		/// <summary>
		/// Registered name, returned by both Name and GetName; it differs from the
		/// "LantarioPareto2(" prefix placed in the output.
		/// </summary>
		string functionName = "LantarioPareto2Object";

		public LantarioPareto2Object()
		{
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	b
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	q
				// ---------------------------- Optional --------------------
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Graph
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Bounds
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }	//	Truncate
			};
		}

		public string Name { get { return functionName; } }

		/// <summary>
		/// Must equal the number of Required entries in the table above. With 3 arguments passed,
		/// CDistrExtendedParams starts reading at index 2.
		/// </summary>
		public static int BaseParametersCount = 2;

		ParameterInfo[] IFunction.Parameters
		{
			get { return functionParameters; }
		}

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		public static int PARAM_VIEW_PRECISION = 15;

		/// <summary>
		/// Values are formatted by dbl_to_str_no_lastzeros at PARAM_VIEW_PRECISION digits. For
		/// example, b=3 and q=2 give "LantarioPareto2(3,2)" with a comma delimiter.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string func_def = "LantarioPareto2(";
			string str = "";
			CDistrExtendedParams xp = null;

			// b is checked before anything is appended, so an invalid b returns before q is read.
			double b = 0; if (!Utils.coerce_to_double(parameters[0], ref b)) return "Error: b is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, b, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double q = 0; if (!Utils.coerce_to_double(parameters[1], ref q)) return "Error: q is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, q, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;

			// Without optional arguments the string closes straight after q.
			if (parameters.Count > BaseParametersCount) {
				xp	= new CDistrExtendedParams(parameters, BaseParametersCount, true);
				// On failure the bounds error text replaces the whole result.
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
