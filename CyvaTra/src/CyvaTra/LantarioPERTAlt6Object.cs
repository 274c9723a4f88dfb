/*
 * Registers a six-argument spreadsheet function whose result is formula text, not a number.
 * Evaluate coerces the arguments to doubles in positional order, formats each at the shared
 * PARAM_VIEW_PRECISION and joins them with Utils.list_delimiter. Any trailing optional arguments
 * go to CDistrExtendedParams, which checks them through ReflectDistribBounds and renders them
 * through MakeString. The constructor's ParameterInfo table and BaseParametersCount must stay in
 * step, since the latter marks where the optional arguments begin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function returning "LantarioPERTAlt6(value1, probability1, value2, probability2,
	/// value3, probability3[, extras])" after checking that all six are numeric.
	/// </summary>
	public class LantarioPERTAlt6Object : ICustomFunction
	{
		/// <summary>
		/// The first six entries are the values Evaluate reads by fixed index, and the last three
		/// form the optional tail.
		/// </summary>
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioPERTAlt6Object";

		public LantarioPERTAlt6Object()
		{
			// ConvertEmptyValueToZero = false means an empty cell reaches coerce_to_double as an
			// empty value rather than as 0.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	value1
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	probability1
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	value2
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	probability2
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	value3
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	probability3
				// ---------------------------- Optional --------------------
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Graph
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Bounds
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }	//	Truncate
			};
		}

		public string Name { get { return functionName; } }

		/// <summary>
		/// Index where the optional arguments start: a call with 7 arguments has Count 7 &gt; 6, so
		/// CDistrExtendedParams reads from index 6. Because this field is a mutable static,
		/// changing it affects every instance.
		/// </summary>
		public static int BaseParametersCount = 6;

		ParameterInfo[] IFunction.Parameters
		{
			get { return functionParameters; }
		}

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// Not volatile, so the engine recomputes the text only when an argument changes.
		/// </summary>
		bool IFunction.Volatile { get { return false; } }

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		public static int PARAM_VIEW_PRECISION = 15;

		/// <summary>
		/// Each pair is only checked as numeric here, and no range or ordering check is made on the
		/// values or probabilities. For example, 10, 0.1, 20, 0.5, 30 and 0.9 give
		/// "LantarioPERTAlt6(10,0.1,20,0.5,30,0.9)" with a comma delimiter.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string func_def = "LantarioPERTAlt6(";
			// Reused as the ref output of each dbl_to_str_no_lastzeros call, so every formatted
			// value overwrites the previous one before it is appended.
			string str = "";
			CDistrExtendedParams xp = null;

			double value1 = 0; if (!Utils.coerce_to_double(parameters[0], ref value1)) return "Error: value1 is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, value1, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double probability1 = 0; if (!Utils.coerce_to_double(parameters[1], ref probability1)) return "Error: probability1 is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, probability1, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double value2 = 0; if (!Utils.coerce_to_double(parameters[2], ref value2)) return "Error: value2 is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, value2, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double probability2 = 0; if (!Utils.coerce_to_double(parameters[3], ref probability2)) return "Error: probability2 is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, probability2, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double value3 = 0; if (!Utils.coerce_to_double(parameters[4], ref value3)) return "Error: value3 is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, value3, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double probability3 = 0; if (!Utils.coerce_to_double(parameters[5], ref probability3)) return "Error: probability3 is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, probability3, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;

			// With exactly six arguments the text closes right after probability3.
			if (parameters.Count > BaseParametersCount) {
				xp	= new CDistrExtendedParams(parameters, BaseParametersCount, true);
				// On a bounds failure only xp.Error is returned, and the partly built text is
				// dropped.
				if (!xp.ReflectDistribBounds()) return xp.Error;
				func_def	+= xp.MakeString();
			}

			func_def += ")";
			return func_def;
		}

		/// <summary>
		/// Culture is ignored, so the name is the same in every locale. It ends in Object, while
		/// the text this function produces names the distribution without that suffix.
		/// </summary>
		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

	}
}
