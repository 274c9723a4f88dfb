using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that checks the NormalMix parameters and returns the text
	/// "LantarioNormalMix(mu, sigma, excesskurt[, extras])". It does not evaluate the distribution.
	/// </summary>
	public class LantarioNormalMixObject : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioNormalMixObject";

		public LantarioNormalMixObject()
		{
			// The order of this array is the argument order. The three required entries must stay
			// first, because BaseParametersCount (3) is the index where the optional extras begin.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	mu
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	sigma
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	excesskurt
				// ---------------------------- Optional --------------------
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Graph
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Bounds
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }	//	Truncate
			};
		}

		public string Name { get { return functionName; } }

		/// <summary>
		/// This must equal the number of required entries in functionParameters.
		/// CDistrExtendedParams reads the optional arguments starting at this index, so a mismatch
		/// would shift Graph, Bounds and Truncate.
		/// </summary>
		public static int BaseParametersCount = 3;

		ParameterInfo[] IFunction.Parameters
		{
			get { return functionParameters; }
		}

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// Not volatile, so the engine recalculates only when an argument changes. The output
		/// depends on nothing but the arguments.
		/// </summary>
		bool IFunction.Volatile { get { return false; } }

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		public static int PARAM_VIEW_PRECISION = 15;

		/// <summary>
		/// Parameters are checked in order, and the first invalid one returns its message as a
		/// plain text value, not as a spreadsheet error. For example, with a comma delimiter, mu=0,
		/// sigma=1 and excesskurt=0.5 give "LantarioNormalMix(0,1,0.5)".
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string func_def = "LantarioNormalMix(";
            string str = "";
			CDistrExtendedParams xp = null;

			double mu = 0; if (!Utils.coerce_to_double(parameters[0], ref mu)) return "Error: mu is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, mu, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double sigma = 0; if (!Utils.coerce_to_double(parameters[1], ref sigma)) return "Error: sigma is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, sigma, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double excesskurt = 0; if (!Utils.coerce_to_double(parameters[2], ref excesskurt)) return "Error: excesskurt is not valid";
			// There is no delimiter after the last base value. Whatever MakeString returns is
			// appended directly, before the closing parenthesis.
			Utils.dbl_to_str_no_lastzeros(ref str, excesskurt, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;

			// Extras are parsed only when at least one optional argument was given. If bounds
			// fail, the rest of the text is discarded and only xp.Error is returned.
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
