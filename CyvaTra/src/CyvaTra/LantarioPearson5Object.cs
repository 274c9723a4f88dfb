/*
 * Supplies the alpha, beta spreadsheet function, which returns descriptive formula text instead of
 * a computed value. Evaluate walks the two required arguments in order, appending each formatted
 * double with a Utils.list_delimiter between them. It then hands any optional arguments to
 * CDistrExtendedParams, whose ReflectDistribBounds must succeed before MakeString is appended and
 * the closing parenthesis is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function returning "LantarioPearson5(alpha, beta[, extras])" once both shape
	/// values coerce to doubles.
	/// </summary>
	public class LantarioPearson5Object : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioPearson5Object";

		public LantarioPearson5Object()
		{
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	alpha
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	beta
				// ---------------------------- Optional --------------------
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Graph
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Bounds
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }	//	Truncate
			};
		}

		public string Name { get { return functionName; } }

		/// <summary>
		/// Marks the split between required and optional arguments. It must match the two Required
		/// entries in the constructor, or CDistrExtendedParams would start reading at the wrong
		/// index.
		/// </summary>
		public static int BaseParametersCount = 2;

		ParameterInfo[] IFunction.Parameters
		{
			get { return functionParameters; }
		}

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// Static, so every instance shares it, and changing it alters the digit count for all
		/// later calls.
		/// </summary>
		public static int PARAM_VIEW_PRECISION = 15;

		/// <summary>
		/// Each parameter is checked before it is appended, so a bad beta returns only its message.
		/// For example, alpha=4 and beta=1.5 give "LantarioPearson5(4,1.5)" with a comma delimiter.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			string func_def = "LantarioPearson5(";
			string str = "";
			CDistrExtendedParams xp = null;

			// No range check is made, so a zero or negative alpha is written into the text as
			// given.
			double alpha = 0; if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: alpha is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, alpha, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double beta = 0; if (!Utils.coerce_to_double(parameters[1], ref beta)) return "Error: beta is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, beta, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;

			if (parameters.Count > BaseParametersCount) {
				xp	= new CDistrExtendedParams(parameters, BaseParametersCount, true);
				// The half-built text is dropped and only xp.Error is returned.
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
