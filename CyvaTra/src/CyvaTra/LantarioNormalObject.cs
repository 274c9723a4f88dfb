using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Builds the formula text "LantarioNormal(mu, sigma[, extras])" after checking that each base
	/// argument can be coerced to a double.
	/// </summary>
	public class LantarioNormalObject : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioNormalObject";

		public LantarioNormalObject()
		{
			// ConvertEmptyValueToZero = false passes a blank cell to coerce_to_double as empty
			// instead of as 0. The order here fixes the argument positions.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	mu
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	sigma
				// ---------------------------- Optional --------------------
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//		Graph
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//		Bounds
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }	//		Truncate
			};
		}

		public string Name { get { return functionName; } }

		/// <summary>
		/// Index where the optional arguments start. It must match the two required entries above.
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
		/// The first parameter that fails coercion ends the call with its own message. For example,
		/// mu=10 and sigma=2.5 give "LantarioNormal(10,2.5)" when the delimiter is a comma.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string func_def = "LantarioNormal(";
            string str = "";
			CDistrExtendedParams xp = null;

			double mu = 0; if (!Utils.coerce_to_double(parameters[0], ref mu)) return "Error: mu is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, mu, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double sigma = 0; if (!Utils.coerce_to_double(parameters[1], ref sigma)) return "Error: sigma is not valid";
			// The last base value gets no trailing delimiter, so MakeString's output follows it
			// directly.
			Utils.dbl_to_str_no_lastzeros(ref str, sigma, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;

			// With only the two required arguments, the text is closed without calling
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
